/*
 * Ability asset whose activation adds a ShockwaveLogic component to the given object and hands it
 * radius, expansion speed, damage, knockback, enemy layers and the animation object.
 */
using UnityEngine;

[CreateAssetMenuAttribute]
public class ShockwaveAbility : AbilitySO
{
    [SerializeField] float dmg;
    [SerializeField] float radius;
    [SerializeField] float expansionSpeed;  
    [SerializeField] float knockback;
    [SerializeField] GameObject animation;
    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("Shockwave");
        player.AddComponent<ShockwaveLogic>().Initialize(radius, expansionSpeed, dmg, knockback, enemyLayers, animation);
    }
}
