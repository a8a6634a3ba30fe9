/*
 * Drives the game through a Play harness to test progression, pausing, game over, HUD bindings and
 * save/load. Each test opens a Play in a using block and starts a run. It feeds scripted commands
 * to Do, such as key presses, button clicks and frame steps, and then reads state back from
 * singletons or from named UI objects. The last test uses two Play sessions that share one data
 * folder, so what the first one writes must be read back by the second.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ProgressTests
{
    /// <summary>
    /// Re-reads XPManager.Instance on every access, so each assertion sees the manager of the
    /// current run.
    /// </summary>
    private static XPManager Xp => XPManager.Instance;
    private static Image Bar(string name) => Play.Get<Image>(name);
    private static string Text(string name) => Play.Get<TextMeshProUGUI>(name).text;

    [Fact]
    public void LevelUpPausesAndOffersAnAbilityToTakeOrIgnore()
    {
        using Play play = new Play(2);
        play.StartRun();
        // The fractional part of 30.9 is not kept: current XP reads 30, and a 0.6 fill means 30 of
        // a 50-point threshold.
        Xp.AddXp(30.9f);
        Assert.Equal(30f, Xp.GetCurrentXp());
        Assert.Equal(0.6f, Bar("XPBar").fillAmount, 3);
        // 30 + 40 = 70 crosses the 50 threshold, so level 1 is reached with 70 - 50 = 20 left
        // over.
        Xp.AddXp(40);
        Assert.Equal(1, Xp.GetCurrentLevel());
        Assert.Equal(20f, Xp.GetCurrentXp());
        // Time stays frozen while the level-up panel waits for a choice.
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Play.Find("LevelUp"));
        string offered = Text("AbilityName");
        // The offered ability's icon sprite is named after the ability plus "Icon".
        Assert.Equal(offered + "Icon", Bar("AbilityImage").sprite.name);
        // Taking the ability equips it, updates the HUD icon, resumes time and closes the panel.
        play.Do("button XPManager ChangeAbility");
        Assert.Equal(offered, Play.Get<AbilityUse>("CharacterAbility").GetAbilitySO().name);
        Assert.Equal(offered + "Icon", Play.Get<Image>("CharacterAbilityIcon").sprite.name);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Play.Find("LevelUp"));

        // 20 + 200 = 220, and the asserted remainder of 120 shows that 100 XP is consumed for the
        // next level.
        Xp.AddXp(200);
        Assert.Equal(120f, Xp.GetCurrentXp());
        string ignored = Text("AbilityName");
        play.Do("button XPManager Ignore");
        Assert.Equal(offered, Play.Get<AbilityUse>("CharacterAbility").GetAbilitySO().name);
        // Reads the private list by reflection: after Ignore, neither the taken nor the ignored
        // ability can be offered again.
        Assert.Equal(2, Play.Field<System.Collections.Generic.List<AbilitySO>>(Xp, "abilityList").Count);
        Assert.DoesNotContain(Play.Field<System.Collections.Generic.List<AbilitySO>>(Xp, "abilityList"), a => a.name == ignored || a.name == offered);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PauseSettingsAndGameOver()
    {
        using Play play = new Play(2);
        play.StartRun();
        // Escape pauses the game and hides the traits panel.
        play.Do("press Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Play.Find("PauseMenu"));
        Assert.Null(Play.Find("PlayerTraits"));
        // Tab must not open the inventory while the pause menu is up.
        play.Do("press Tab");
        Assert.Null(Play.Find("Inventory"));
        play.Do("press Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Play.Find("PauseMenu"));
        // Opening Settings also freezes time; the GamePlaying button restores it.
        play.Do("button GameStateManager Settings");
        Assert.Equal(0f, Time.timeScale);
        Assert.NotNull(Play.Find("SettingsMenu"));
        play.Do("button GameStateManager GamePlaying");
        Assert.Equal(1f, Time.timeScale);

        // KeypadDivide writes gamesave.dat into this run's data folder.
        play.Do("press KeypadDivide");
        string save = Path.Combine(play.Data, "gamesave.dat");
        Assert.True(File.Exists(save));
        // Damage far above max health kills the player; five frames let the game-over flow run.
        Play.Player.GetComponent<DefensiveStats>().ChangeHealth(1000, false);
        play.Do("frames 5");
        Assert.NotNull(Play.Find("GameOver"));
        Assert.Null(Play.Find("PlayerTraits"));
        Assert.Empty(play.Errors);
        Assert.Equal(0f, Time.timeScale);
        // Dying removes the save file.
        Assert.False(File.Exists(save));
        // Escape on the game-over screen must not open the pause menu.
        play.Do("press Escape");
        Assert.Null(Play.Find("PauseMenu"));
        play.Do("button GameOver ReturnToMenu", "frames 1");
        Assert.Equal("MainMenuScene", Engine.ActiveScene);
    }

    [Fact]
    public void HudFollowsThePlayersStats()
    {
        using Play play = new Play(2);
        play.StartRun();
        GameObject player = Play.Player;
        player.GetComponent<DefensiveStats>().ChangeHealth(27, false);
        Assert.Equal(0.75f, Bar("HealthBar").fillAmount, 3);
        player.GetComponent<PlayerManaStats>().ChangeMana(50);
        play.Do("frames 1");
        // Checked as a narrow range because a frame passes before the mana bar is read.
        Assert.InRange(Bar("ManaBar").fillAmount, 0.5f, 0.502f);
        play.Do("button Demo PickupItem 1");
        // After this pickup the bar reads 75/80, which matches the maxHealth label of 80 below.
        Assert.Equal(75f / 80, Bar("HealthBar").fillAmount, 3);
        play.Do("frames 1");
        // Each key is joined with "Value" to find its label, so the spellings must match the scene
        // objects exactly.
        Assert.Equal(new[] { "80", "2", "1", "1", "50%", "100", "50%" },
            new[] { "maxHealth", "def", "attack", "atttackSpeed", "damageBuff", "maxMana", "manaRegen" }.Select(s => Text(s + "Value")));
        Assert.Equal("maxHealthSymbol", Play.Get<Image>("maxHealthStat").sprite.name);
        Xp.AddCoins(12);
        Assert.Equal("12 coins", Text("CoinsText"));
    }

    [Fact]
    public void SaveLoadAndResetKeepTheRunInTheDataFolder()
    {
        // Declared outside the first session so the second session can compare against them.
        string data;
        Vector3 position;
        int rooms;
        float maxHealth, health;
        int coins;
        using (Play play = new Play(2))
        {
            data = play.Data;
            play.StartRun().Walk("Horizontal", -16).KillAll().Do("button XPManager Ignore", "button Demo PickupItem 2", "button Demo PickupItem 0", "scroll -1");
            XPManager.Instance.AddCoins(40);
            DefensiveStats stats = Play.Player.GetComponent<DefensiveStats>();
            stats.ChangeHealth(12, false);
            position = Play.Player.transform.position;
            rooms = RoomGenerator.Instance.rooms.Count;
            maxHealth = stats.GetMaxHealth();
            health = stats.GetHealth();
            coins = XPManager.Instance.GetCoins();
            float def = stats.GetDef(), speed = Play.Player.GetComponent<MovementScript>().GetAcceleration();
            // Snapshot taken here; the walk, pickup, scroll and coins that follow happen after the
            // save.
            play.Do("press KeypadDivide");
            Assert.True(File.Exists(Path.Combine(data, "gamesave.dat")));

            play.Walk("Horizontal", 10).Do("button Demo PickupItem 1", "scroll 1");
            XPManager.Instance.AddCoins(99);
            // Loading twice, with a frame after each press, must restore the snapshot and discard
            // the later changes.
            play.Do("press KeypadMultiply", "frames 1", "press KeypadMultiply", "frames 1");
            Assert.Contains("Game loaded successfully!", play.Log);
            Assert.Equal(position, Play.Player.transform.position);
            Assert.Equal(coins, XPManager.Instance.GetCoins());
            Assert.Equal((maxHealth, health, def, speed, 0f), (stats.GetMaxHealth(), stats.GetHealth(), stats.GetDef(),
                Play.Player.GetComponent<MovementScript>().GetAcceleration(), Play.Player.GetComponent<OffensiveStats>().GetAttackPercent()));
            Assert.Equal(rooms, RoomGenerator.Instance.rooms.Count);
            Assert.True(RoomGenerator.Instance.rooms[4].isCleared);
            Assert.Equal(rooms, Play.Find("Minimap").transform.childCount);
            Assert.Equal(new[] { "Sword", "Saber" }, InventoryManager.Instance.GetWeaponSlotsItem().Take(2).Select(i => i?.name));
            Assert.Equal("Saber", InventoryManager.Instance.GetActiveSlotItem()?.name);
            // Only one InventoryItem sits in the active slot, so loading creates no duplicate.
            Assert.Single(InventoryManager.Instance.GetActiveSlot().GetComponentsInChildren<InventoryItem>());
            // The weapon ability icon and attack point follow the restored Saber.
            Assert.Equal("PlungeSaberIcon", Bar("WeaponAbilityIcon").sprite.name);
            Assert.Equal(1.2f, Play.Find("AttackPoint").transform.localPosition.y);
            Assert.Equal("LeatherArmor", InventoryManager.Instance.GetArmourSlotItem()?.name);
            Assert.Null(InventoryManager.Instance.GetArtefactSlotItem());
            Assert.Empty(play.Errors);

            // F11 is pressed before saving again, so position and room count are read afresh for
            // the second session.
            play.Do("press F11", "press KeypadDivide");
            position = Play.Player.transform.position;
            rooms = RoomGenerator.Instance.rooms.Count;
        }
        // Reuses the first session's data folder so its save file is found.
        using (Play again = new Play(7, data))
        {
            // Starting play from the main menu loads the saved run.
            again.Do("button Canvas Menu PlayGame", "frames 1", "frames 1");
            Assert.Contains("Game loaded successfully!", again.Log);
            Assert.Equal(position, Play.Player.transform.position);
            Assert.Equal(rooms, RoomGenerator.Instance.rooms.Count);
            Assert.Equal("Saber", InventoryManager.Instance.GetWeaponSlotsItem()[1]?.name);
            Assert.Equal(coins + " coins", Text("CoinsText"));
            Assert.Equal(health / maxHealth, Bar("HealthBar").fillAmount, 3);
            Assert.Equal(Xp.GetXpPercentage(), Bar("XPBar").fillAmount);
            Assert.InRange(Play.Player.GetComponent<MovementScript>().GetAcceleration(), 7f, 12f);
            again.Walk("Horizontal", -16);
            Assert.All(Play.Spawned("Enemy"), e => Assert.Equal(33f, e.GetComponent<DefensiveStats>().GetHealth(), 3));
            Assert.NotEmpty(Play.Spawned("Enemy"));
            again.Do("press F11");
            // F11 here leads to level 3.
            Assert.Equal(3, RoomGenerator.Instance.GetCurrentLevel());
            // DownArrow resets the run, which deletes the save file.
            again.Do("press DownArrow");
            Assert.False(File.Exists(Path.Combine(data, "gamesave.dat")));
        }
    }
}
