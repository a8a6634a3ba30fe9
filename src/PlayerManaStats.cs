/*
 * Holds the player's mana pool. Start fills mana to its maximum, Update tops it up a little each
 * frame while it is below the cap, and ChangeMana spends whole points only when enough is left.
 * Only regeneration raises OnManaChanged; spending and the setters do not.
 */
using UnityEngine;

public class PlayerManaStats : MonoBehaviour
{
    [SerializeField] private float maxMana;
    [SerializeField]    private float mana;
    [SerializeField] private float manaRegen; // In Percentage
    [SerializeField] private float standardRegen = 0.1f;

    public event System.EventHandler OnManaChanged;

    public float GetMana()
    {
        return mana;
    }

    public float GetMaxMana()
    {
        return maxMana;
    }
    
    public void SetManaSave(float value)
    {
        mana = value; // This is only used with the dungeon save system.
    }

    public void SetMaxManaSave(float value)
    {
        maxMana = value;
    }

    public void ResetManaStat()
    {
        maxMana = 0;
        mana = 0;
    }

    public float GetManaPercentage()
    {
        return mana / maxMana;
    }

    /// <summary>
    /// Replaces the maximum, then clamps mana to it, or fills mana when fill is true: with max 100
    /// and mana 80, SetMana(50, false) gives 50, while SetMana(120, false) keeps 80.
    /// </summary>
    public void SetMana(float newMana, bool fill)
    {
        maxMana = newMana;
        if (mana > newMana || fill)
            mana = newMana;
    }

    public void RegenMana()
    {
        // The amount is per call, so per frame and not per second: standardRegen 0.1 with
        // manaRegen 50 gives 0.05 each frame.
        float manaRegenAmount = standardRegen * (manaRegen / 100);
        if (manaRegenAmount == 0 || mana == maxMana)
            return;

        // The last step stops at the cap.
        mana = Mathf.Min(mana + manaRegenAmount, maxMana);
        OnManaChanged?.Invoke(this,System.EventArgs.Empty);
    }

    public bool ChangeMana(int valTaken)
    {
        if (mana < valTaken)
        { 
            Debug.Log("Not enough mana!");
            return false;
        }

        mana -= valTaken;
        return true;
    }

    public float GetManaRegen()
    {
        return manaRegen;
    }

    public void SetManaRegen(float newRegen)
    {
        manaRegen = newRegen;
    }

    private void Start()
    {
        SetMana(maxMana, true);
        SetManaRegen(manaRegen);
    }

    private void Update()
    {
        if (mana < maxMana)
        {
            RegenMana();
        }
    }
}
