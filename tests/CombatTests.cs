using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    private static string State(BossScript boss) => Play.Field<object>(boss, "currentState").ToString();

    /// <summary>Seed 2: the boss room lies two rooms above the spawn room.</summary>
    private static BossScript EnterBossRoom(Play play)
    {
        play.StartRun().Walk("Vertical", 37);
        return Assert.Single(Play.Spawned("Boss")).GetComponent<BossScript>();
    }

    [Fact]
    public void BossPlungesThenQuakesAndItsDeathOpensThePortal()
    {
        using Play play = new Play(2);
        BossScript boss = EnterBossRoom(play);
        play.Do("frames 1");
        Assert.Equal("BossLevelSound", Play.Find("Audio").GetComponent<DoubleAudioSource>().Current.clip.name);
        int plunges = Play.Field<int>(boss, "totalPlungesInCycle");
        Assert.InRange(plunges, 1, 3);
        List<string> states = new List<string>();
        bool indicatorSeen = false;
        for (int i = 0; i < 1200 && !states.Contains("EARTHQUAKE"); i++)
        {
            play.Do("frames 1");
            if (states.LastOrDefault() != State(boss)) states.Add(State(boss));
            if (State(boss) == "START_WINDING_UP_PLUNGE" && boss.transform.childCount == 1)
                indicatorSeen = boss.transform.GetChild(0).localScale == Vector3.one * 3f;
        }
        Assert.True(indicatorSeen);
        Assert.Equal(plunges, states.Count(s => s == "PLUNGING"));
        Assert.Equal(new[] { "START_WINDING_UP_EARTHQUAKE", "WINDING_UP_EARTHQUAKE", "EARTHQUAKE" }, states.TakeLast(3));
        Assert.Equal(new[] { "MOVING", "START_WINDING_UP_PLUNGE", "WINDING_UP_PLUNGE", "PLUNGING", "PAUSE" }, states.Take(5));

        boss.IsHit(2);
        Assert.Equal("HIT", State(boss));
        play.Do("frames 30");
        Assert.Equal("IDLE", State(boss));

        play.KillAll("Boss");
        Assert.Contains("BOSS DED", play.Log);
        Assert.True(SpawnInRoom.Instance.GetCurrentRoomData().isCleared);
        GameObject portal = Assert.Single(Play.Spawned("Portal"));
        Assert.Equal(new Vector3(9, 52), portal.transform.position);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void PortalAfterTheBossStartsTheNextLevelWithStrongerEnemies()
    {
        using Play play = new Play(2);
        EnterBossRoom(play);
        play.KillAll("Boss").Do("button XPManager Ignore");
        play.Do("press T");
        Assert.Equal(1, RoomGenerator.Instance.GetCurrentLevel());
        play.WalkTo(new Vector2(9, 51)).Do("press T", "frames 1");
        Assert.Equal(2, RoomGenerator.Instance.GetCurrentLevel());
        Assert.Equal(1.1f, RoomGenerator.Instance.GetScale(), 3);
        Assert.Equal(new Vector3(9, 8), Play.Player.transform.position);
        Assert.Empty(Play.Spawned("Portal"));
        RoomData regular = RoomGenerator.Instance.rooms.OrderBy(r => r.spawnDist).First(r => r.roomType == RoomType.Regular);
        play.WalkTo(new Vector2(regular.lin * 24 + 9, regular.col * 22 + 8));
        EnemyScript enemy = Play.Spawned("Enemy")[0].GetComponent<EnemyScript>();
        Assert.Equal(33f, enemy.GetHealth(), 3);
        Assert.Equal(33f, enemy.GetComponent<DefensiveStats>().GetMaxHealth(), 3);
        Assert.Equal(5.5f, enemy.GetDamageLower(), 3);
    }
}
