/*
 * Item definition asset whose type says which group of fields applies: weapon items use the
 * category and WeaponStats asset, armor items the ArmorStats asset, and artifacts the category and
 * ArtifactStats asset.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemSO", menuName = "Scriptable Objects/ItemSO")]
public class Item : ScriptableObject
{
    public enum ItemType { Weapon, Armor, Artifact, RegularItem, Active, Trash, Shop };
    public enum WeaponCategory { ShortRange, MediumRange, LongRange, Ranged }
    public enum ArtifactCategory { empty, GlassCannon, ManaGOD, Ninja, BruteForce, PowerUp, SittingDuck, Tank }

    public string imageName;
    public string spriteSheet;
    public string itemID;
    public ItemType type;
    public bool stackable = false;

    [Header("Weapon Specific")]
    public WeaponCategory weaponCategory;
    public WeaponStats weaponStats;

    [Header("Armor Specific")]
    public ArmorStats armorStats;


    [Header("Artifact Specific")]
    public ArtifactCategory artifactCategory;
    public ArtifactStats artifactStats;
}
