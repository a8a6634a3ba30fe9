/*
 * Ability asset whose activation adds a QuickStrikeLogic component with the configured hit count
 * and enemy layers.
 */
using UnityEngine;

[CreateAssetMenu]
public class QuickStrikeAbility : AbilitySO
{
    [SerializeField] int numberOfHits;

    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("QuickStrike");
        player.AddComponent<QuickStrikeLogic>().Initialize(numberOfHits, enemyLayers);
    }
}
