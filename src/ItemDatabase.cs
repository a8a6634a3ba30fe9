/*
 * Keeps one persistent set of item definitions and builds an ID lookup from it in Awake.
 * GetItemByID resolves an ID to its definition, while the list queries scan the full inspector
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemDatabase : MonoBehaviour
{
    public static ItemDatabase Instance { get; private set; }

    [SerializeField] private List<Item> allItems = new List<Item>();
    private Dictionary<string, Item> itemLookup = new Dictionary<string, Item>();

    private void Awake()
    {
        // A second copy destroys itself, though its lookup is still built below before it goes.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        BuildDictionary();
    }

    private void BuildDictionary()
    {
        itemLookup.Clear();
        
        foreach (var item in allItems)
        {
            if (string.IsNullOrEmpty(item.itemID))
            {
                Debug.LogWarning($"Item {item.name} has no ID and won't be added to the database.");
                continue;
            }
            
            // With duplicate IDs, the item that comes first in the list keeps the ID.
            if (itemLookup.ContainsKey(item.itemID))
            {
                Debug.LogError($"Duplicate item ID found: {item.itemID}. Items must have unique IDs!");
                continue;
            }
            
            itemLookup[item.itemID] = item;
        }

        Debug.Log($"Item Database initialized with {itemLookup.Count} items");
    }

    public Item GetItemByID(string itemID)
    {
        // A null or empty ID gives null without a warning.
        if (string.IsNullOrEmpty(itemID))
            return null;
            
        if (itemLookup.TryGetValue(itemID, out Item item))
            return item;
            
        Debug.LogWarning($"Item with ID {itemID} not found in database");
        return null;
    }

    public List<Item> GetAllItems()
    {
        // A copy, so callers can change it without touching the database; it also holds items left
        // out of the lookup.
        return new List<Item>(allItems);
    }

    public List<Item> GetItemsByType(Item.ItemType type)
    {
        List<Item> matchingItems = new List<Item>();
        foreach (var item in allItems)
        {
            if (item.type == type)
            {
                matchingItems.Add(item);
            }
        }
        return matchingItems;
    }
}
