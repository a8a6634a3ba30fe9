/*
 * Rolls armor stats from integer inputs into the asset's armorStat field, builds a tooltip for
 * them and returns the struct; GetArmorStat hands back whatever was last stored.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ArmorStats", menuName = "Scriptable Objects/ArmorStats")]
public class ArmorStats : ScriptableObject
{
    [System.Serializable]
    public struct ArmorStat
    {
        public float maxHealth;
        public float def;
        public float movementSpeed;
        public string tooltip;
        public bool isSet;

        //Funkcja ustawiająca tooltipa ze statystykami
        public string SetToolTip()
        {
            // Appending to a null string treats it as empty; stats 5, 3 and 1.2 give "5 hp\n3
            // def\nx1.2 speed".
            string tt = null;
            tt += maxHealth.ToString();
            tt += " hp\n";
            tt += def.ToString();
            tt += " def\n";
            tt += "x";
            tt += movementSpeed.ToString();
            tt += " speed";

            return tt;
        }
    }

    public ArmorStat armorStat;

    //Funkcja dodająca statystyki do zbroi
    public ArmorStat SetArmorStat(Item item, int randomHealth, int randomDef, int randomMovement)
    {
        // Health and defence divide as integers before becoming float, so 57 gives 5, while
        // movement is cast first, so 57 gives 5.7.
        armorStat.maxHealth = randomHealth / 10;
        armorStat.def = randomDef / 10;
        armorStat.movementSpeed = (float)randomMovement / 10;

        Debug.Log("Armor: " + armorStat.maxHealth.ToString() + ", " + armorStat.def.ToString() + ", " + armorStat.movementSpeed.ToString());

        armorStat.tooltip = armorStat.SetToolTip();
        //Stworzenie zbroi, czyli nadanie jej statystyk
        armorStat.isSet = true;

       
        return armorStat;
    }

    //Funkcja zwracająca statystyki zbroi
    public ArmorStat GetArmorStat()
    {
        return armorStat;
    }

}
