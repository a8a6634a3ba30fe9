/*
 * Holds attack, attack speed and a percentage bonus, and computes dealt damage as attack scaled up
 * by that bonus.
 */
using UnityEngine;

public class OffensiveStats : MonoBehaviour
{
    [SerializeField] private float attack;
    [SerializeField] private float attackSpeed;
    [SerializeField] private float AttackPercent;


	public float GetAttack()
	{
		return attack;
	}
	public void SetAttack(float newAttack)
	{
		attack = newAttack;
	}

    public void ChangeAttackPercent(float damageBoost){
        // Boosts add up rather than replace, and a negative value lowers the bonus.
        AttackPercent += damageBoost;
    }
	public float DamageDealt()
	{
        // Example: attack 1 with AttackPercent 50 gives multiplier 0.5 and damage 1.5.
        float multiplier = AttackPercent / 100;
		return attack + attack * multiplier;
	}

	public float GetAttackSpeed()
	{
		return attackSpeed;
	}
	public void SetAttackSpeed(float newAttackSpeed)
	{
		attackSpeed = newAttackSpeed;
	}

	public float GetAttackPercent(){
		return AttackPercent;
	}

	private void Start()
	{
		// Any attack and attack speed values set in the inspector are replaced with 1 here.
		SetAttack(1);
		SetAttackSpeed(1);
	}
}
