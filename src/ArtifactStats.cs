/*
 * Holds one preset stat block per artifact category and returns a copy of the matching block with
 * its tooltip filled in. The tooltip lists name and description first. After that it shows only
 * the stats that differ from their neutral value, which is zero for the additive stats and one for
 * cooldown reduction and movement speed.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "ArtifactStats", menuName = "Scriptable Objects/ArtifactStats")]

public class ArtifactStats : ScriptableObject
{
    [System.Serializable]
    public struct ArtifactStat
    {
        public float maxHealth;
        public float def;
        public float damageBuff;
        public float maxMana;
        public float manaRegen;
        public float cooldownReduction;
        public float movementSpeed;
        public string nameoof;
        public string descripption;
        public string tooltip;
        //Funkcja ustawiająca tooltipa ze statystykami
        public string SetTooltip()
        {
            // Resetting to null first makes a repeat call rebuild the text rather than append to
            // the old one; null plus a string is just that string.
            tooltip = null;
            tooltip = tooltip + nameoof + "\n";
            tooltip += "\n";
            tooltip = tooltip + descripption + "\n";
            tooltip += "\n";

            if (maxHealth > 0)
            {
                tooltip = tooltip + "+" + maxHealth.ToString() + " hp\n";
            }
            else if (maxHealth < 0)
            {
                // The value already carries its minus sign, for example -5 gives "-5 hp".
                tooltip = tooltip + maxHealth.ToString() + " hp\n";
            }

            if (def > 0)
            {
                tooltip = tooltip + "+" + def.ToString() + " def\n";
            }
            else if (def < 0)
            {
                tooltip = tooltip + def.ToString() + " def\n";
            }

            if (damageBuff > 0)
            {
                tooltip = tooltip + "+" + damageBuff.ToString() + " atk%\n";
            }
            else if (damageBuff < 0)
            {
                tooltip = tooltip + damageBuff.ToString() + " atk%\n";
            }

            if (maxMana > 0)
            {
                tooltip = tooltip + "+" + maxMana.ToString() + " maxMana\n";
            }
            else if (maxMana < 0)
            {
                tooltip = tooltip + maxMana.ToString() + " maxMana\n";
            }

            if (manaRegen > 0)
            {
                tooltip = tooltip + "+" + manaRegen.ToString() + " manaRegen\n";
            }
            else if (manaRegen < 0)
            {
                tooltip = tooltip + manaRegen.ToString() + " manaRegen\n";
            }

            if (cooldownReduction > 1)
            {
                tooltip = tooltip + "+" + cooldownReduction.ToString() + " cooldown reduction\n";
            }
            else if (cooldownReduction < 1)
            {
                // The minus sign goes in front of the value as written, so 0.8 shows as "-0.8
                // cooldown reduction".
                tooltip = tooltip + "-" + cooldownReduction.ToString() + " cooldown reduction\n";
            }

            if (movementSpeed > 1)
            {
                // Both speed branches write the same text: 1.2 gives "x1.2 speed" and 0.9 gives
                // "x0.9 speed", while exactly 1 adds nothing.
                tooltip = tooltip + "x" + movementSpeed.ToString() + " speed";
            }
            else if (movementSpeed < 1)
            {
                tooltip = tooltip + "x" + movementSpeed.ToString() + " speed";
            }

            // The closing newline is added even when the speed line was skipped.
            tooltip += "\n";

            return tooltip;
        }
    }

    /// <summary>
    /// The empty block is the fallback for any category without its own case,
    /// ArtifactCategory.empty included.
    /// </summary>
    public ArtifactStat empty;
    public ArtifactStat glassCannnon;
    public ArtifactStat manaGOD;
    public ArtifactStat ninja;
    public ArtifactStat bruteForce;
    public ArtifactStat powerUp;
    public ArtifactStat sittingDuck;
    public ArtifactStat tank;


    //Funkcja zwracająca statystykę artefaktu danej kategorii
    public ArtifactStat GetArtifactStat(Item.ArtifactCategory category)
    {
        // The switch copies the struct, so setting the tooltip below changes only the returned
        // value and leaves the asset's preset as it was.
        ArtifactStat artifactStat = category switch
        {
            Item.ArtifactCategory.GlassCannon => glassCannnon,
            Item.ArtifactCategory.ManaGOD => manaGOD,
            Item.ArtifactCategory.Ninja => ninja,
            Item.ArtifactCategory.BruteForce => bruteForce,
            Item.ArtifactCategory.PowerUp => powerUp,
            Item.ArtifactCategory.SittingDuck => sittingDuck,
            Item.ArtifactCategory.Tank => tank,
            _ => empty,
        };

        artifactStat.tooltip = artifactStat.SetTooltip();
        return artifactStat;
    }
}
