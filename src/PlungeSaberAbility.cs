/*
 * Ability asset whose activation adds a PlungeSaberLogic component with radius, damage, enemy
 * layers, speed multiplier and duration, which starts the dash at once.
 */
using UnityEngine;
using UnityEngine.UIElements;

[CreateAssetMenu]
public class PlungeSaberAbility : AbilitySO
{
    [Header("Plunge Saber Ability")]
    [SerializeField] float damage;
    [SerializeField] float radius;
    [SerializeField] float plungeMultiplier;
    [SerializeField] float plungeDuration;

    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        player.AddComponent<PlungeSaberLogic>().Initialize(radius, damage, enemyLayers, plungeMultiplier, plungeDuration);
    }
}
