/*
 * Controls the inventory panel and its shop parts: the panel starts hidden, Tab raises
 * OnInventoryOpened and hides the shop slots and prices, and OpenShopSlots shows them again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InventoryUI : MonoBehaviour
{
    public static InventoryUI Instance { get; private set; }
    public event System.EventHandler OnInventoryOpened;

    [SerializeField] private GameObject inventory;
    [SerializeField] private GameObject shopSlots;
    [SerializeField] private GameObject prices;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        inventory.SetActive(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
            OpenInventory();

    }

    /// <summary>
    /// Leaves the inventory object's active state unchanged; it only raises the event and hides the
    /// shop parts.
    /// </summary>
    public void OpenInventory()
    {
        OnInventoryOpened?.Invoke(this, EventArgs.Empty);

        shopSlots.SetActive(false);
        prices.SetActive(false);

    }

    public void OpenShopSlots()
    {
        shopSlots.SetActive(true);
        prices.SetActive(true);
    }

}
