/*
 * Raises the parent's attack percent while the ability is active and shows a sprite one unit up.
 * When the ability reaches cooldown or is switched, it takes the same amount back and removes the
 * sprite. Every exit path must subtract exactly what Initialize added.
 */
using UnityEngine;

public class RageLogic : MonoBehaviour
{
    private float damageBoost;
    private OffensiveStats offensiveStats;

    AbilityUse abilityUse;

    private AudioManager audioManager;

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.rageActivationSound);

        abilityUse = gameObject.GetComponent<AbilityUse>();
        abilityUse.OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        offensiveStats.ChangeAttackPercent(-damageBoost);
        Destroy(gameObject.transform.GetChild(0).gameObject);
        Destroy(this);
        // Destroy waits for the frame's end; this frame's Update must not undo the boost again.
        enabled = false;
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        abilityUse.OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(float damageBoost, Sprite animation)
    {
        this.damageBoost = damageBoost;
        offensiveStats = transform.parent.GetComponent<OffensiveStats>();
        // The boost goes to the parent's OffensiveStats, and later removal subtracts from this
        // stored reference, so both reach the same object.
        offensiveStats.ChangeAttackPercent(damageBoost);

        GameObject temp = new GameObject();
        temp.AddComponent<SpriteRenderer>();
        temp.GetComponent<SpriteRenderer>().sprite = animation;
        temp.transform.SetParent(gameObject.transform);
        temp.transform.localPosition = new Vector3(0, 1, 1);
        Debug.Log(temp.transform.position);
        temp.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        Debug.Log(gameObject.transform);
    }

    private void Update()
    {
        if (abilityUse.GetAbilityState() == AbilityUse.AbilityState.cooldown)
        {
            // Example: a boost of 20 adds 20 in Initialize, and this line takes the same 20 away.
            offensiveStats.ChangeAttackPercent(-damageBoost);
            Destroy(gameObject.transform.GetChild(0).gameObject);
            Destroy(this);
        }
    }
}
