/*
 * Opens a three-slot shop when the player presses T while inside this object's 2D trigger, pushing
 * the stored items and prices into the inventory manager before opening the inventory and
 * shop-slot UI.
 */
using UnityEngine;

public class ShopKeeper : MonoBehaviour
{
    private bool isInside;
    private Item[] shopItems;
    private int[] itemPrice;
    
    void OnTriggerEnter2D(Collider2D other) {
        if(other.CompareTag("Player")){
            isInside = true;
        }
    }
    void OnTriggerExit2D(Collider2D other) {
        if(other.CompareTag("Player")){
			isInside = false;
        }
    }

    void Awake() {
        shopItems = new Item[3];
        itemPrice = new int[3];
	}
    // Update is called once per frame
    void Update()
    {
        if(isInside && Input.GetKeyDown(KeyCode.T)){
            // Indices 0 to 2 match the three entries allocated in Awake.
            for (int i=0;i<=2; i++){
                InventoryManager.Instance.SetShopItem(i, itemPrice[i], shopItems[i]);
            }
            InventoryUI.Instance.OpenInventory();
            InventoryUI.Instance.OpenShopSlots();
        }
    }

    /// <summary>
    /// An index outside 0..2 makes the array writes throw.
    /// </summary>
    public void SetItem(int index, int price, Item item){
        shopItems[index] = item;
        itemPrice[index] = price;
    }

}
