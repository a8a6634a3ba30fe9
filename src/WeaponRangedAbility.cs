/*
 * Asset-menu ability that attaches a WeaponRangedLogic to the player. It passes the inspector
 * stats, the item shown in the inventory and the Bullet prefab to fire.
 */
using UnityEngine;

[CreateAssetMenu]
public class WeaponRangedAbility : AbilitySO
{
    [SerializeField] float attackDamage;
    [SerializeField] float attackSpeed;
    [SerializeField] float attackDelay;
    [SerializeField] float bulletRange;
    [SerializeField] float knockback;
    [SerializeField] Item weaponItem;
    [SerializeField] Bullet bullet;

    public override void Activate(GameObject player, LayerMask enemyLayers)
    {
        Debug.Log("WeaponRanged");
        player.AddComponent<WeaponRangedLogic>().Initialize(attackDamage, attackSpeed, attackDelay, bulletRange, knockback, weaponItem, bullet, enemyLayers);
    }
}
