/*
 * Copies the player's mana percentage into a UI image's fill amount every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ManaFillUI : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField] private GameObject player;
    private PlayerManaStats playerManaStats;
    private void Awake()
    {
		playerManaStats = player.GetComponent<PlayerManaStats>();
    }


    void Update()
    {
        // Image.fillAmount is clamped by Unity to 0..1.
        image.fillAmount = playerManaStats.GetManaPercentage();
    }
}
