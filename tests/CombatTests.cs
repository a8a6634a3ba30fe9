using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// The private currentState is compared by its ToString name, so renaming a state breaks every
    /// string check below.
    /// </summary>
    private static string State(BossScript boss) => Play.Field<object>(boss, "currentState").ToString();

    /// <summary>Seed 2: the boss room lies two rooms above the spawn room.</summary>
    private static BossScript EnterBossRoom(Play play)
    {
        // Walking 37 units on the vertical axis reaches the boss room two rooms up, where exactly
        // one boss must have spawned.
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
        // totalPlungesInCycle is read once. The loop expects exactly that many PLUNGING runs
        // before the earthquake.
        int plunges = Play.Field<int>(boss, "totalPlungesInCycle");
        Assert.InRange(plunges, 1, 3);
        List<string> states = new List<string>();
        bool indicatorSeen = false;
        // The loop runs at most 1200 frames and stops at the first EARTHQUAKE. A state is added
        // only when it differs from the last one, so each run counts once.
        for (int i = 0; i < 1200 && !states.Contains("EARTHQUAKE"); i++)
        {
            play.Do("frames 1");
            if (states.LastOrDefault() != State(boss)) states.Add(State(boss));
            // The flag is overwritten on every matching frame, so the last wind-up frame with one
            // child decides whether the indicator was scaled to 3.
            if (State(boss) == "START_WINDING_UP_PLUNGE" && boss.transform.childCount == 1)
                indicatorSeen = boss.transform.GetChild(0).localScale == Vector3.one * 3f;
        }
        Assert.True(indicatorSeen);
        Assert.Equal(plunges, states.Count(s => s == "PLUNGING"));
        Assert.Equal(new[] { "START_WINDING_UP_EARTHQUAKE", "WINDING_UP_EARTHQUAKE", "EARTHQUAKE" }, states.TakeLast(3));
        Assert.Equal(new[] { "MOVING", "START_WINDING_UP_PLUNGE", "WINDING_UP_PLUNGE", "PLUNGING", "PAUSE" }, states.Take(5));

        Vector3 at = boss.transform.position;
        // Standing 1.5 left of the boss and firing at its centre must put it in HIT, back to IDLE
        // within 30 frames.
        play.WalkTo(new Vector2(at.x - 1.5f, at.y)).Do($"mouse {at.x} {at.y}", "fire");
        Assert.Equal("HIT", State(boss));
        play.Do("frames 30");
        Assert.Equal("IDLE", State(boss));

        play.WalkTo(new Vector2(9, 47)).KillAll("Boss");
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
        // Pressing T away from the portal does nothing; at (9, 51) it starts level 2.
        play.Do("press T");
        Assert.Equal(1, RoomGenerator.Instance.GetCurrentLevel());
        play.WalkTo(new Vector2(9, 51)).Do("press T", "frames 1");
        Assert.Equal(2, RoomGenerator.Instance.GetCurrentLevel());
        Assert.Equal(1.1f, RoomGenerator.Instance.GetScale(), 3);
        Assert.Equal(new Vector3(9, 8), Play.Player.transform.position);
        Assert.Empty(Play.Spawned("Portal"));
        RoomData regular = RoomGenerator.Instance.rooms.OrderBy(r => r.spawnDist).First(r => r.roomType == RoomType.Regular);
        // Room (lin, col) maps to world (lin × 24 + 9, col × 22 + 8), the same offset as the spawn
        // point (9, 8).
        play.WalkTo(new Vector2(regular.lin * 24 + 9, regular.col * 22 + 8));
        EnemyScript enemy = Play.Spawned("Enemy")[0].GetComponent<EnemyScript>();
        // Level 2's scale is 1.1, so the base health of 30 becomes 33 and a lower damage bound of
        // 5 becomes 5.5.
        Assert.Equal(33f, enemy.GetHealth(), 3);
        Assert.Equal(33f, enemy.GetComponent<DefensiveStats>().GetMaxHealth(), 3);
        Assert.Equal(5.5f, enemy.GetDamageLower(), 3);
    }

    private static Vector3 At(string name) => Play.Find(name).transform.position;

    [Fact]
    public void PlayerMovesDodgesAndAimsAtTheMouse()
    {
        using Play play = new Play(2);
        play.StartRun().Do("mouse 20 8", "axis Horizontal 1", "frames 2");
        float x = At("Player").x;
        play.Do("frames 1");
        Assert.Equal(0.14f, At("Player").x - x, 3);
        Animator animator = Play.Player.GetComponent<Animator>();
        Assert.Equal("Movement_Right", animator.State);
        Assert.Equal(1f, animator.speed);
        Assert.Equal(At("Player") + new Vector3(1, 0), At("AttackPoint"));

        x = At("Player").x;
        play.Do("press LeftShift", "frames 3");
        // The dodge covers 0.14 + 3 × 0.42 = 1.40 over the press and three frames.
        Assert.Equal(0.14f + 3 * 0.42f, At("Player").x - x, 3);
        x = At("Player").x;
        play.Do("press LeftShift", "frames 3");
        // A second dodge straight after is refused: 4 × 0.14 = 0.56, walking pace only.
        Assert.Equal(4 * 0.14f, At("Player").x - x, 3);
        Assert.True(At("Main Camera").x > 9.2f && At("Main Camera").x < At("Player").x);

        play.Do("axis Horizontal 0", "mouse 0 20", "frames 60");
        x = At("Player").x;
        play.Do("press LeftShift", "frames 3");
        Assert.Equal(x, At("Player").x);
        Assert.Equal("Movement_UpLeft", animator.State);
        Assert.Equal(0f, animator.speed);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void HitPlayerIsKnockedBackFlashesAndIsBrieflyInvincible()
    {
        using Play play = new Play(2);
        play.StartRun().Do("frames 1");
        MovementScript movement = Play.Player.GetComponent<MovementScript>();
        SpriteRenderer sprite = Play.Player.GetComponent<SpriteRenderer>();
        movement.IsHit(Vector2.right);
        Assert.Equal(Color.red, sprite.color);
        Assert.True(movement.IsInvincible());
        play.Do("frames 10");
        // Knockback gives 9 + 7 × 1.2 × 0.02 × 10 = 10.68 after 10 frames. The second hit, taken
        // while invincible, must not move the player further.
        Assert.Equal(9 + 7 * 1.2f * 0.02f * 10, At("Player").x, 2);
        movement.IsHit(Vector2.right);
        play.Do("frames 10");
        Assert.Equal(9 + 7 * 1.2f * 0.02f * 10, At("Player").x, 2);
        play.Do("frames 30");
        // Invincibility and the red tint end within 50 frames of the first hit.
        Assert.False(movement.IsInvincible());
        Assert.Equal(Color.white, sprite.color);
        Assert.Equal("PlayerHittedSound", Play.Find("Audio").GetComponents<AudioSource>()[1].LastOneShot.name);
    }

    /// <summary>An enemy from the room prefab, placed beside the player in the spawn room.</summary>
    private static GameObject EnemyBeside(Play play, Vector3 at)
    {
        GameObject enemy = Object.Instantiate(Play.Field<GameObject>(SpawnInRoom.Instance, "enemy"), at, Quaternion.identity);
        play.Do("frames 1");
        return enemy;
    }

    [Fact]
    public void SwingHurtsEnemiesInReachAndWaitsForTheAttackDelay()
    {
        using Play play = new Play(2);
        play.StartRun();
        GameObject near = EnemyBeside(play, new Vector3(10.8f, 8));
        GameObject far = EnemyBeside(play, new Vector3(13, 8));
        DefensiveStats stats = near.GetComponent<DefensiveStats>();
        play.Do("mouse 12 8", "frames 20", "fire");
        // The first swing takes 9 (10 − 1), leaving 21. The enemy at 13 is out of reach.
        Assert.Equal(30 - (10 - 1), stats.GetHealth());
        Assert.Equal(30, far.GetComponent<DefensiveStats>().GetHealth());
        Assert.True(near.GetComponent<EnemyScript>().WasHit());
        Assert.Equal("SwordSwing", Play.Find("Audio").GetComponents<AudioSource>()[1].LastOneShot.name);
        // A second fire five frames later falls within the attack delay and does nothing.
        play.Do("frames 5", "fire");
        Assert.Equal(21, stats.GetHealth());
        play.Do("button Demo PickupItem 1", "frames 20", "fire");
        // Item 1 lifts the hit to 10 × 1.5 − 1 = 14, so 21 becomes 7.
        Assert.Equal(21 - (10 * 1.5f - 1), stats.GetHealth());
    }

    [Fact]
    public void EnemiesFollowAPathRoundInteriorWallsAndStrikeTheirTarget()
    {
        using Play play = new Play(2);
        play.StartRun().Walk("Horizontal", -16);
        GameObject enemy = Play.Spawned("Enemy")[0];
        Grid grid = enemy.transform.GetChild(0).GetComponent<Grid>();
        play.Do("frames 1");
        Assert.NotEmpty(grid.path);
        Node previous = grid.WorldPositionToGrid(enemy.transform.position);
        foreach (Node node in grid.path)
        {
            Assert.True(node.walkable);
            // Each step goes to one of the eight neighbouring cells and never onto an interior
            // wall.
            Assert.True(Mathf.Abs(node.gridX - previous.gridX) <= 1 && Mathf.Abs(node.gridY - previous.gridY) <= 1);
            Assert.Null(Physics2D.OverlapPoint(node.worldPos, 1 << Scenes.InteriorLayer));
            previous = node;
        }
        // The path must end on the very Node object for the player's cell, not an equal copy.
        Assert.Same(grid.WorldPositionToGrid(At("Player")), previous);
        Assert.True(grid.gridSizeX == 18 && grid.gridSizeY == 16);

        DefensiveStats health = Play.Player.GetComponent<DefensiveStats>();
        for (int i = 0; i < 600 && health.GetHealth() == 100; i++) play.Do("frames 1");
        // One hit of 5 to 8, less the player's base defence of 2, leaves health between 94 and 97.
        Assert.InRange(health.GetHealth(), 100 - 8 + 2, 100 - 5 + 2);
        Assert.Contains(play.Log, l => l.StartsWith("Enemy hit player for"));
        Assert.True(Play.Player.GetComponent<MovementScript>().IsInvincible());
    }

    [Fact]
    public void EnemyOnThePlayersCellStillStrikes()
    {
        using Play play = new Play(2);
        play.StartRun();
        // The enemy starts inside the player's own cell and must still land a hit within 80
        // frames.
        EnemyBeside(play, new Vector3(9.2f, 8.2f));
        play.Do("frames 80");
        Assert.True(Play.Player.GetComponent<DefensiveStats>().GetHealth() < 100);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void DashingEnemyPlungesThenKeepsAwayForFiveSeconds()
    {
        using Play play = new Play(2, dash: true);
        play.StartRun().Walk("Horizontal", -16);
        DashEnemy dash = Play.Spawned("Grid").Select(g => g.GetComponent<DashEnemy>()).First();
        Transform enemy = dash.transform.parent;
        string State() => Play.Field<object>(dash, "state").ToString();
        Assert.Equal("FollowingPlayer", State());
        for (int i = 0; i < 1000 && State() == "FollowingPlayer"; i++) play.Do("frames 1");
        Assert.Equal("AvoidingPlayer", State());
        float distance = Vector2.Distance(enemy.position, At("Player"));
        Assert.True(distance <= 2.5f);
        play.Do("frames 100");
        Assert.True(Vector2.Distance(enemy.position, At("Player")) > distance);
        int avoided = 100;
        for (; avoided < 300 && State() == "AvoidingPlayer"; avoided++) play.Do("frames 1");
        // Counting the 100 frames already waited, avoidance must last 249 to 252 frames.
        Assert.InRange(avoided, 249, 252);
    }
}
