/*
 * Drives the game through the Play harness to check character abilities on Q and weapon abilities
 * on E: mana cost, active and cooldown timing, the cooldown icon's fill, and the damage each
 * ability deals. Start builds seed 2's run and can then swap in a character ability by asset name.
 * Enemies places enemy prefabs on the player's row before a test acts. An enemy nobody has hit
 * reads 30 health, so every expected value below is 30 minus the damage taken.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AbilityTests
{
    /// <summary>
    /// Expression-bodied, so each access looks the component up again instead of keeping a
    /// reference from an earlier scene.
    /// </summary>
    private static AbilityUse Character => Play.Get<AbilityUse>("CharacterAbility");
    private static AbilityUse WeaponAbility => Play.Get<AbilityUse>("WeaponAbility");
    /// <summary>
    /// Read on every access, so a value saved in a local is a snapshot to compare later readings
    /// with.
    /// </summary>
    private static float Mana => Play.Player.GetComponent<PlayerManaStats>().GetMana();
    private static Vector3 At(string name) => Play.Find(name).transform.position;

    /// <summary>Seed 2's spawn room with the run started and the weapon ready to swing.</summary>
    private static Play Start(int weapon = 0, string characterAbility = null)
    {
        // A fixed seed keeps the generated level the same from run to run, so the player start and
        // enemy positions used by the tests line up.
        Play play = new Play(2);
        play.StartRun(weapon).Do("frames 25");
        // Swapped only when a name is given, after the run has started and its 25 frames have
        // passed.
        if (characterAbility != null) Character.SwitchAbility((AbilitySO)play.Host.Scenes.Assets[characterAbility]);
        return play;
    }

    private static List<DefensiveStats> Enemies(Play play, params float[] xs)
    {
        // The prefab comes from SpawnInRoom's own "enemy" field, so spawned enemies match the
        // room's enemies.
        GameObject prefab = Play.Field<GameObject>(SpawnInRoom.Instance, "enemy");
        // All enemies sit on y 8, the player's row (the player stands at (9, 8)), so x alone sets
        // each enemy's distance: x 11.2 is 2.2 away.
        List<DefensiveStats> enemies = xs.Select(x => Object.Instantiate(prefab, new Vector3(x, 8), Quaternion.identity).GetComponent<DefensiveStats>()).ToList();
        // One frame lets the new enemies run their first update before the caller acts on them.
        play.Do("frames 1");
        return enemies;
    }

    [Fact]
    public void AbilityCostsManaRunsItsActiveTimeThenCoolsDown()
    {
        using Play play = Start(characterAbility: "Rage");
        Image cooldown = Play.Get<Image>("CharacterAbilityCooldown");
        Assert.Equal("RageIcon", Play.Get<Image>("CharacterAbilityIcon").sprite.name);
        Assert.Equal(1f, cooldown.fillAmount);
        // After ChangeMana(85) the press is refused with a log line and the ability stays ready,
        // so nothing is spent.
        Play.Player.GetComponent<PlayerManaStats>().ChangeMana(85);
        play.Do("press Q");
        Assert.Contains("Not enough mana!", play.Log);
        Assert.Equal(AbilityUse.AbilityState.ready, Character.GetAbilityState());

        // The mana read after 250 frames is the baseline for the cost check.
        play.Do("frames 250");
        float mana = Mana;
        InventoryManager.Instance.AddItem(ItemDatabase.Instance.GetItemByID("artifact_ninjaband"));
        // The artifact's 0.8 multiplier shortens the cooldown, and the frame counts below depend
        // on it.
        Assert.Equal(0.8f, Character.GetCooldownMultiplier());
        play.Do("press Q");
        // A range instead of equality allows for a little regeneration in the press frame around
        // the cost of 20.
        Assert.InRange(Mana, mana - 20, mana - 19.9f);
        Assert.Equal(AbilityUse.AbilityState.active, Character.GetAbilityState());
        Assert.Equal(0f, cooldown.fillAmount);
        // 153 frames of active time, then 100 + 103 frames of cooldown. The fill runs from 0 at
        // activation to 1 at ready, so it is near half at the 100-frame mark.
        play.Do("frames 153");
        Assert.Equal(AbilityUse.AbilityState.cooldown, Character.GetAbilityState());
        play.Do("frames 100");
        Assert.InRange(cooldown.fillAmount, 0.45f, 0.55f);
        play.Do("frames 103");
        Assert.Equal(AbilityUse.AbilityState.ready, Character.GetAbilityState());
        Assert.InRange(cooldown.fillAmount, 0.99f, 1.01f);
    }

    [Fact]
    public void RageRaisesAttackPercentWhileActive()
    {
        using Play play = Start(characterAbility: "Rage");
        OffensiveStats stats = Play.Player.GetComponent<OffensiveStats>();
        // One extra frame after the press lets the buff apply and adds one child under
        // CharacterAbility.
        play.Do("press Q", "frames 1");
        Assert.Equal(50f, stats.GetAttackPercent());
        Assert.Equal(1, Play.Find("CharacterAbility").transform.childCount);
        // The activation one-shot is checked on the second AudioSource under Audio.
        Assert.Equal("RageActivationSound", Play.Find("Audio").GetComponents<AudioSource>()[1].LastOneShot.name);
        // 152 frames more, 153 after the press, end the active time. The bonus and the child
        // object both go.
        play.Do("frames 152");
        Assert.Equal(0f, stats.GetAttackPercent());
        Assert.Equal(0, Play.Find("CharacterAbility").transform.childCount);
        // 260 frames outlast the cooldown, so Q fires again.
        play.Do("frames 260", "press Q", "frames 1");
        Assert.Equal(50f, stats.GetAttackPercent());
        // Changing ability twice while Rage is active must take the +50 away rather than leave it
        // applied.
        XPManager.Instance.AddXp(50);
        play.Do("button XPManager ChangeAbility", "button XPManager ChangeAbility");
        Assert.Equal(0f, stats.GetAttackPercent());
    }

    [Fact]
    public void ForceFieldPushesBackEnemiesThatEnterIt()
    {
        using Play play = Start(characterAbility: "ForceField");
        // At 2.2 from the player, the enemy is knocked back the frame after Q while its health
        // stays 30.
        DefensiveStats enemy = Enemies(play, 11.2f)[0];
        play.Do("press Q", "frames 1");
        Assert.True(Play.Field<bool>(enemy.GetComponent<EnemyScript>(), "isKnockback"));
        Assert.Equal(30f, enemy.GetHealth());
        play.Do("frames 160");
        // After 160 frames the field's CircleCollider2D has been removed.
        Assert.Null(Play.Find("CharacterAbility").GetComponent<CircleCollider2D>());
        XPManager.Instance.AddXp(50);
        play.Do("button XPManager ChangeAbility");
        // Changing ability after the field has run must leave timeScale at 1 and log no errors.
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void ShockwaveHurtsEachEnemyInItsRadiusOnce()
    {
        using Play play = Start(characterAbility: "Shockwave");
        // Distances 1.5, 3.5 and 5.5. The first two each lose 19 exactly once (30 to 11), and the
        // third stays untouched. A second hit on the same enemy would show as a lower value.
        List<DefensiveStats> enemies = Enemies(play, 10.5f, 12.5f, 14.5f);
        play.Do("press Q", "frames 40");
        Assert.Equal(new[] { 11f, 11f, 30f }, enemies.Select(e => e.GetHealth()));
        Assert.Null(Play.Find("CharacterAbility").GetComponent<CircleCollider2D>());
        Assert.Equal(0, Play.Find("CharacterAbility").transform.childCount);
    }

    [Fact]
    public void ThundercallStrikesAtMostItsTargetNumber()
    {
        using Play play = Start(characterAbility: "Thundercall");
        // The expected 6, 6, 6, 30 means three enemies take 24 each and the fourth is never
        // struck.
        List<DefensiveStats> enemies = Enemies(play, 10.5f, 11.5f, 12.5f, 13.5f);
        play.Do("press Q", "frames 7");
        // Seven frames after Q, one child object exists under CharacterAbility. It is gone 40
        // frames later.
        Assert.Equal(1, Play.Find("CharacterAbility").transform.childCount);
        play.Do("frames 20");
        Assert.Equal(new[] { 6f, 6f, 6f, 30f }, enemies.Select(e => e.GetHealth()));
        Assert.Null(Play.Find("CharacterAbility").GetComponent<CircleCollider2D>());
        play.Do("frames 20");
        Assert.Equal(0, Play.Find("CharacterAbility").transform.childCount);
    }

    [Fact]
    public void QuickStrikeSwingsOnThreeFrames()
    {
        using Play play = Start(weapon: 0);
        DefensiveStats enemy = Enemies(play, 10.8f)[0];
        // Enemy 1.8 toward the mouse. The press frame deals nothing. Each of the next three frames
        // takes 9 (30, 21, 12, 3), and the fourth frame adds no hit.
        play.Do("mouse 12 8", "press E");
        Assert.Equal(30f, enemy.GetHealth());
        play.Do("frames 1");
        Assert.Equal(21f, enemy.GetHealth());
        play.Do("frames 1");
        Assert.Equal(12f, enemy.GetHealth());
        play.Do("frames 1");
        Assert.Equal(3f, enemy.GetHealth());
        play.Do("frames 1");
        Assert.Equal(3f, enemy.GetHealth());
        Assert.Equal(AbilityUse.AbilityState.cooldown, WeaponAbility.GetAbilityState());
    }

    [Fact]
    public void PlungeLandsOnFreeFloorAndHurtsEnemiesAround()
    {
        using Play play = Start(weapon: 2);
        // Room 4's first interior tile gives a blocked landing target.
        RoomData room = RoomGenerator.Instance.rooms[4];
        RoomInterior wall = Play.Field<List<RoomGenerator.RoomInteriorList>>(RoomGenerator.Instance, "roomInteriors")[room.roomInteriorIndex].interior[0];
        // A plunge toward (3, 19) is refused: the player stays at (9, 8).
        play.Do("mouse 3 19", "press E", "frames 1");
        Assert.Equal(new Vector3(9, 8), At("Player"));
        // Target is that tile's centre: room lin × 24 plus the tile's lin plus 0.5 for x, and col
        // × 22 plus col plus 0.5 for y. The 260 frames before it let the cooldown end, so the
        // refusal comes from the tile.
        play.Do("frames 260", $"mouse {room.lin * 24 + wall.lin + 0.5f} {room.col * 22 + wall.col + 0.5f}", "press E", "frames 1");
        Assert.Equal(new Vector3(9, 8), At("Player"));
        play.Do("frames 260");
        DefensiveStats enemy = Enemies(play, 13.5f)[0];
        // On free floor the player lands exactly on (12.5, 8), and the enemy 1 away drops from 30
        // to 6.
        play.Do("mouse 12.5 8", "press E", "frames 1");
        Assert.Equal(new Vector3(12.5f, 8), At("Player"));
        Assert.Equal(6f, enemy.GetHealth());
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void PlungeSaberDashesTowardTheMouseHittingEachEnemyOnce()
    {
        using Play play = Start(weapon: 1);
        // Enemies at 11 and 12.5 lose 14 once each. The one at 16 stays at 30. A boss is also
        // placed at (13.5, 9.5), and the test only requires that no errors follow.
        List<DefensiveStats> enemies = Enemies(play, 11f, 12.5f, 16f);
        Object.Instantiate(Play.Field<GameObject>(SpawnInRoom.Instance, "boss"), new Vector3(13.5f, 9.5f), Quaternion.identity);
        play.Do("mouse 20 8", "press E", "frames 20");
        Assert.Empty(play.Errors);
        // From x 9 the dash covers 15 × 0.3 to 15 × 0.32, widened by 0.1 each way: 13.4 to 13.9.
        Assert.InRange(At("Player").x, 9 + 15 * 0.3f - 0.1f, 9 + 15 * 0.32f + 0.1f);
        Assert.Equal(new[] { 16f, 16f, 30f }, enemies.Select(e => e.GetHealth()));
        // Leaving through the pause menu just after another press must reach MainMenuScene without
        // errors.
        play.Do("frames 200", "press E", "press Escape", "button PauseMenu ReturnToMenu", "frames 1");
        Assert.Equal("MainMenuScene", Engine.ActiveScene);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void RangedWeaponShootsStraightBulletsUntilCooldown()
    {
        using Play play = Start(weapon: 3);
        InventoryManager inventory = InventoryManager.Instance;
        List<DefensiveStats> enemies = Enemies(play, 13f, 15f);
        play.Do("mouse 30 8", "press E");
        Assert.Equal("Crossbow", inventory.GetActiveSlotItem().name);
        play.Do("fire");
        // FindObjectOfType gives at most one bullet, so the array is empty or has one entry, and
        // Single fails when nothing was fired.
        Bullet bullet = Assert.Single(Object.FindObjectOfType<Bullet>() is Bullet b ? new[] { b } : new Bullet[0]);
        float x = bullet.transform.position.x;
        play.Do("frames 1");
        // Moving 0.2 per frame along x with y fixed at 8 shows a straight shot toward (30, 8).
        Assert.Equal(0.2f, bullet.transform.position.x - x, 3);
        Assert.Equal(8f, bullet.transform.position.y);
        play.Do("frames 30");
        // Compared with == so Unity's destroyed-object check applies.
        Assert.True(bullet == null);
        // At 0.2 per frame the bullet would pass x 15 within 31 frames. The second enemy still has
        // 30, so the bullet ends at its first hit, which deals 11.
        Assert.Equal(new[] { 30f - 11, 30f }, enemies.Select(e => e.GetHealth()));
        // After walking right, the player fires toward (30, 20). The bullet is alive 10 frames
        // later and gone within 25.
        play.Do("axis Horizontal 1", "frames 40", "axis Horizontal 0", "mouse 30 20", "fire", "frames 10");
        Assert.NotNull(Object.FindObjectOfType<Bullet>());
        play.Do("frames 15");
        Assert.Null(Object.FindObjectOfType<Bullet>());
        play.Do("frames 200");
        Assert.Equal(AbilityUse.AbilityState.cooldown, WeaponAbility.GetAbilityState());
        Assert.Equal("Bow", inventory.GetActiveSlotItem().name);
        // Scrolling steps between the filled weapon slots: down to the picked-up Saber, up back to
        // Bow.
        play.Do("button Demo PickupItem 2", "scroll -1");
        Assert.Equal("Saber", inventory.GetActiveSlotItem().name);
        play.Do("scroll 1");
        Assert.Equal("Bow", inventory.GetActiveSlotItem().name);
    }
}
