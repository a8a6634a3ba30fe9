/*
 * Exercises inventory, shop and item database behaviour through UI actions: dragging between named
 * slots, scrolling weapon slots, hovering for tooltips and buying in the shop. In reads the item
 * name shown in a named slot object through its child InventoryItem, so assertions compare slot
 * contents directly. The scene tests use seed 2, where the shop is one room below spawn. The
 * artifact tooltip test needs no running game.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class InventoryTests
{
    private static InventoryManager Inventory => InventoryManager.Instance;
    /// <summary>
    /// First throws when no object has that name, and ?. turns an empty slot into null.
    /// </summary>
    private static string In(string slot) =>
        Engine.Objects.First(g => g.name == slot).GetComponentInChildren<InventoryItem>()?.item.name;
    private static DefensiveStats Health => Play.Player.GetComponent<DefensiveStats>();

    [Fact]
    public void ShopSellsEachItemAtThePriceOnItsSlot()
    {
        using Play play = new Play(2);
        play.StartRun().Walk("Vertical", -16);
        Assert.Single(Play.Spawned("ShopKeeper"));
        // T opens nothing at the room entrance. Near the keeper at (9, −13) it opens the shop and
        // pauses time.
        play.Do("press T");
        Assert.Null(Play.Find("ShopSlot0"));
        play.WalkTo(new Vector2(9, -13)).Do("press T");
        Assert.Equal(0f, Time.timeScale);
        // Prices are parsed from labels of the form "N coins", and each lies between 100 and 139.
        int[] prices = Enumerable.Range(0, 3).Select(i => int.Parse(Play.Get<TextMeshProUGUI>("Price" + i).text.Replace(" coins", ""))).ToArray();
        Assert.All(prices, p => Assert.InRange(p, 100, 139));
        string[] stock = Enumerable.Range(0, 3).Select(i => In("ShopSlot" + i)).ToArray();
        Assert.All(stock, Assert.NotNull);
        // Shop stock lives in UI slots, and no WorldItem objects stand in the room.
        Assert.DoesNotContain(Engine.Objects, g => g.name.StartsWith("WorldItem"));

        // With no coins the drag is refused and the item stays. Adding the price plus 5 lets it
        // through and leaves exactly 5, shown in CoinsText.
        play.Do("drag ShopSlot1 InventorySlot0");
        Assert.Equal(stock[1], In("ShopSlot1"));
        Assert.Null(In("InventorySlot0"));
        XPManager.Instance.AddCoins(prices[1] + 5);
        play.Do("drag ShopSlot1 InventorySlot0");
        Assert.Equal(stock[1], In("InventorySlot0"));
        Assert.Null(In("ShopSlot1"));
        Assert.Equal(5, XPManager.Instance.GetCoins());
        Assert.Equal("5 coins", Play.Get<TextMeshProUGUI>("CoinsText").text);
    }

    [Fact]
    public void TabPausesWhileEquipmentMovesStatsInAndOut()
    {
        using Play play = new Play(2);
        // The first armour and ring picked up are worn and the second of each goes to the
        // inventory. This gives max health 100 − 20 + the armour's roll and attack percent 50.
        play.StartRun().Do("button Demo PickupItem 1", "button Demo PickupItem 1", "button Demo PickupItem 0", "button Demo PickupItem 0");
        Assert.Equal("LeatherArmor", In("ArmorSlot"));
        float armorHealth = Inventory.GetArmourSlotItem().armorStats.GetArmorStat().maxHealth;
        Assert.Equal(100 - 20 + armorHealth, Health.GetMaxHealth());
        Assert.Equal(50f, Play.Player.GetComponent<OffensiveStats>().GetAttackPercent());
        // Inventory slots exist only while Tab has the inventory open.
        Assert.Null(Play.Find("InventorySlot0"));

        play.Do("press Tab");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(new[] { "GlassCannonRing", "LeatherArmor" }, new[] { In("InventorySlot0"), In("InventorySlot1") });
        play.Do("drag ArtifactSlot InventorySlot2");
        Assert.Equal(100 + armorHealth, Health.GetMaxHealth());
        Assert.Equal(0f, Play.Player.GetComponent<OffensiveStats>().GetAttackPercent());
        play.Do("drag InventorySlot1 ArmorSlot");
        Assert.Equal(new[] { "LeatherArmor", "LeatherArmor" }, new[] { In("ArmorSlot"), In("InventorySlot1") });
        Assert.Equal(100 + armorHealth, Health.GetMaxHealth());
        // InventorySlot2 already holds the ring, so the worn armour stays and the slot keeps one
        // item.
        play.Do("drag ArmorSlot InventorySlot2");
        Assert.Equal("LeatherArmor", In("ArmorSlot"));
        Assert.Single(Play.Find("InventorySlot2").GetComponentsInChildren<InventoryItem>());
        Assert.Equal(100 + armorHealth, Health.GetMaxHealth());
        // Into the empty InventorySlot3 the armour is unequipped: health returns to 100 and
        // acceleration to 7.
        play.Do("drag ArmorSlot InventorySlot3");
        Assert.Equal(100f, Health.GetMaxHealth());
        Assert.Equal(7f, Play.Player.GetComponent<MovementScript>().GetAcceleration(), 3);
        play.Do("drag InventorySlot3 ArmorSlot", "drag ArmorSlot TrashSlot");
        Assert.Null(In("ArmorSlot"));
        Assert.Equal(100f, Health.GetMaxHealth());

        // The spare ring fits neither a weapon nor an armour slot, so both drags leave it in
        // InventorySlot0.
        play.Do("drag InventorySlot0 WeaponSlot1", "drag InventorySlot0 ArmorSlot");
        Assert.Equal("GlassCannonRing", In("InventorySlot0"));
        Assert.Null(In("WeaponSlot1"));
        // The trash keeps nothing, and the trashed ring's bonus is gone.
        play.Do("drag InventorySlot0 ArtifactSlot", "drag ArtifactSlot TrashSlot");
        Assert.Null(In("ArtifactSlot"));
        Assert.Null(In("TrashSlot"));
        Assert.Equal(0f, Play.Player.GetComponent<OffensiveStats>().GetAttackPercent());

        play.Do("hover InventorySlot2");
        // Artifact tooltip: name, description, then one line per stat with a trailing blank line.
        Assert.Equal("Glass Cannon\n\nHits hard, breaks easily.\n\n-20 hp\n+50 atk%\n\n", Play.Get<TextMeshProUGUI>("Tooltip").text);
        Assert.Null(Play.Find("PlayerSprite"));
        play.Do("hover WeaponSlot0");
        // Weapon tooltip: stats then the ability name, with no trailing newline.
        Assert.Equal("10 atk\n0.8 range\n1 atkSpeed\n2 knockback\nQuickStrike", Play.Get<TextMeshProUGUI>("Tooltip").text);
        play.Do("unhover");
        Assert.Null(Play.Find("Tooltip"));
        play.Do("press Tab");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Play.Find("Inventory"));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void ArtifactTooltipsShowOneSignPerStat()
    {
        // Every stat gets one sign. Negatives keep "−" and damageBuff gets "+". cooldownReduction
        // is printed as "−0.8" though set positive, and movementSpeed gets "x".
        ArtifactStats.ArtifactStat stat = new ArtifactStats.ArtifactStat
        {
            nameoof = "Cursed", descripption = "Bad.", maxHealth = -5, def = -2, damageBuff = 10, maxMana = -3, manaRegen = -4,
            cooldownReduction = 0.8f, movementSpeed = 0.9f,
        };
        Assert.Equal("Cursed\n\nBad.\n\n-5 hp\n-2 def\n+10 atk%\n-3 maxMana\n-4 manaRegen\n-0.8 cooldown reduction\nx0.9 speed\n", stat.SetTooltip());
    }

    [Fact]
    public void MouseWheelSwitchesBetweenWeaponSlotsHoldingWeapons()
    {
        using Play play = new Play(2);
        // The run starts with Sword and the demo puts Saber in the second weapon slot. Scrolling
        // wraps between the two filled slots, and the ability, its icon and the weapon stats
        // follow the active weapon.
        play.StartRun().Do("button Demo PickupItem 2", "scroll 1");
        Assert.Equal("Saber", Inventory.GetActiveSlotItem().name);
        Assert.Equal("PlungeSaber", Play.Get<AbilityUse>("WeaponAbility").GetAbilitySO().name);
        Assert.Equal(8f, Play.Field<float>(Inventory.GetWeaponStats(), "attackDamage"));
        Assert.Equal("PlungeSaberIcon", Play.Get<UnityEngine.UI.Image>("WeaponAbilityIcon").sprite.name);
        play.Do("scroll -1");
        Assert.Equal("Sword", Inventory.GetActiveSlotItem().name);
        Assert.Equal(10f, Play.Field<float>(Inventory.GetWeaponStats(), "attackDamage"));
        play.Do("scroll -1");
        Assert.Equal("Saber", Inventory.GetActiveSlotItem().name);
        play.Do("press Tab");
        // ActiveSlot shows exactly one InventoryItem after all the switching.
        Assert.Single(Play.Find("ActiveSlot").GetComponentsInChildren<InventoryItem>());
    }

    [Fact]
    public void ItemDatabaseLooksUpItemsAndSkipsBadIds()
    {
        using Play play = new Play(2);
        play.StartRun();
        ItemDatabase database = ItemDatabase.Instance;
        Assert.Equal("Saber", database.GetItemByID("weapon_saber").name);
        // Unknown and empty IDs both give null.
        Assert.Null(database.GetItemByID("no_such_item"));
        Assert.Null(database.GetItemByID(""));
        Assert.Equal(16, database.GetAllItems().Count);
        Assert.Equal(7, database.GetItemsByType(Item.ItemType.Artifact).Count);

        // The second database is built on an inactive object so allItems is set before it
        // activates. The duplicate "twin" keeps the first item and logs an error, and the item
        // with no itemID set is skipped, leaving 1 item.
        Item first = ScriptableObject.CreateInstance<Item>(), twin = ScriptableObject.CreateInstance<Item>(), unnamed = ScriptableObject.CreateInstance<Item>();
        first.itemID = twin.itemID = "twin";
        GameObject holder = new GameObject("Second database");
        holder.SetActive(false);
        ItemDatabase second = holder.AddComponent<ItemDatabase>();
        Play.SetField(second, "allItems", new List<Item> { first, twin, unnamed });
        holder.SetActive(true);
        Assert.Same(first, second.GetItemByID("twin"));
        Assert.Contains("Error: Duplicate item ID found: twin. Items must have unique IDs!", play.Log);
        Assert.Contains(play.Log, l => l.EndsWith("has no ID and won't be added to the database."));
        Assert.Contains("Item Database initialized with 1 items", play.Log);
        // A frame later the original is still the instance, and the second database's object has
        // been destroyed.
        play.Do("frames 1");
        Assert.Same(database, ItemDatabase.Instance);
        Assert.True(holder == null);
    }

    [Fact]
    public void DemoPickupAddsThatItem()
    {
        using Play play = new Play(2);
        play.StartRun().Do("button Demo PickupItem 2");
        // The UI slot and the inventory's weapon list agree on the picked-up Saber.
        Assert.Equal("Saber", In("WeaponSlot1"));
        Assert.Equal("Saber", Inventory.GetWeaponSlotsItem()[1].name);
    }
}
