/*
 * Shows the current ability's sprite in a UI image, updating it whenever AbilityUse raises its
 * change event.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SetAbility : MonoBehaviour
{
    [SerializeField] private AbilityUse ability;
    [SerializeField] private Image image;


    private void Start()
    {
        ability.OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, EventArgs e)
    {
        image.GetComponent<Image>().sprite = ability.GetAbilitySO().sprite;
    }
}
