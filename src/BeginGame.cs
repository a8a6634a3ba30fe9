/*
 * Starts a run once a starter weapon has been picked: SetId records the pick, and AssignWeapon
 * then hands that weapon to the inventory, resets the rooms, hides this object and raises
 * OnGameStarted. Until SetId has been called, AssignWeapon does nothing.
 */
using UnityEngine;

public class BeginGame : MonoBehaviour
{
    [SerializeField] private Item[] starterWeapons;

    public static BeginGame Instance { get; private set; }
    public event System.EventHandler OnGameStarted;

    private int id;
    private bool isSelected;

    public void SetId(int id)
    {
        this.id = id;
        isSelected = true;
    }

    public void AssignWeapon()
    {
        if (isSelected)
        {
            InventoryManager.Instance.SetStarterWeapon(starterWeapons[id]);
            InventoryManager.Instance.AssignStarterWeapon();
            RoomGenerator.Instance.ResetAll();
            gameObject.SetActive(false);

            OnGameStarted?.Invoke(this, System.EventArgs.Empty);
        }
    }

    private void Awake()
    {
        Instance = this;
    }



}
