/*
 * Ability asset whose activation adds a RageLogic component with the configured damage boost and
 * sprite.
 */
using UnityEngine;

[CreateAssetMenu]
public class RageAbility : AbilitySO
{
    [SerializeField] float damageBoost;
    [SerializeField] Sprite animaton;
    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("Rage");
        player.AddComponent<RageLogic>().Initialize(damageBoost, animaton);
    }
}
