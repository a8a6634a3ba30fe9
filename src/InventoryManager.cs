/*
 * Holds the player's item slots (general inventory, weapon slots, armour and artefact slots, the
 * active-weapon slot and shop slots) and places items by creating an item object as a child of a
 * slot. AddItem routes an item by its type, and equipping armour or an artefact through it applies
 * that item's stats to the player's defence, attack, mana, movement and ability components; the
 * Set…Stats methods take +1 to apply and -1 to remove. The mouse wheel cycles the weapon slots,
 * copies the chosen weapon into the active slot, updates the Weapon component and raises
 * OnWeaponChaged. Awake must run before anything here touches the player components or the shop
 * prices.
 */
using System;
using TMPro;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; world pickups reach the inventory through it.
    /// </summary>
    public static InventoryManager Instance { get; private set; }
    public event EventHandler OnWeaponChaged;

    /// <summary>
    /// One price per shop slot, at the same index as shopSlots, filled by SetShopItem.
    /// </summary>
    private int[] coinsCost;
    /// <summary>
    /// The latest armour roll, redone every frame by RollArmorStats and read when shop armour or
    /// unrolled equipped armour needs stats.
    /// </summary>
    private int randomHealth;
    private int randomDef;
    private int randomMovement;

    /// <summary>
    /// Index into weaponSlots; -1 until the first selection.
    /// </summary>
    private int selectedSlot = -1;
    /// <summary>
    /// Mouse-wheel weapon switching works only while this is true; ChangeWeaponState flips it.
    /// </summary>
    private bool changeWeapon = true;

    private DefensiveStats defensiveStats;
    private OffensiveStats offensiveStats;
    private PlayerManaStats manaStats;
    private MovementScript movementScript;
    private AbilityUse ability;
    private Weapon weaponStats;
    private Item starterWeapon;
  
    [SerializeField] private GameObject player;
    [SerializeField] private GameObject abilityUse;

    [SerializeField] private InventorySlot[] inventorySlots;
    [SerializeField] private InventorySlot[] weaponSlots;
    [SerializeField] private InventorySlot[] shopSlots;

    [SerializeField] private TextMeshProUGUI[] itemPrice;

    [SerializeField] private InventorySlot armorSlot;
    [SerializeField] private InventorySlot artifactSlot;

    [SerializeField] private InventorySlot activeSlot;
    [SerializeField] private InventorySlot trashSlot;

    [SerializeField] private GameObject tooltip;
    [SerializeField] private GameObject playerSprite;

    [SerializeField] private GameObject invetoryItemPrefab;
    [SerializeField] private GameObject isCoinText;

    public InventorySlot GetActiveSlot()
    {
        return activeSlot;
    }
    public Item GetActiveSlotItem()
    {
        if (activeSlot == null || activeSlot.inventoryItem == null)
        {
            return null;
        }

        return activeSlot.inventoryItem.item;
    }

    public Item GetArmourSlotItem()
    {
        if (armorSlot == null || armorSlot.inventoryItem == null)
        {
            return null;
        }
        return armorSlot.inventoryItem.item;
    }

    public Item GetArtefactSlotItem()
    {
        if (artifactSlot == null || artifactSlot.inventoryItem == null)
        {
            return null;
        }
        return artifactSlot.inventoryItem.item;
    }
    /// <summary>
    /// The result lines up index for index with inventorySlots, with null for an empty or missing
    /// slot; the weapon and shop versions below work the same way.
    /// </summary>
    public Item[] GetInventorySlotsItem()
    {
        Item[] items = new Item[inventorySlots.Length];
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (inventorySlots[i] != null && inventorySlots[i].inventoryItem != null)
            {
                items[i] = inventorySlots[i].inventoryItem.item;
            }
            else
            {
                items[i] = null;
            }
        }
        return items;
    }

    public Item[] GetWeaponSlotsItem()
    {
        Item[] items = new Item[weaponSlots.Length];
        for (int i = 0; i < weaponSlots.Length; i++)
        {
            if (weaponSlots[i] != null && weaponSlots[i].inventoryItem != null)
            {
                items[i] = weaponSlots[i].inventoryItem.item;
            }
            else
            {
                items[i] = null;
            }
        }
        return items;
    }

    public Item[] GetShopSlotsItem()
    {
        Item[] items = new Item[shopSlots.Length];
        for (int i = 0; i < shopSlots.Length; i++)
        {
            if (shopSlots[i] != null && shopSlots[i].inventoryItem != null)
            {
                items[i] = shopSlots[i].inventoryItem.item;
            }
            else
            {
                items[i] = null;
            }
        }
        return items;
    }
    /// <summary>
    /// These setters swap the referenced slot objects only; nothing is moved, cleared or re-rolled.
    /// </summary>
    public void SetActiveSlot(InventorySlot activeSlot)
    {
        this.activeSlot = activeSlot;
    }
    public void SetArmourSlot(InventorySlot armorSlot)
    {
        this.armorSlot = armorSlot;
    }
    public void SetArtefactSlot(InventorySlot artifactSlot)
    {
        this.artifactSlot = artifactSlot;
    }
    public void SetInventorySlot(InventorySlot[] inventorySlots)
    {
        this.inventorySlots = inventorySlots;
    }
    public void SetWeaponSlot(InventorySlot[] weaponSlots)
    {
        this.weaponSlots = weaponSlots;
    }
    public void SetShopSlot(InventorySlot[] shopSlots)
    {
        this.shopSlots = shopSlots;
    }
    public void SetTooltipText(string text)
    {
        tooltip.GetComponent<TextMeshProUGUI>().text = text;
    }
    public Weapon GetWeaponStats()
    {
        return weaponStats;
    }

    /// <summary>
    /// Removes the item objects from every kind of slot, the active-weapon copy included;
    /// selectedSlot and the player's stats are left as they are.
    /// </summary>
    public void ClearAllSlots()
    {
        ClearSlot(activeSlot);
        ClearSlot(armorSlot);
        ClearSlot(artifactSlot);

        foreach (var slot in inventorySlots)
        {
            ClearSlot(slot);
        }

        foreach (var slot in weaponSlots)
        {
            ClearSlot(slot);
        }

        foreach (var slot in shopSlots)
        {
            ClearSlot(slot);
        }
    }
    private void ClearSlot(InventorySlot slot)
    {
        // A null slot or an empty one is ignored.
        if (slot != null && slot.transform.childCount > 0)
        {
            GameObject.Destroy(slot.transform.GetChild(0).gameObject);
            // The item leaves the slot at once (Destroy takes it at the frame's end), so what is
            // loaded into the slot in this frame is all the slot holds.
            slot.transform.GetChild(0).SetParent(null);
        }
    }
    /// <summary>
    /// Replaces whatever the slot holds without applying armour or artefact stats, unlike AddItem.
    /// </summary>
    public void AddItemToSpecificSlot(Item item, InventorySlot slot)
    {
        if (slot != null)
        {
            ClearSlot(slot);
            SpawnNewItem(item, slot);
        }
    }
    public void SetStarterWeapon(Item starterWeapon)
    {
        this.starterWeapon = starterWeapon;
    }
    public InventorySlot GetArmourSlot()
    {
        return armorSlot;
    }

    /// <summary>
    /// An out-of-range index gives null instead of throwing, and the weapon and inventory getters
    /// below do the same.
    /// </summary>
    public InventorySlot GetShopSlot(int index)
    {
        if (index >= 0 && index < shopSlots.Length)
        {
            return shopSlots[index];
        }
        return null;
    }

    public InventorySlot GetWeaponSlot(int index)
    {
        if (index >= 0 && index < weaponSlots.Length)
        {
            return weaponSlots[index];
        }
        return null;
    }

    public InventorySlot GetInventorySlot(int index)
    {
        if (index >= 0 && index < inventorySlots.Length)
        {
            return inventorySlots[index];
        }
        return null;
    }
    public InventorySlot GetArtefactSlot()
    {
        return artifactSlot;
    }




    /// <summary>
    /// While the tooltip shows, the player sprite and the coin text are hidden, and the other way
    /// round.
    /// </summary>
    public void ShowTooltip(bool state)
    {
        playerSprite.SetActive(!state);
        isCoinText.SetActive(!state);
        tooltip.SetActive(state);
    }

    private void Awake()
    {
        Instance = this;
        // Sized once from the shop slots set in the inspector; SetShopItem and GetCoinCost index
        // into it.
        coinsCost = new int[shopSlots.Length];

        // The stat components are fetched once from the player; SetArmorStats and SetArtifactStats
        // depend on them.
        defensiveStats = player.GetComponent<DefensiveStats>();
        offensiveStats = player.GetComponent<OffensiveStats>();
        manaStats = player.GetComponent<PlayerManaStats>();
        movementScript = player.GetComponent<MovementScript>();
        ability = abilityUse.GetComponent<AbilityUse>();
        // Found here too, so a load at start-up can select the saved weapon.
        weaponStats = FindObjectOfType<Weapon>();
    }

    public void AssignStarterWeapon()
    {
        // Looked up again in case no Weapon existed when Awake ran.
        if (weaponStats == null)
        {
            weaponStats = FindObjectOfType<Weapon>();
        }

        // With a free weapon slot, the starter lands in the first empty one; stepping down from 1
        // then tries slot 0 first, since (1 - 1 + n) % n is 0.
        AddItem(starterWeapon);
        SelectWeaponSlot(1, false); //select weapon on the FIRST weapon slot; change index if you want a different starter point to change to
    }

    void Update()
    {
        // Refreshed every frame, so SetShopItem always has a roll for the current dungeon level.
        RollArmorStats();
        if (changeWeapon)
        {
            // Wheel up steps to a lower slot index and wheel down to a higher one. Example with
            // three slots and nothing chosen yet (-1): down gives 0, up gives (-1 - 1 + 3) % 3 =
            // 1.
            Vector2 scrollDelta = Input.mouseScrollDelta;
            if (scrollDelta.y != 0)
            {
                if (scrollDelta.y > 0)
                {
                    SelectWeaponSlot(selectedSlot, false);
                }
                else if (scrollDelta.y < 0)
                {
                    SelectWeaponSlot(selectedSlot, true);
                }
            }
        }
    }

    private void RollArmorStats()
    {
        int dungeonLvl = RoomGenerator.Instance.GetCurrentLevel();
        // Unity's integer Range leaves out the maximum. At level 1, health is 45 to 209, defence 0
        // to 11 and movement 10 to 16; at level 2, health is 90 to 419 and defence 0 to 23.
        randomHealth = UnityEngine.Random.Range(15 * dungeonLvl * 3, 70 * dungeonLvl * 3);
        randomDef = UnityEngine.Random.Range(0, 4 * dungeonLvl * 3);
        randomMovement = UnityEngine.Random.Range(10, 17);
    }

    public void ChangeWeaponState()
    {
        changeWeapon = !changeWeapon;
    }

    /// <summary>
    /// A slot counts only if an item component under it has an item assigned.
    /// </summary>
    private bool HasValidItem(InventorySlot weaponSlot)
    {
        if (weaponSlot == null)
        {
            return false;
        }

        InventoryItem item = weaponSlot.GetComponentInChildren<InventoryItem>();
        return item != null && item.item != null;
    }

    public int GetSelectedWeaponSlot()
    {
        return selectedSlot;
    }

    /// <summary>
    /// Selects the given weapon slot as scrolling does (stepping down from the slot above it), or
    /// the next lower one that holds a weapon.
    /// </summary>
    public void SelectWeaponSlot(int slot)
    {
        SelectWeaponSlot(slot + 1, false);
    }

    private void SelectWeaponSlot(int newValue, bool isIncreasing)
    {
        // Bounds the search to one full lap of the weapon slots.
        int attempts = 0;

        do
        {
            // Adding the length before the modulo keeps a downward step from 0 in range: with
            // three slots, 0 goes to 2.
            newValue = isIncreasing ? (newValue + 1) % weaponSlots.Length : (newValue - 1 + weaponSlots.Length) % weaponSlots.Length;
            attempts++;
        }
        while (!HasValidItem(weaponSlots[newValue]) && attempts < weaponSlots.Length);

        // With no weapon in any slot, the selection and the active slot stay as they were.
        if (!HasValidItem(weaponSlots[newValue]))
        {
            return;
        }

        // If only the current slot holds a weapon, the lap ends back on it and it is selected
        // again.
        selectedSlot = newValue;

        if (activeSlot.transform.childCount > 0)
        {
            // Destroy takes effect at the frame's end, so the old copy stays under the active slot
            // until then.
            Destroy(activeSlot.transform.GetChild(0).gameObject);
        }

        if (weaponSlots == null)
        {
            return;
        }

        InventoryItem item = weaponSlots[newValue].GetComponentInChildren<InventoryItem>();
        // The active slot gets a new item object for the same Item, not the weapon slot's own
        // object.
        SpawnNewItem(item.item, activeSlot);

        if (weaponStats != null)
        {
            weaponStats.weaponItem = item.item;
            weaponStats.InitializeWeaponProperties();
        }
        else
        {
            Debug.LogError("Weapon component not found!");
        }
        // Listeners hear of the change only after the Weapon component has the new item.
        OnWeaponChaged?.Invoke(this, EventArgs.Empty);
    }

    public void SetArtifactStats(Item artifactItem, int sgn)
    {
        // The stat block is chosen by the artefact's category.
        ArtifactStats.ArtifactStat tmpArtifactStats = artifactItem.artifactStats.GetArtifactStat(artifactItem.artifactCategory);

        var curPlayerHealth = defensiveStats.GetMaxHealth();
        // Additive stats change by sgn times the bonus. Example: max health 100 with a bonus of 20
        // gives 120 on equip and 100 again on removal.
        defensiveStats.SetHealth(curPlayerHealth + sgn * tmpArtifactStats.maxHealth, false);

        var curPlayerDef = defensiveStats.GetDef();
        defensiveStats.setDef(curPlayerDef + sgn * tmpArtifactStats.def);

        offensiveStats.ChangeAttackPercent(sgn * tmpArtifactStats.damageBuff);

        var curPlayerMaxMana = manaStats.GetMaxMana();
        manaStats.SetMana(curPlayerMaxMana + sgn * tmpArtifactStats.maxMana, false);

        var curPlayerManaRegen = manaStats.GetManaRegen();
        manaStats.SetManaRegen(curPlayerManaRegen + sgn * tmpArtifactStats.manaRegen);

        var curPlayerMovement = movementScript.GetAcceleration();
        // Movement and cooldown are multiplied on equip and divided for any other sgn, so a
        // removal undoes an earlier equip. Example: acceleration 10 with a factor of 1.2 gives 12,
        // then 10 again.
        if (sgn == 1)
        {
            movementScript.SetAcceleration(curPlayerMovement * tmpArtifactStats.movementSpeed);
        }
        else
        {
            movementScript.SetAcceleration(curPlayerMovement / tmpArtifactStats.movementSpeed);
        }

        var curCooldownReduction = ability.GetCooldownMultiplier();
        if (sgn == 1)
        {
            ability.SetCooldownMultiplier(curCooldownReduction * tmpArtifactStats.cooldownReduction);
        }
        else
        {
            ability.SetCooldownMultiplier(curCooldownReduction / tmpArtifactStats.cooldownReduction);
        }
    }
    public void SetArmorStats(Item armorItem, int sgn)
    {
        ArmorStats.ArmorStat tmpArmorStats = armorItem.armorStats.GetArmorStat();

        // Armor that has not been rolled yet gets a roll of its own, even before the first Update
        // (a load at start-up), and keeps it from then on.
        if (!tmpArmorStats.isSet)
        {
            RollArmorStats();
            tmpArmorStats = armorItem.armorStats.SetArmorStat(armorItem, randomHealth, randomDef, randomMovement);
        }

        // Armour follows the artefact scheme: health and defence are added or taken away, and
        // movement is multiplied or divided.
        var curPlayerHealth = defensiveStats.GetMaxHealth();
        defensiveStats.SetHealth(curPlayerHealth + sgn * tmpArmorStats.maxHealth, false);

        var curPlayerDef = defensiveStats.GetDef();
        defensiveStats.setDef(curPlayerDef + sgn * tmpArmorStats.def);

        var curPlayerMovement = movementScript.GetAcceleration();
        if (sgn == 1)
        {
            movementScript.SetAcceleration(curPlayerMovement * tmpArmorStats.movementSpeed);
        }
        else
        {
            movementScript.SetAcceleration(curPlayerMovement / tmpArmorStats.movementSpeed);
        }
    }
    /// <summary>
    /// Needs a selection first: while selectedSlot is still -1 the array index throws, and an empty
    /// selected slot throws on the missing item component.
    /// </summary>
    public Item GetActiveItem()
    {
        return weaponSlots[selectedSlot].GetComponentInChildren<InventoryItem>().item;
    }

    public bool AddItem(Item item)
    {
        // A weapon goes to the first free weapon slot and falls through to the general inventory
        // when all are full; armour and artefacts take their own slot only when it is empty, and
        // only then are their stats applied.
        if (item.type == Item.ItemType.Weapon)
        {
            for (int i = 0; i < weaponSlots.Length; i++)
            {
                if (!weaponSlots[i].GetComponentInChildren<InventoryItem>())
                {
                    SpawnNewItem(item, weaponSlots[i]);
                    return true;
                }
            }
        }
        else if (item.type == Item.ItemType.Armor && !armorSlot.GetComponentInChildren<InventoryItem>())
        {
            SpawnNewItem(item, armorSlot);
            SetArmorStats(item, 1);
            return true;
        }
        else if (item.type == Item.ItemType.Artifact && !artifactSlot.GetComponentInChildren<InventoryItem>())
        {
            SpawnNewItem(item, artifactSlot);
            SetArtifactStats(item, 1);
            return true;
        }
        // The first empty inventory slot gets the item; false means every slot was taken.
        for (int i = 0; i < inventorySlots.Length; i++)
        {
            if (!inventorySlots[i].GetComponentInChildren<InventoryItem>())
            {
                SpawnNewItem(item, inventorySlots[i]);

                return true;
            }
        }
        return false;
    }

    public int GetCoinCost(InventorySlot shopSlot)
    {
        // The price index is the slot's position in shopSlots; a slot missing from that array
        // gives -1, and the lookup throws.
        return coinsCost[Array.IndexOf(shopSlots, shopSlot)];
    }
    public void SetShopItem(int index, int price, Item item)
    {
        // Clearing first keeps a single item per shop slot when it is restocked.
        if (shopSlots[index].transform.childCount > 0)
        {
            Destroy(shopSlots[index].transform.GetChild(0).gameObject);
        }

        // Each shop slot keeps the price shown under it.
        coinsCost[index] = price;
        itemPrice[index].text = price.ToString() + " coins";
        SpawnNewItem(item, shopSlots[index]);

        // Unrolled shop armour takes the current frame's roll; armour that already has stats keeps
        // them.
        if(item.type == Item.ItemType.Armor && !item.armorStats.GetArmorStat().isSet)
        {
            item.armorStats.SetArmorStat(item, randomHealth, randomDef, randomMovement);
        }
    }

    /// <summary>
    /// Creates a new item object as a child of the slot and records it as the slot's item.
    /// </summary>
    public void SpawnNewItem(Item item, InventorySlot slot)
    {
        // Nothing already under the slot is removed here; the callers in this class clear or check
        // the slot first.
        GameObject newItemGO = Instantiate(invetoryItemPrefab, slot.transform);
        InventoryItem inventoryItem = newItemGO.GetComponent<InventoryItem>();
        inventoryItem.InitialiseItem(item);
        slot.inventoryItem = inventoryItem;
    }
}
