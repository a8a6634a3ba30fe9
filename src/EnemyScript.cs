using UnityEngine;

/// <summary>
/// Enemy that steers along its child Grid's path, attacks the player when in range and off
/// cooldown, flashes and gets pushed back when hit, and gives experience on death.
/// </summary>
public class EnemyScript : MonoBehaviour
{
    #region SaveData

    #region Enemy Stats
    [Header("Enemy Stats")]
    [SerializeField] private float accelerationEnemy;
    [SerializeField] private float healthEnemy;
    [SerializeField] private float damageEnemyLower;
    [SerializeField] private float damageEnemyUpper;
    [SerializeField] private float defensiveEnemy;
    [SerializeField] private float attackCooldownEnemy;
    [SerializeField] private float attackRangeEnemy;
    [SerializeField] private float xpOnDeath;

    /// <summary>
    /// Normalized direction toward the next path node from the last Update, or zero before the
    /// first one.
    /// </summary>
    public Vector2 GetMovement() { return movement; }
    public float GetDamageLower() { return damageEnemyLower; }
    public float GetDamageUpper() { return damageEnemyUpper; }
    public float GetHealth() { return healthEnemy; }
    #endregion

    public void SetDamage(float newLower, float newUpper) { damageEnemyLower = newLower; damageEnemyUpper = newUpper; }
    public void SetHealth(float health) { healthEnemy = health; }
    public float GetAcceleration() { return accelerationEnemy; }
    public void SetAcceleration(float newAcceleration) { accelerationEnemy = newAcceleration; }
    public float GetKnockbackDuration() { return knockbackDuration; }
    public void SetKnockbackDuration(float newKnockback) { knockbackDuration = newKnockback; }
    public float GetKnockbackForce() { return currentKnockbackForce; }

    [Header("Knockback Settings")]
    [SerializeField] private float knockbackDuration = 0.3f;

    #endregion

    #region Private Variables

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private AnimationRotaionScript animationRotaionScript;
    private GameObject player;
    private MovementScript playerMovementScript;
    private DefensiveStats playerDefensiveStats;
    private Vector2 movement;
    private Vector2 playerPosition;
    private float distance;
    private float lastAttackTime;
    private bool isHit = false;
    private bool isKnockback;
    private float hitStartTime;
    private float currentKnockbackForce;
    private Color originalColor;
    private AudioManager audioManager;

    private Grid pathToPlayer;

    #endregion

    #region Start & Update

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        // Initialize references to components on this GameObject
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animationRotaionScript = GetComponent<AnimationRotaionScript>();

