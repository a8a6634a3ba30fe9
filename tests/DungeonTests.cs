/*
 * Checks level generation and room behaviour for fixed seeds through the Play harness. It covers
 * weapon choice at run start, that rooms form a connected grid with the boss farthest from spawn,
 * tile counts per room and per connection, and what entering regular, challenge and treasure rooms
 * does. AssertLevel and AssertTiles hold the layout invariants and are rerun after each level
 * change. Walk directions follow the summary's layout: negative Horizontal goes left, positive
 * Vertical goes up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Seed 2's first level: a treasure room above the spawn room, a challenge room to its right, a shop
/// below, a regular room to its left, and the boss beyond the treasure room.
/// </summary>
public class DungeonTests
{
    /// <summary>
    /// Tests that need another layout pass their own seed instead.
    /// </summary>
    private const int Seed = 2;
    private static List<RoomData> Rooms => RoomGenerator.Instance.rooms;
    /// <summary>
    /// Counts the occupied cells of a named Tilemap. AssertTiles uses it for its size checks.
    /// </summary>
    private static int Tiles(string map) => Play.Get<Tilemap>(map).GetUsedTilesCount();

    [Fact]
    public void StarterWeaponIsEquippedAndTheRunStarts()
    {
        using Play play = new Play(Seed);
        // Assigning before any SetId leaves BeginGame open and generates no rooms. Only after
        // SetId 1 does it close and start level 1.
        play.Do("button Canvas Menu PlayGame", "frames 1", "button BeginGame AssignWeapon");
        Assert.NotNull(Play.Find("BeginGame"));
        Assert.Empty(Rooms);
        play.Do("button BeginGame SetId 1", "button BeginGame AssignWeapon");
        Assert.Null(Play.Find("BeginGame"));
        Assert.NotNull(Play.Find("PlayerTraits"));
        Assert.Equal(1, RoomGenerator.Instance.GetCurrentLevel());
        InventoryManager inventory = InventoryManager.Instance;
        Assert.Equal("Saber", inventory.GetWeaponSlotsItem()[0].name);
        Assert.Equal("Saber", inventory.GetActiveSlotItem().name);
        // The active slot must hold its own InventoryItem object, not the weapon slot's, even
        // though both show Saber.
        Assert.NotSame(inventory.GetWeaponSlot(0).inventoryItem, inventory.GetActiveSlot().inventoryItem);
        Weapon weapon = inventory.GetWeaponStats();
        Assert.Equal(8f, Play.Field<float>(weapon, "attackDamage"));
        Assert.Equal(0.3f, Play.Field<float>(weapon, "attackDelay"));
        Assert.Equal("PlungeSaber", Play.Get<AbilityUse>("WeaponAbility").GetAbilitySO().name);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void LevelIsAConnectedGridOfRoomsWithTheBossFarthest()
    {
        using Play play = new Play(Seed);
        play.StartRun();
        AssertLevel();
        AssertTiles();
        // The weighted pick finds the slot whose cumulative weight first reaches the value.
        System.Reflection.MethodInfo search = typeof(RoomGenerator).GetMethod("BinarySearch", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // With count 2 and cumulative weights 30 and 100: 20 is within 30 and gives 0, while 45
        // and 100 pass 30 and reach 100, giving 1. The method is non-public and found by name, so
        // a rename makes GetMethod return null and Invoke throw.
        Assert.Equal(new object[] { 0, 1, 1 }, new[] { 20f, 45f, 100f }.Select(v => search.Invoke(RoomGenerator.Instance, new object[] { 2, v, new[] { 30f, 100f } })));
        Assert.Equal(RoomType.Spawn, Rooms[0].roomType);
        Assert.Contains(Rooms, r => r.roomType == RoomType.Shop);
        // The spawn room's left side opens on a bridge: no wall in the doorway, walls beside it.
        Assert.True(Play.Get<Tilemap>("BridgeTilemap").HasTile(new Vector3Int(-1, 7)));
        Assert.False(Play.Get<Tilemap>("RoomWallTilemap").HasTile(new Vector3Int(-1, 7)));
        Assert.True(Play.Get<Tilemap>("RoomWallTilemap").HasTile(new Vector3Int(-1, 2)));
        Assert.True(Play.Get<Tilemap>("BridgeWallTilemap").HasTile(new Vector3Int(-1, 5)));

        // F11 moves to level 2 after one frame, and the minimap has one child per room. After F12
        // the level number stays 2, and both layouts must still pass the same invariants.
        play.Do("press F11", "frames 1");
        Assert.Equal(2, RoomGenerator.Instance.GetCurrentLevel());
        Assert.Equal(Rooms.Count, Play.Find("Minimap").transform.childCount);
        AssertLevel();
        AssertTiles();
        play.Do("press F12");
        AssertLevel();
        AssertTiles();
        Assert.Equal(2, RoomGenerator.Instance.GetCurrentLevel());
        Assert.Empty(play.Errors);
    }

    /// <summary>
    /// Breadth-first search from room 0 over each room's d entries. Every entry must point to the
    /// room one grid step away in its dir: 0 is col+1, 1 is lin+1, 2 is col−1, 3 is lin−1. Example:
    /// spawn at (0, 0) with dir 0 needs its neighbour at (0, 1). At the end every room must be
    /// reached, exactly one room is Boss, and its distance equals the maximum, so ties for farthest
    /// still pass.
    /// </summary>
    private static void AssertLevel()
    {
        List<RoomData> rooms = Rooms;
        // No two rooms share a grid cell.
        Assert.Equal(rooms.Count, rooms.Select(r => (r.lin, r.col)).Distinct().Count());
        Assert.Equal((0, 0), (rooms[0].lin, rooms[0].col));
        int[] distance = Enumerable.Repeat(-1, rooms.Count).ToArray();
        Queue<int> queue = new Queue<int>(new[] { 0 });
        distance[0] = 0;
        while (queue.Count > 0)
        {
            RoomData room = rooms[queue.Dequeue()];
            foreach (Room link in room.d)
            {
                RoomData other = rooms[link.index];
                Assert.Equal((room.lin + new[] { 0, 1, 0, -1 }[link.dir], room.col + new[] { 1, 0, -1, 0 }[link.dir]), (other.lin, other.col));
                // A visited room is not enqueued again. The position check above still runs for
                // every entry, so a connection is checked from both of its rooms.
                if (distance[link.index] >= 0) continue;
                distance[link.index] = distance[room.index] + 1;
                queue.Enqueue(link.index);
            }
        }
        Assert.DoesNotContain(-1, distance);
        RoomData boss = Assert.Single(rooms, r => r.roomType == RoomType.Boss);
        Assert.Equal(distance.Max(), distance[boss.index]);
    }

    private static void AssertTiles()
    {
        List<RoomData> rooms = Rooms;
        // The sum is halved because each connection is listed by both its rooms.
        int edges = rooms.Sum(r => r.d.Count) / 2;
        // Each room adds 18 × 16 floor tiles and each connection 6 × 4 bridge tiles. For example,
        // 6 rooms with 5 connections give 1728 and 120.
        Assert.Equal(rooms.Count * 18 * 16, Tiles("RoomTilemap"));
        Assert.Equal(edges * 6 * 4, Tiles("BridgeTilemap"));
        Assert.Equal(rooms.Count, Play.Find("Rooms").transform.childCount);
        // Interior tiles exist exactly when at least one room is Regular.
        Assert.Equal(rooms.Any(r => r.roomType == RoomType.Regular), Tiles("InteriorTilemap") > 0);
    }

    [Fact]
    public void EnteringARegularRoomSpawnsEnemiesAndClearingItDropsAMedkit()
    {
        using Play play = new Play(Seed);
        // Walking 16 left enters room 4, the regular room.
        play.StartRun().Walk("Horizontal", -16);
        RoomData room = Rooms[4];
        int count = Play.Spawned("Enemy").Count;
        Assert.InRange(count, 5, 9);
        // Four door-wall tiles close the room while its enemies live.
        Assert.Equal(4, Tiles("DoorWallTilemap"));
        GameObject cell = Play.Find("Minimap").transform.GetChild(4).gameObject;
        GameObject selected = Play.Field<GameObject>(cell.GetComponent<MinimapRoom>(), "selected");
        Assert.True(selected.activeSelf);
        // The minimap cell for room 4 shows its selected marker and a half-transparent grey.
        Assert.Equal(new Color32(91, 91, 91, 128), (Color)cell.GetComponent<Image>().color);
        Assert.False(room.isCleared);
        // Walking back only 4 must not get the player out: x stays within −24 to −6.39 and no
        // further enemies spawn.
        play.Walk("Horizontal", 4);
        Assert.InRange(Play.Player.transform.position.x, -24f, -6.39f);
        Assert.Equal(count, Play.Spawned("Enemy").Count);

        // A 10000-point hit kills every enemy but the first. One frame later the doors remain
        // while that one lives.
        foreach (GameObject enemy in Play.Spawned("Enemy").Skip(1)) enemy.GetComponent<DefensiveStats>().ChangeHealth(10000, false);
        play.Do("frames 1");
        Assert.Equal(4, Tiles("DoorWallTilemap"));
        play.KillAll();
        Assert.True(room.isCleared);
        Assert.Equal(0, Tiles("DoorWallTilemap"));
        // Each enemy is worth 5 coins, so 7 enemies give 35.
        Assert.Equal(count * 5, XPManager.Instance.GetCoins());
        WorldItem drop = Assert.Single(Play.Spawned("WorldItem")).GetComponent<WorldItem>();
        Assert.Equal("Medkit", drop.GetComponent<SpriteRenderer>().sprite.name);

        // Ignore dismisses the XPManager prompt before walking. Leaving clears the minimap marker,
        // and re-entering the cleared room spawns nothing.
        play.Do("button XPManager Ignore").Walk("Horizontal", 16);
        Assert.False(selected.activeSelf);
        play.Walk("Horizontal", -16);
        Assert.Empty(Play.Spawned("Enemy"));
    }

    /// <summary>
    /// Each seed has a challenge room one step along the given axis in the positive direction, with
    /// a different debuff: right for seeds 2 and 24, up for seed 5.
    /// </summary>
    [Theory]
    [InlineData(2, "Horizontal", "Explorer")]
    [InlineData(5, "Vertical", "Mana")]
    [InlineData(24, "Horizontal", "Defensive")]
    public void ChallengeRoomDebuffsThePlayerUntilCleared(int seed, string axis, string debuff)
    {
        using Play play = new Play(seed);
        play.StartRun();
        GameObject player = Play.Player;
        // Baselines taken before entering, compared after clearing.
        float regen = player.GetComponent<PlayerManaStats>().GetManaRegen();
        float speed = player.GetComponent<MovementScript>().GetAcceleration();
        play.Walk(axis, 16);
        Assert.Contains(debuff + " Debuff", play.Log);
        List<GameObject> enemies = Play.Spawned("Enemy");
        Assert.InRange(enemies.Count, 5, 9);
        EnemyScript enemy = enemies[0].GetComponent<EnemyScript>();
        // Enemies in a challenge room have knockback duration 0.3 and acceleration 2.
        Assert.Equal(0.3f, enemy.GetKnockbackDuration());
        Assert.Equal(2f, enemy.GetAcceleration());
        GameObject flashLight = Play.Field<GameObject>(PlayerDebuff.Instance, "flashLight");
        // Only the named debuff changes its stat. Explorer turns on the flash light, Mana sets
        // regen to 0, and Defensive sets the damage multiplier to 50. The other two stats keep
        // their baselines.
        Assert.Equal(debuff == "Explorer", flashLight.activeSelf);
        Assert.Equal(debuff == "Mana" ? 0 : regen, player.GetComponent<PlayerManaStats>().GetManaRegen());
        Assert.Equal(debuff == "Defensive" ? 50 : 1, player.GetComponent<DefensiveStats>().GetDamageMultiplier());

        // Killing every enemy clears the room and restores all baselines, movement acceleration
        // included.
        play.KillAll();
        Assert.True(SpawnInRoom.Instance.GetCurrentRoomData().isCleared);
        Assert.False(flashLight.activeSelf);
        Assert.Equal(regen, player.GetComponent<PlayerManaStats>().GetManaRegen());
        Assert.Equal(speed, player.GetComponent<MovementScript>().GetAcceleration());
        Assert.Equal(1f, player.GetComponent<DefensiveStats>().GetDamageMultiplier());
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void TreasureItemsArePickedUpAndEquipmentIsWorn()
    {
        using Play play = new Play(Seed);
        // Walking up enters the treasure room, which is already cleared on entry and holds 2 to 4
        // items.
        play.StartRun().Walk("Vertical", 16);
        List<GameObject> items = Play.Spawned("WorldItem");
        Assert.InRange(items.Count, 2, 4);
        Assert.True(SpawnInRoom.Instance.GetCurrentRoomData().isCleared);
        // Sprite names are saved before pickup. Compared sorted with the imageName of everything
        // in the inventory, armour and artefact slots, each floor item must end up in exactly one
        // place.
        List<string> names = items.Select(i => i.GetComponent<SpriteRenderer>().sprite.name).ToList();
        DefensiveStats health = Play.Player.GetComponent<DefensiveStats>();
        foreach (GameObject item in items) play.WalkTo(item.transform.position);
        Assert.Empty(Play.Spawned("WorldItem"));
        InventoryManager inventory = InventoryManager.Instance;
        List<string> held = inventory.GetInventorySlotsItem().Concat(new[] { inventory.GetArmourSlotItem(), inventory.GetArtefactSlotItem() })
            .Where(i => i != null).Select(i => i.imageName).ToList();
        Assert.Equal(names.OrderBy(n => n), held.OrderBy(n => n));
        Item armor = inventory.GetArmourSlotItem();
        Assert.NotNull(armor);
        Assert.True(armor.armorStats.GetArmorStat().isSet);
        // Worn armour adds its rolled values to a base max health of 100 and a base def of 2.
        Assert.Equal(100 + armor.armorStats.GetArmorStat().maxHealth, health.GetMaxHealth());
        Assert.Equal(2 + armor.armorStats.GetArmorStat().def, health.GetDef());

        // Two drops of the same pooled armor each keep their own roll.
        WorldItem pool = Play.Field<WorldItem>(SpawnInRoom.Instance, "worldItem");
        // Each draw must be a new Item, and the second draw must leave the first's stats
        // unchanged.
        Item first = pool.PickItemTreasurePool(1);
        ArmorStats.ArmorStat firstStats = first.armorStats.GetArmorStat();
        Assert.NotSame(first, pool.PickItemTreasurePool(1));
        Assert.Equal(firstStats, first.armorStats.GetArmorStat());
    }

    [Fact]
    public void MedkitHealsAndAFullInventoryLeavesItemsOnTheFloor()
    {
        using Play play = new Play(Seed);
        play.StartRun();
        DefensiveStats health = Play.Player.GetComponent<DefensiveStats>();
        // After ChangeHealth(52, false), walking 2 up onto the medkit at (9, 10) sets health to
        // 80. The medkit, compared with Unity's ==, is destroyed.
        health.ChangeHealth(52, false);
        WorldItem prefab = Play.Field<WorldItem>(SpawnInRoom.Instance, "worldItem");
        WorldItem medkit = Object.Instantiate(prefab, new Vector3(9, 10), Quaternion.identity);
        medkit.SetItem(medkit.GetMedkit());
        play.Walk("Vertical", 2);
        Assert.Equal(80f, health.GetHealth());
        Assert.True(medkit == null);

        // Nine demo pickups fill every inventory slot. Armour walked over at (9, 7) then stays on
        // the floor.
        for (int i = 0; i < 9; i++) play.Do("button Demo PickupItem 0");
        Assert.All(InventoryManager.Instance.GetInventorySlotsItem(), Assert.NotNull);
        WorldItem armor = Object.Instantiate(prefab, new Vector3(9, 7), Quaternion.identity);
        armor.SetItem(Play.Field<Item[]>(Play.Find("Demo").GetComponent<DemoScript>(), "itemsToPickup")[0]);
        play.Walk("Vertical", -3);
        Assert.False(armor == null);
    }
}
