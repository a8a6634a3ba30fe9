/*
 * Lets a UI slot accept dropped items and records which InventoryItem it holds.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InventorySlot : MonoBehaviour, IDropHandler
{
    public Item.ItemType itemType;
    public InventoryItem inventoryItem;

    private void Start()
    {
        if (transform.childCount > 0)
        {
            inventoryItem = transform.GetChild(0).gameObject.GetComponent<InventoryItem>();
        }
    }
    public void OnDrop(PointerEventData eventData)
    {
        // The dragged item is told to settle here after the drag and becomes this slot's item.
        InventoryItem item = eventData.pointerDrag.GetComponent<InventoryItem>();
        item.parentAfterDrag = transform;
        inventoryItem = item;
    }
}
