using UnityEngine;
using UnityEngine.UI;

public class AbilityCooldownUI : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private AbilityUse abilityUse;

    // Update is called once per frame
    void Update()
    {
        // Full at 1 when ready, draining to 0 right after activation.
        image.fillAmount = abilityUse.GetCooldownTimerNormalized();      
    }
}
