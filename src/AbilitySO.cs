/*
 * Base asset that every ability extends: it holds cooldown, active time, mana cost, sprite, type
 * and description, and its empty Activate does nothing unless overridden.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AbilitySO", menuName = "Scriptable Objects/AbilitySO")]
public class AbilitySO : ScriptableObject
{
    public enum AbilityType
    {
        Character,
        Weapon        
    }

    public float cooldown;
    public float activeTime;
    public int manaCost;
    public Sprite sprite;
    public AbilityType abilityType;
    public string description;

    public virtual void Activate(GameObject player, LayerMask enemyLayers)
    {

    }
}