        // Try to find the Player object using the "Player" tag
        pathToPlayer = this.transform.GetChild(0).gameObject.GetComponent<Grid>();
        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            playerMovementScript = player.GetComponent<MovementScript>();
            playerDefensiveStats = player.GetComponent<DefensiveStats>();
        }

        // Update statistics based on initial values
        GetComponent<OffensiveStats>().SetAttack(damageEnemyUpper);
        GetComponent<DefensiveStats>().SetHealth(healthEnemy, true);
        GetComponent<DefensiveStats>().setDef(defensiveEnemy);

        // Set initial timer values
        lastAttackTime = Time.time;
        // Starts the hit clock one knockback length in the past, so the timing checks see no
        // recent hit at spawn.
        hitStartTime = -knockbackDuration;
        originalColor = spriteRenderer.color;
    }

    private void Update()
    {
        if(player == null)
        {
            return;
        }

        // Until a path exists the enemy stays still, and attack and hit handling wait too.
        if(pathToPlayer.path == null)
        {
            return;
        }
        // Get the player's current position and calculate movement direction
        playerPosition = player.transform.position;
        // Steers toward the next path node rather than straight at the player, while distance
        // below is still measured in a straight line to the player.
        // An empty path means the enemy already shares the player's cell, so it heads for the player.
        movement = (pathToPlayer.path.Count > 0 ? pathToPlayer.path[0].worldPos : playerPosition)-(Vector2)transform.position;
        movement.Normalize(); // Normalize to ensure consistent speed

        // Calculate the distance between the enemy and the player
        distance = Vector2.Distance(playerPosition, transform.position);

        // Attack the player if within range and cooldown has passed
        EnemyAttack(distance);
        animationRotaionScript.UpdateAnimation(movement, movement);
        ProcessHitState();
    }

    #endregion

    #region Combat
    /// <summary>
    /// Timeline after a hit: red for the first 0.1 s, original color up to 0.2 s, then the flags
    /// clear once knockbackDuration (0.3 s by default) has passed. Between 0.2 s and
    /// knockbackDuration nothing changes. A knockback alone never flashes, because the color steps
    /// need isHit.
    /// </summary>
    private void ProcessHitState()
    {
        // Determine how long the enemy has been in a "hit" state
        float timepassed = Time.time - hitStartTime;

        // Handle visual feedback when the enemy is hit (e.g., flash red)
        if (timepassed <= 0.1f && isHit)
        {
            spriteRenderer.color = Color.red;
        }
        else if (timepassed <= 0.2f && isHit)
        {
            spriteRenderer.color = originalColor; // Reset color to original
        }
        else if (timepassed > knockbackDuration)
        {
            // End hit state and re-enable animation after knockback duration
            isHit = false;
            isKnockback = false;
            animator.enabled = true;
        }
    }

    // Use FixedUpdate for consistent physics-based movement
    void FixedUpdate()
    {
        if (isHit || isKnockback)
        {
            // Apply knockback force for a brief duration
            if (Time.time - hitStartTime <= 0.1f)
            {
                transform.Translate(-movement * Time.deltaTime * accelerationEnemy * currentKnockbackForce);
            }
        }
        else
        {
            // Regular movement toward the player if not in close range and cooldown has passed
            if (distance > (attackRangeEnemy/1.1f) && Time.time - lastAttackTime >= attackCooldownEnemy/2)
            {
                transform.Translate(movement * Time.deltaTime * accelerationEnemy);
            }
        }
    }

    private void EnemyAttack(float distance)
    {
        // Attack the player if cooldown has passed and within range
        if (CanHit() && distance <= attackRangeEnemy)
        {
            audioManager.PlaySFX(audioManager.enemyAttack);
            // The int overload excludes its max, so the upper bound gets + 1; the floats are
            // truncated. Bounds 5 and 8 give 5, 6, 7 or 8.
            int pom = Random.Range((int)damageEnemyLower, (int)damageEnemyUpper + 1);
            playerDefensiveStats.ChangeHealth(pom, false);
            Debug.Log("Enemy hit player for: " + pom + " damage!");
            lastAttackTime = Time.time; // Update the last attack time

            // Apply knockback to the player
            playerMovementScript.IsHit(movement);
        }
    }

    #endregion

    #region Hit State Methods

    public bool WasHit() { return isHit; }

    // Enemy can attack if cooldown has passed and the player isn't invincible
    private bool CanHit()
    {
        // No attack while this enemy is in its hit state or while the player is dodging or
        // invincible.
        return Time.time - lastAttackTime >= attackCooldownEnemy &&
               !playerMovementScript.IsDoging() &&
               !isHit &&
               !playerMovementScript.IsInvincible();
    }

    // Enemy is hit by an attack
    public void IsHit(float knockback)
    {
        isHit = true;
        hitStartTime = Time.time;
        currentKnockbackForce = knockback;
    }

    // Apply Knockback to the enemy
    public void IsKnockback(float knockback)
    {
        isKnockback = true;
        hitStartTime = Time.time;
        currentKnockbackForce = knockback;
    }

    #endregion
    private void OnDeath()
    {
        // Experience goes to the player's XPManager before the enemy is destroyed.
        player.GetComponent<XPManager>().AddXp(xpOnDeath);
        Destroy(gameObject);
    }
}
