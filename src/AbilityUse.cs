/*
 * Runs one ability slot as a per-frame state machine that goes from ready to active to cooldown
 * and back to ready, and it only advances while the active scene is "DungeonScene". A key press
 * that passes the mana check calls the asset's Activate. The components that Activate adds poll
 * GetAbilityState and listen to OnAbilityChanged, which SwitchAbility raises when the asset is
 * swapped, for example on a weapon change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AbilityUse : MonoBehaviour
{
    public enum AbilityState
    {
        ready, active, cooldown
    }

    private float cooldownMultiplier = 1f;
    /// <summary>
    /// Full length of the last started cooldown, used as the divisor for the UI fill; it stays 0
    /// before any activation.
    /// </summary>
    private float abilityCooldown;
    protected float activeTime;
    private float cooldown;
    public AbilitySO ability;
    private AbilityState abilityState;
    private PlayerManaStats manaStats;

    [SerializeField] private GameObject player;
    [SerializeField] private LayerMask enemyLayers;
    [SerializeField] private KeyCode keyCode;
    [SerializeField] private bool isWeapon;

    public event System.EventHandler OnAbilityChanged;

    public AbilitySO GetAbilitySO()
    {
        return ability;

    }
    public AbilityState GetAbilityState()
    {
        return abilityState;

    }

    /// <summary>
    /// Both timers are zeroed but the state is left alone, so a running ability ends fast: an
    /// active slot moves to cooldown next frame and back to ready the frame after.
    /// </summary>
    public void SwitchAbility(AbilitySO newAbility)
    {
        ability = newAbility;
        activeTime = 0f;
        cooldown = 0f;
        OnAbilityChanged?.Invoke(this, System.EventArgs.Empty);
    }
    public float GetCooldownTimerNormalized()
    {
        // Before the first activation there is no cooldown yet, so the ability shows as ready.
        if (abilityCooldown == 0)
            return 1;
        // Example: a 2 s cooldown with 0.5 s left gives 1 - 0.25 = 0.75. During the active phase
        // cooldown still equals abilityCooldown, so the fill stays at 0.
        return 1 - (cooldown / abilityCooldown);
    }
    private void Start()
    {
       
        InventoryManager.Instance.OnWeaponChaged += InventoryManager_OnWeaponChanged;
    }



    private void InventoryManager_OnWeaponChanged(object sender, System.EventArgs e)
    {
        if (isWeapon == true)
        {
            Weapon weapon = InventoryManager.Instance.GetWeaponStats();
            SwitchAbility(weapon.GetAbilitySO());
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (ability != null)
        {
            if (SceneManager.GetActiveScene().name == "DungeonScene")
            {
                switch (abilityState)
                {
                    case AbilityState.ready:
                        manaStats = player.GetComponent<PlayerManaStats>();
                        // Because && short-circuits, ChangeMana is only called on the frame the
                        // key goes down, and activation needs it to return true.
                        if (Input.GetKeyDown(keyCode) && manaStats.ChangeMana(ability.manaCost))
                        {
                            // The logic components get this component's own object, not player;
                            // player is only read for its mana stats.
                            ability.Activate(gameObject, enemyLayers);
                            // Example: a cooldown of 4 with multiplier 0.5 gives 2 seconds; a new
                            // multiplier only counts from the next activation.
                            abilityCooldown = ability.cooldown * cooldownMultiplier;
                            cooldown = abilityCooldown;
                            if (ability.activeTime != 0f)
                            {
                                activeTime = ability.activeTime;
                                abilityState = AbilityState.active;
                            }
                            else
                            {
                                abilityState = AbilityState.cooldown;
                            }

                        }
                        break;

                    case AbilityState.active:
                        if (activeTime > 0)
                        {
                            activeTime -= Time.deltaTime;
                        }
                        else
                        {
                            abilityState = AbilityState.cooldown;
                        }
                        break;

                    case AbilityState.cooldown:
                        if (cooldown > 0)
                        {
                            cooldown -= Time.deltaTime;
                        }
                        else
                        {
                            abilityState = AbilityState.ready;
                        }
                        break;
                }
            }
        }
    }
    public float GetCooldownMultiplier()
    {
        return cooldownMultiplier;
    }

    public void SetCooldownMultiplier(float newMultiplier)
    {
        cooldownMultiplier = newMultiplier;
    }
}
