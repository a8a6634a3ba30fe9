/*
 * Repeats the current weapon's attack once per frame for a set number of frames and then removes
 * itself, or sooner if the ability is switched.
 */
using UnityEngine;

public class QuickStrikeLogic : MonoBehaviour
{
    private int numberOfHits;
    private int hits;

    InventorySlot activeSlot;
    LayerMask enemyLayers;

    private Weapon weapon;

    private void Start()
    {
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(int numberOfHits, LayerMask enemyLayers)
    {
        this.numberOfHits = numberOfHits;
        this.enemyLayers = enemyLayers;

        // The weapon is read once, so a later weapon change does not affect this burst.
        weapon = InventoryManager.Instance.GetWeaponStats();
    }
    void Update()
    {      
        weapon.Attack();
        // Example: a count of 3 attacks on three consecutive frames and removes the component on
        // the third.
        numberOfHits--;
        if (numberOfHits == 0)
        {
            Destroy(this);
        }
            
    }
}
