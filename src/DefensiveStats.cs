/*
 * Tracks a unit's health, maximum health and flat defense, and raises OnHealthChanged after each
 * change. SetHealth resizes the maximum. ChangeHealth applies damage reduced by def, or a raise
 * capped at the maximum. The first hit that takes health to zero raises OnDeathStatus with the xp
 * and coin rewards and destroys the object. The save setters and ResetHealthStats let the loader
 * overwrite values directly, without these rules.
 */
using System;
using UnityEngine;

public class DefensiveStats : MonoBehaviour
{
	public event EventHandler OnHealthChanged;
	public event EventHandler<OnDeathStatusEventArgs> OnDeathStatus;
	public class OnDeathStatusEventArgs
	{
		public float xp;
		public int coins;
	}

	[SerializeField] private float health;
	[SerializeField] private float maxHealth;
	[SerializeField] private float def;
    [SerializeField] private float xpOnDeath;
    [SerializeField] private int coinOnDeath;
	private float damageMultiplier = 1;

	public float GetDamageMultiplier() {
		return damageMultiplier;
	}

	public void SetDamageMultiplier(float newMultiplier) {
		damageMultiplier = newMultiplier;
	}

	public float GetHealth()
	{
		return health;
	}
	public float GetMaxHealth()
	{
		return maxHealth;
	}
	public float GetHealthPercentage()
	{
		return health/maxHealth;
	}

	//For save use only
	public void SetHealthSave(float value)
	{
		health = value;
		// The health bar shows the loaded health too.
		OnHealthChanged?.Invoke(this, EventArgs.Empty);
	}

	//For save use only
	public void SetMaxHeathSave(float value)
	{
		maxHealth = value;
	}

	public void ResetHealthStats()
	{
		maxHealth = 0;
		health = 0;
	}

	/// <summary>
	/// newHealth always becomes the maximum. A shrink clamps health down to it, and a growth
	/// refills health only when fill is set. With max 100 and health 80, SetHealth(60, false)
	/// leaves 60 of 60, and SetHealth(120, false) leaves 80 of 120.
	/// </summary>
	public void SetHealth(float newHealth, bool fill)
	{
		if (maxHealth > newHealth)
		{
			maxHealth = newHealth;
			if (health > newHealth)
			{
				health = newHealth;
			}
		}
		else
		{
			maxHealth = newHealth;
			if(fill)
			health = maxHealth;
		}
		OnHealthChanged?.Invoke(this, EventArgs.Empty);
	}

	public void ChangeHealth(float valTaken, bool heal)
	{
		float valChange;
		if (!heal)
		{
			// Damage below def does nothing: def 5 against a 3-point hit gives 0. With heal set,
			// valTaken skips def and is subtracted as is, so it raises health only when negative,
			// and the branch below caps that raise at maxHealth.
			valChange = valTaken - def;
			if (valChange < 0)
			{
				valChange = 0;
			}
		}
		else
		{
			valChange = valTaken;
		}
		if (health - valChange <= 0)
		{
			// Health stays at 0 until the deferred Destroy, so a second blow in the same frame does
			// not die again.
			if (health > 0)
			{
				OnDeathStatus?.Invoke(this, new OnDeathStatusEventArgs
				{ 
					xp = xpOnDeath, coins = coinOnDeath
				});
				Destroy(this.gameObject);
			}
			health = 0;
		}
		else if (health-valChange>maxHealth)
        {
			health = maxHealth;
        }
		else
		{
			health -= valChange;
		}

		OnHealthChanged?.Invoke(this, EventArgs.Empty);
	}

	public float GetDef(){
		return def;
	}
	public void setDef(float newDef){
		def = newDef;
	}
    private void Start()
    {
        SetHealth(maxHealth, true);
		setDef(def);
    }
}
