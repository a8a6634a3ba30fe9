/*
 * Shows one player stat, chosen by the serialized stat field, as an icon and a text value, and
 * refreshes both on Awake and every frame. SetStats takes the sprite from statSymbols at a fixed
 * index, 0 to 6, matching the enum's order, and reads the value from the player's DefensiveStats,
 * OffensiveStats or PlayerManaStats component.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GetStats : MonoBehaviour
{
    [SerializeField] private GameObject player;
    [SerializeField] private Image symbol;
    [SerializeField] private TextMeshProUGUI symbolValue;
    [SerializeField] private Stat stat;
    [SerializeField] private Sprite[] statSymbols;
    public enum Stat
    {
        maxHealth,
        def,
        attack,
        atttackSpeed,
        damageBuff,
        maxMana,
        manaRegen
    }
    /// <summary>
    /// Values for damageBuff and manaRegen get a % suffix, while the others show their plain
    /// ToString output. The default branch is reached only for a value outside the enum's seven
    /// members.
    /// </summary>
    public void SetStats()
    {
        switch (stat)
        {
            case Stat.maxHealth:
                symbol.GetComponent<Image>().sprite = statSymbols[0];
                symbolValue.text = player.GetComponent<DefensiveStats>().GetMaxHealth().ToString();
                break;
            case Stat.def:
                symbol.GetComponent<Image>().sprite = statSymbols[1];
                symbolValue.text = player.GetComponent<DefensiveStats>().GetDef().ToString();
                break;
            case Stat.attack:
                symbol.GetComponent<Image>().sprite = statSymbols[2];
                symbolValue.text = player.GetComponent<OffensiveStats>().GetAttack().ToString();
                break;
            case Stat.atttackSpeed:
                symbol.GetComponent<Image>().sprite = statSymbols[3];
                symbolValue.text = player.GetComponent<OffensiveStats>().GetAttackSpeed().ToString();
                break;
            case Stat.damageBuff:
                symbol.GetComponent<Image>().sprite = statSymbols[4];
                symbolValue.text = player.GetComponent<OffensiveStats>().GetAttackPercent().ToString() + "%";
                break;
            case Stat.maxMana:
                symbol.GetComponent<Image>().sprite = statSymbols[5];
                symbolValue.text = player.GetComponent<PlayerManaStats>().GetMaxMana().ToString();
                break;
            case Stat.manaRegen:
                symbol.GetComponent<Image>().sprite = statSymbols[6];
                symbolValue.text = player.GetComponent<PlayerManaStats>().GetManaRegen().ToString() + "%";
                break;
            default:
                break;
        }
    }


    private void Awake()
    {
        SetStats();
    }
    /// <summary>
    /// Polled every frame, so the text follows stat changes without subscribing to any event.
    /// </summary>
    private void Update()
    {
        SetStats();
    }
}
