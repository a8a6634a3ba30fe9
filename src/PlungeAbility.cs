/*
 * Ability asset whose activation adds a PlungeLogic component with radius, damage, smoke prefab,
 * enemy layers and the layer that blocks a landing spot.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu]
public class PlungeAbility : AbilitySO
{
    [SerializeField] float dmg;
    [SerializeField] float radius;
    [SerializeField] LayerMask roomInterior;
    [SerializeField] GameObject animation;
    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("Plunge");
        player.AddComponent<PlungeLogic>().Initialize(radius, dmg, animation, enemyLayers, roomInterior);
    }
}
