/*
 * Ability asset whose activation adds a ForcefieldLogic component to the given object and passes
 * it knockback, radius, enemy layers and sprite.
 */
using UnityEngine;

[CreateAssetMenu]
public class ForceFieldAbility : AbilitySO
{
    [SerializeField] float knockback;
    [SerializeField] float radius;
    [SerializeField] Sprite animaton;
    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("ForceField");
        player.AddComponent<ForcefieldLogic>().Initialize(knockback, radius, enemyLayers, animaton);
    }
}
