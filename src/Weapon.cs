/*
 * Drives the player's melee swing. InitializeWeaponProperties reads the stats for the item's
 * weapon category and passes them to SetWeaponProperties. Update then runs Attack on a Fire1 press
 * once attackDelay has passed, and it hides the swing sprite shortly afterwards. Attack damages
 * every collider on enemyLayers within attackRange of the attack point.
 */
using UnityEngine;

public class Weapon : MonoBehaviour
{
    [SerializeField] private float attackRange;
    [SerializeField] private float attackDamage;
    [SerializeField] private Transform attackPoint;
    [SerializeField] private LayerMask enemyLayers;
    [SerializeField] private float attackSpeed;
    [SerializeField] private float attackDelay;
    [SerializeField] private float knockback;
    [SerializeField] private AbilitySO abilitySO;
    private string tooltip;
    [SerializeField] public Item weaponItem;
    private SpriteRenderer attackSprite;
    private float SpriteTime;
    private float lastAttack;
    private AudioClip swingAudio;
    private AudioManager audioManager;

    private void Awake()
    {
        // Needs a scene object tagged Audio that carries an AudioManager, and an object named
        // AttackPoint with a SpriteRenderer; if either is missing, these lookups throw.
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        attackSprite = GameObject.Find("AttackPoint").GetComponent<SpriteRenderer>();
        // Both timers start at wake time, so even the first swing waits for attackDelay.
        SpriteTime = Time.time;
        lastAttack = Time.time;
    }

    public AbilitySO GetAbilitySO()
    {
        return abilitySO;
    }

    public void InitializeWeaponProperties()
    {
        // Get the weapon properties based on the weapon stats and type
        if (weaponItem == null || weaponItem.weaponStats == null)
        {
            // Without both, the serialized or earlier properties stay in effect.
            Debug.LogWarning("Weapon Item or Weapon Stats not assigned!");
            return;
        }

        WeaponStats.WeaponStat weaponStat = weaponItem.weaponStats.GetWeaponStat(weaponItem.weaponCategory);

        // Set the weapon properties
        SetWeaponProperties(weaponStat.damage, weaponStat.attackRange, weaponStat.attackSpeed,
                            weaponStat.attackDelay, weaponStat.attackPointPosition, weaponStat.knockbackPower, weaponStat.abilitySO, weaponStat.tooltip, weaponStat.swingAudio);
    }

    private void Update()
    {
        if (Input.GetButtonDown("Fire1"))
        {
            // Attack has no cooldown check of its own; this gate is what enforces attackDelay for
            // player input.
            if (canAttack())
                Attack();
        }

        // Checked every frame, so the sprite that Attack shows is hidden about 0.1 seconds after
        // the latest swing, whether or not it hit anything.
        if (Time.time > SpriteTime + 0.1f)
        {
            attackSprite.enabled = false;
        }
    }
    
    public void Attack()
    {
        // Play Sound
        audioManager.PlaySFX(swingAudio);

        // Detect enemies
        Collider2D[] hitObjects = Physics2D.OverlapCircleAll(attackPoint.position, attackRange, enemyLayers);

        // Show Attack Sprite
        attackSprite.enabled = true;
        // Both times are stamped here, so any call to Attack, including one from outside Update,
        // restarts the cooldown and the sprite timer.
        SpriteTime = Time.time;
        lastAttack = Time.time;

        // Damage enemies
        foreach (Collider2D objects in hitObjects)
        {
            // Every collider on enemyLayers must carry DefensiveStats; EnemyScript is optional and
            // only needed for knockback.
            // The player's attack percent scales the swing: DamageDealt is 1.5 at 50%.
            objects.GetComponent<DefensiveStats>().ChangeHealth(attackDamage * GetComponentInParent<OffensiveStats>().DamageDealt(), false);
            if (objects.GetComponent<EnemyScript>() != null)
                objects.GetComponent<EnemyScript>().IsHit(knockback);
            // The boss reacts to a hit with its own state machine.
            if (objects.GetComponent<BossScript>() != null)
                objects.GetComponent<BossScript>().IsHit(knockback);
        }
    }

    private void OnDrawGizmosSelected()
    {
        if (attackPoint == null)
            return;

        // Draws a square of side attackRange in the editor, and only while the object is selected.
        Gizmos.DrawWireCube(attackPoint.position, new Vector3(attackRange, attackRange, 0f));
    }

    private bool canAttack()
    {
        // The comparison is strict: with attackDelay 0.5 and lastAttack 10.0, a press at 10.4 is
        // refused and a press at 10.6 swings.
        return Time.time - lastAttack > attackDelay;
    }

    public void SetWeaponProperties(float damage, float range, float speed, float delay, float attackPointPosition, float knockbackPower, AbilitySO ability, string tlp, AudioClip swing)
    {
        attackDamage = damage;
        attackRange = range;
        attackSpeed = speed;
        attackDelay = delay;
        knockback = knockbackPower;
        // The attack point moves only along local y; x is forced to 0.
        attackPoint.localPosition = new Vector2(0, attackPointPosition);
        abilitySO = ability;
        tooltip = tlp;
        swingAudio = swing;
    }

}
