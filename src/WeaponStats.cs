/*
 * Holds one preset stat block per weapon category and returns a copy of the matching block with
 * its tooltip filled in.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "WeaponStats", menuName = "Scriptable Objects/WeaponStats")]
public class WeaponStats : ScriptableObject
{
    [System.Serializable]
    public struct WeaponStat
    {
        public float damage;
        public float attackRange;
        public float attackSpeed;
        public float attackDelay;
        public float attackPointPosition;
        public float knockbackPower;
        public AbilitySO abilitySO;
        public string tooltip;
        public AudioClip swingAudio;

        //Funkcja ustawiająca tooltipa ze statystykami
        public string SetToolTip()
        {
            // Zero stats are left out; damage 10 and range 2 with the other stats at 0 give "10
            // atk\n2 range\n" followed by the ability asset's name.
            string tt = null;
            if (damage != 0)
            {
                tt += damage.ToString();
                tt += " atk\n";
            }
            if (attackRange != 0)
            {
                tt += attackRange.ToString();
                tt += " range\n";
            }
            if (attackSpeed != 0)
            {
                tt += attackSpeed.ToString();
                tt += " atkSpeed\n";
            }
            if (knockbackPower != 0)
            {
                tt += knockbackPower.ToString();
                tt += " knockback\n";
            }

            // The ability asset must be assigned, since its name is read; the name ends the text
            // without a newline.
            tt += abilitySO.name.ToString(); ;
            return tt;
        }
    }

    //Zmienne z różnymi statystykami
    public WeaponStat shortRanged;
    public WeaponStat mediumRanged;
    public WeaponStat longRanged;
    public WeaponStat ranged;
    

    //Funkcja zwracająca statystyki broni
    public WeaponStat GetWeaponStat(Item.WeaponCategory category)
    {
        // Any category value outside the four cases falls back to the short-range block; the
        // switch copies the struct, so the tooltip set below leaves the preset unchanged.
        WeaponStat weaponStat = category switch
        {
            Item.WeaponCategory.ShortRange => shortRanged,
            Item.WeaponCategory.MediumRange => mediumRanged,
            Item.WeaponCategory.LongRange => longRanged,
            Item.WeaponCategory.Ranged => ranged,
            _ => shortRanged,
        };

        weaponStat.tooltip = weaponStat.SetToolTip();
        return weaponStat;
    }
 
}
