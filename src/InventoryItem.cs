/*
 * An item's icon in an inventory UI, handling hover tooltips and drag-and-drop between
 * InventorySlot objects. InitialiseItem stores the Item and loads its sprite. Starting a drag
 * lifts the icon onto the canvas and clears the origin slot. parentAfterDrag starts as the origin
 * and is read as the drop target when the drag ends, so whatever changes it during the drag
 * decides the destination. OnEndDrag checks slot types, charges coins for items taken out of a
 * Shop slot, swaps with the target's occupant when it fits the origin, and adds or removes
 * artifact and armor stats for those slots.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector] public Item item;
    [SerializeField] private Image image;
    [HideInInspector] public Transform parentAfterDrag;
    private Transform parentBeforeDrag;

    public void InitialiseItem(Item newItem)
    {
        item = newItem;
        // All sprites under Sprites/ plus the sprite sheet name are loaded, and the one named
        // imageName is chosen; with no match FirstOrDefault gives null and the image shows no
        // sprite.
        Sprite[] sprites = Resources.LoadAll<Sprite>("Sprites/" + newItem.spriteSheet);
        Sprite sprite = sprites.FirstOrDefault(s => s.name == newItem.imageName);
        image.sprite = sprite;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Debug.Log("Hovering on item: " + this.item.name);
        // The tooltip comes from the stat record for Artifact, Armor or Weapon items; other types
        // show none, though leaving the icon still hides it.
        if(item.type == Item.ItemType.Artifact)
        {
            ArtifactStats.ArtifactStat itemStat = item.artifactStats.GetArtifactStat(item.artifactCategory);
            InventoryManager.Instance.SetTooltipText(itemStat.tooltip);
            InventoryManager.Instance.ShowTooltip(true);
        }
        else if(item.type == Item.ItemType.Armor)
        {
            ArmorStats.ArmorStat itemStat = item.armorStats.GetArmorStat();
            InventoryManager.Instance.SetTooltipText(itemStat.tooltip);
            InventoryManager.Instance.ShowTooltip(true);
        }
        else if(item.type == Item.ItemType.Weapon)
        {
            WeaponStats.WeaponStat itemStat = item.weaponStats.GetWeaponStat(item.weaponCategory);
            InventoryManager.Instance.SetTooltipText(itemStat.tooltip);
            Debug.Log(itemStat.tooltip);
            InventoryManager.Instance.ShowTooltip(true);
        }

        
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        InventoryManager.Instance.ShowTooltip(false);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {

        // The origin slot loses its reference right away, and the icon moves to the top of the
        // canvas so it draws above other slots.
        parentBeforeDrag = parentAfterDrag = transform.parent;
        parentBeforeDrag.gameObject.GetComponent<InventorySlot>().inventoryItem = null;
        Canvas canvas = GetComponentInParent<Canvas>();
        transform.SetParent(canvas.transform);
        transform.SetAsLastSibling();
        // With raycasts off, the pointer reaches the slot under the icon rather than the icon
        // itself.
        image.raycastTarget = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Items of type Active do not follow the pointer. Pressing D in a frame while the pointer
        // is over a UI object destroys the dragged icon.
        if (item.type != Item.ItemType.Active)
        {
            transform.position = eventData.position;


            if (EventSystem.current.IsPointerOverGameObject() && Input.GetKeyDown(KeyCode.D))
            {
                Destroy(gameObject);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        
        // GetComponentInParent also checks the transform itself, so a slot or any child of one
        // resolves to that slot.
        InventorySlot InvParent = parentAfterDrag.GetComponentInParent<InventorySlot>();
        InventorySlot InvPreviousParent = parentBeforeDrag.GetComponentInParent<InventorySlot>();


        bool canProceed = true;
        bool shop = false;
        int price = 0;
        // Taking an item out of a Shop slot costs that slot's coin price. CanAddCoins(-price)
        // tests whether it can be paid first; if not, the icon goes back and canProceed stays
        // false, so nothing below moves it.
        if(InvPreviousParent.itemType == Item.ItemType.Shop)
        {
            price = InventoryManager.Instance.GetCoinCost(InvPreviousParent);
            canProceed = XPManager.Instance.CanAddCoins(-price);
            if (!canProceed) { transform.SetParent(parentBeforeDrag); }
            else
                {
                shop = true;
            }
           
        }




        // Dropping on Trash destroys the slot's first child, which is this icon when the trash
        // slot was empty. Items from a Shop slot are never trashed.
        if (InvParent.itemType == Item.ItemType.Trash && InvPreviousParent.itemType != Item.ItemType.Shop)
        {
            transform.SetParent(parentAfterDrag);
            Destroy(InvParent.transform.GetChild(0).gameObject);
            // Trashed equipment takes its stats with it.
            if (InvPreviousParent.itemType == Item.ItemType.Artifact)
            {
                InventoryManager.Instance.SetArtifactStats(item, -1);
            }
            if (InvPreviousParent.itemType == Item.ItemType.Armor)
            {
                InventoryManager.Instance.SetArmorStats(item, -1);
            }
        }

        // Outside the trash case the icon is not yet under the target, so 0 means the slot is
        // empty and a plain move follows, while any other count leads to a swap with the occupant.
        int parentCount = parentAfterDrag.childCount;






        // Stats are applied before the occupant is checked: +1 for entering an Artifact or Armor
        // slot and -1 for leaving one. Moving armor from one Armor slot to another gives +1 then
        // -1, so the net change is zero.
        if (canProceed && isValid(item, parentAfterDrag))
        {
            if (InvParent.itemType == Item.ItemType.Artifact)
            {
                InventoryManager.Instance.SetArtifactStats(item, 1);
            }
            if (InvPreviousParent.itemType == Item.ItemType.Artifact)
            {
                InventoryManager.Instance.SetArtifactStats(item, -1);
            }
            if (InvParent.itemType == Item.ItemType.Armor)
            {
                InventoryManager.Instance.SetArmorStats(item, 1);
            }
            if (InvPreviousParent.itemType == Item.ItemType.Armor)
            {
                InventoryManager.Instance.SetArmorStats(item, -1);
            }

            // Coins are taken only on the paths that actually place the item, so a refused swap
            // costs nothing.
            if (parentCount == 0)
            {
                if(shop == true)
                {
                    XPManager.Instance.AddCoins(-price);
                }
                transform.SetParent(parentAfterDrag);
            }
            else
            {
                // The occupant is the target's first child. It moves to the origin slot only if
                // that slot accepts its type, and its stats change in the opposite direction to
                // the dragged item's.
                Transform swappedObject = parentAfterDrag.GetChild(0);
                InventoryItem swappedItem = swappedObject.GetComponent<InventoryItem>();
                if (isValid(swappedItem.item, parentBeforeDrag))
                {




                    if (InvParent.itemType == Item.ItemType.Artifact)
                    {
                        InventoryManager.Instance.SetArtifactStats(swappedItem.item, -1);
                    }
                    if (InvPreviousParent.itemType == Item.ItemType.Artifact)
                    {
                        InventoryManager.Instance.SetArtifactStats(swappedItem.item, 1);
                    }
                    if (InvParent.itemType == Item.ItemType.Armor)
                    {
                        InventoryManager.Instance.SetArmorStats(swappedItem.item, -1);
                    }
                    if (InvPreviousParent.itemType == Item.ItemType.Armor)
                    {
                        InventoryManager.Instance.SetArmorStats(swappedItem.item, 1);
                    }


                    swappedObject.SetParent(parentBeforeDrag);


                    if(shop == true)
                    {
                        XPManager.Instance.AddCoins(-price);
                    }
                    transform.SetParent(parentAfterDrag);
                }
                else
                {

                    // The occupying item cannot move to the origin slot, so the dragged item goes
                    // back there: the stat changes above are undone and nothing is paid.
                    if (InvParent.itemType == Item.ItemType.Artifact)
                    {
                        InventoryManager.Instance.SetArtifactStats(item, -1);
                    }
                    if (InvPreviousParent.itemType == Item.ItemType.Artifact)
                    {
                        InventoryManager.Instance.SetArtifactStats(item, 1);
                    }
                    if (InvParent.itemType == Item.ItemType.Armor)
                    {
                        InventoryManager.Instance.SetArmorStats(item, -1);
                    }
                    if (InvPreviousParent.itemType == Item.ItemType.Armor)
                    {
                        InventoryManager.Instance.SetArmorStats(item, 1);
                    }
                    transform.SetParent(parentBeforeDrag);
                }


                
            }
        }
        else
        {
            transform.SetParent(parentBeforeDrag);
        }
        // Both slots record the item they now hold, whichever way the drop went.
        InvParent.inventoryItem = InvParent.GetComponentInChildren<InventoryItem>();
        InvPreviousParent.inventoryItem = InvPreviousParent.GetComponentInChildren<InventoryItem>();
        // Raycasts come back on so the icon can be hovered and dragged again.
        image.raycastTarget = true;
    }

    /// <summary>
    /// A RegularItem slot takes any item, and any other slot only items of its own type. An Armor
    /// item fits a RegularItem or Armor slot but not an Artifact slot.
    /// </summary>
    private bool isValid(Item item, Transform parent)
    {
        InventorySlot InvParent = parent.GetComponentInParent<InventorySlot>();
        if (InvParent.itemType == Item.ItemType.RegularItem || InvParent.itemType == item.type)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
}
