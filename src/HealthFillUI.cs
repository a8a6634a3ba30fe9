/*
 * Shows the player's health as a UI image fill, refreshed only when the player's health-changed
 * event fires rather than every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthFillUI : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private GameObject player;
    DefensiveStats defensiveStats;
    private void Awake()
    {
        defensiveStats = player.GetComponent<DefensiveStats>();
        // Until the first health change is raised, the bar keeps the fill amount it was authored
        // with.
        defensiveStats.OnHealthChanged += DefensiveStats_OnHealthChanged;
    }

    private void DefensiveStats_OnHealthChanged(object sender, System.EventArgs e)
    {
        image.fillAmount = defensiveStats.GetHealthPercentage();

    }
}
