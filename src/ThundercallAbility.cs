/*
 * Asset-menu ability whose Activate attaches a ThundercallLogic to the player. It passes along the
 * inspector settings, including targetNumber, the count of strikes that ends the search.
 */
using UnityEngine;

[CreateAssetMenu]
public class ThundercallAbility : AbilitySO
{

    [SerializeField] int targetNumber;
    [SerializeField] float dmg;
    [SerializeField] float radius;
    [SerializeField] float expansionSpeed;
    [SerializeField] GameObject animaton;

    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("Thundercall");

        player.AddComponent<ThundercallLogic>().Initialize(radius, expansionSpeed, dmg, targetNumber, enemyLayers, animaton);
    }
}
