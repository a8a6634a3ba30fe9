/*
 * Represents an item lying in the world: SetItem stores it and loads its sprite, and a touch from
 * the Player either uses the medkit or moves the item into the inventory. Three weighted pools
 * pick drops for bosses, shops and treasure from a number the caller supplies. Shop and treasure
 * picks of armour are copied and rolled, so each such drop has its own stats.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// An item paired with a relative weight; a pool's weights need not add up to 100, because picks
/// are taken against their sum.
/// </summary>
[System.Serializable]
public class BossItemPool
{
    public Item item;
    [Range(0, 100)]
    public float DropChance;
}

[System.Serializable]
public class ShopItemPool
{
    public Item item;
    [Range(0, 100)]
    public float DropChance;
}

[System.Serializable]
public class TreasureItemPool
{
    public Item item;
    [Range(0, 100)]
    public float DropChance;
}

public class WorldItem : MonoBehaviour
{
    private Item itemData;

    [SerializeField] private SpriteRenderer spriteRenderer;

    [SerializeField] private Item medkit;

    [SerializeField] private BossItemPool[] bossItemPool;
    [SerializeField] private ShopItemPool[] shopItemPool;
    [SerializeField] private TreasureItemPool[] treasureItemPool;
    public void SetItem(Item item)
    {
        itemData = item;

        // Loads every sprite in the named sheet under Resources/Sprites and uses the one whose
        // name matches imageName; with no match the renderer gets no sprite.
        Sprite sprite = Resources.LoadAll<Sprite>("Sprites/" + item.spriteSheet)
                                 .FirstOrDefault(s => s.name == item.imageName);

        spriteRenderer.sprite = sprite;
    }
    public void PickUp(Collider2D other)
    {
        // The medkit is matched by Item reference and is used at once rather than stored.
        if (itemData == medkit)
        {
            other.GetComponent<DefensiveStats>().ChangeHealth(-30, true);
            Destroy(this.gameObject);
        }
        else if (InventoryManager.Instance.AddItem(itemData))
        {
            // The pickup stays in the world when AddItem reports a full inventory.
            Destroy(this.gameObject);
        }
    }
   

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            PickUp(other);
        }
    }

    public Item GetMedkit()
    {
        return medkit;
    }

    public Item PickItemBossPool(float randomItem)
    {
        float totalDropChance = 0f;
        foreach (BossItemPool poolItem in bossItemPool)
        {
            totalDropChance += poolItem.DropChance;
        }

        // Example: weights 50, 30 and 20 sum to 100; randomItem 163 gives 63, which passes 50 and
        // falls within 80, so the second item is chosen. A sum of 0 gives NaN here, no comparison
        // holds, and null is returned.
        float randomNumber = randomItem % totalDropChance;
        float cumulativeDropChance = 0f;
        foreach (BossItemPool poolItem in bossItemPool)
        {
            cumulativeDropChance += poolItem.DropChance;

            if (randomNumber <= cumulativeDropChance)
            {
                return poolItem.item;
            }
        }
        return null;
    }

    public Item PickItemShopPool(float randomItem)
    {
        float totalDropChance = 0f;
        foreach (ShopItemPool poolItem in shopItemPool)
        {
            totalDropChance += poolItem.DropChance;
        }

        float randomNumber = randomItem % totalDropChance;
        float cumulativeDropChance = 0f;
        foreach (ShopItemPool poolItem in shopItemPool)
        {
            cumulativeDropChance += poolItem.DropChance;

            if (randomNumber <= cumulativeDropChance)
            {
                // Shop and treasure picks go through RerollArmor, while boss picks return the
                // pooled asset itself.
                return RerollArmor(poolItem.item);
            }
        }
        return null;
    }

    public Item PickItemTreasurePool(float randomItem)
    {
        float totalDropChance = 0f;
        foreach (TreasureItemPool poolItem in treasureItemPool)
        {
            totalDropChance += poolItem.DropChance;
        }

        float randomNumber = randomItem % totalDropChance;
        float cumulativeDropChance = 0f;
        foreach (TreasureItemPool poolItem in treasureItemPool)
        {
            cumulativeDropChance += poolItem.DropChance;

            if (randomNumber <= cumulativeDropChance)
            {
                return RerollArmor(poolItem.item);
            }
        }
        return null;
    }

    /// <summary>
    /// Rolls the stats of this drop's own copy of the pooled item, then swaps in a fresh ArmorStats
    /// instance, so that the drop's stats are tied neither to the shared asset nor to another drop.
    /// </summary>
    private Item RerollArmor(Item item)
    {
        if (item.type != Item.ItemType.Armor)
        {
            Debug.Log("NOT ARMOR");
            // Items other than armour come back as the shared pooled asset, uncopied.
            return item;
        }

        // The copies keep the roll below out of the pool's own assets.
        item = Instantiate(item);
        item.armorStats = Instantiate(item.armorStats);

        int dungeonLvl = RoomGenerator.Instance.GetCurrentLevel();

        // Same ranges as InventoryManager.RollArmorStats; at level 3, health is 135 to 629 and
        // defence 0 to 35.
        int randomHealth = Random.Range(15 * dungeonLvl * 3, 70 * dungeonLvl * 3);
        int randomDef = Random.Range(0, 4 * dungeonLvl * 3);
        int randomMovement = Random.Range(10, 17);
        Debug.Log("Reroll: " + randomHealth + ", " + randomDef + ", " + randomMovement);
        item.armorStats.SetArmorStat(item, randomHealth, randomDef, randomMovement);
        Debug.Log("Stats: " + item.armorStats.armorStat.maxHealth + ", " + item.armorStats.armorStat.def + ", " + item.armorStats.armorStat.movementSpeed);
        ArmorStats newArmor = ScriptableObject.CreateInstance<ArmorStats>();
        newArmor.SetArmorStat(item, randomHealth, randomDef, randomMovement);
        item.armorStats = newArmor;
        return item;
    }
}
