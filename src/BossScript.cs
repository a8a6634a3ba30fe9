/*
 * Runs a boss enemy as a state machine stepped once per Update: it idles, walks toward the player,
 * then loops through attack cycles of one to three plunges followed by one earthquake, with a
 * pause after each attack. Each attack passes through a cancelable wind-up and then a second
 * wind-up, tinting the sprite and showing a range indicator parented to the boss. IsHit, called
 * from outside, interrupts any state into HIT, whose knockback is applied in FixedUpdate and which
 * ends back in IDLE. Start must run first: it caches components, pushes the serialized stats into
 * OffensiveStats and DefensiveStats and seeds the first cycle.
 */
using UnityEngine;

public class BossScript : MonoBehaviour
{
    [Header("Boss Stats")]
    [SerializeField] private float accelerationEnemy;
    [SerializeField] private float healthEnemy;
    [SerializeField] private float damageEnemyLower;
    [SerializeField] private float damageEnemyUpper;
    [SerializeField] private float defensiveEnemy;
    [SerializeField] private float attackCooldownEnemy;
    [SerializeField] private float attackRangeEnemy;
    [SerializeField] private float xpOnDeath;
    
    [Header("Tweaking")]
    [SerializeField] private float knockbackDuration = 0.5f;
    [SerializeField] private float cancelableWindupTime = 0.5f;
    [SerializeField] private float windupTime = 1f;
    [SerializeField] private float plungeRadius = 1.5f;
    [SerializeField] private float earthquakeRadius = 3f;
    [SerializeField] private float plungeMultiplier = 3f;
    [SerializeField] private float hitImmunityTime = 1f;
    [SerializeField] private float plungeAttackDuration = 1.5f;
    [SerializeField] private float earthquakeDuration = 1.5f;
    [SerializeField] private float pauseBetweenAttacks = 0.5f;
    
    [Header("Visual Effects")]
    [SerializeField] private GameObject attackRangeIndicator;
    [SerializeField] private Color windupColor = Color.yellow;
    [SerializeField] private Color attackReadyColor = new Color(1f, 0.45f, 0.3f, 1f); // Orangeish red
    [SerializeField] private Color hitColor = Color.red;
    [SerializeField] private Color earthquakeColor = new Color(0.8f, 0.2f, 0.2f, 1f);
    
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private AnimationRotaionScript animationRotaionScript;
    private Rigidbody2D rb;
    private GameObject player;
    private enum STATE { IDLE, MOVING, START_WINDING_UP_PLUNGE, WINDING_UP_PLUNGE, PLUNGING, START_WINDING_UP_EARTHQUAKE, WINDING_UP_EARTHQUAKE, EARTHQUAKE, PAUSE, HIT }
    private STATE currentState;
    
    private Vector2 movement;
    private Vector2 attackDirection;
    private Vector2 playerPosition;
    private float distance;
    
    /// <summary>
    /// lastAttackTime drives the out-of-range attack cooldown in MOVING; it is set at spawn and
    /// again by each pause.
    /// </summary>
    private float lastAttackTime;
    private float lastIdleTime;
    private float pauseStartTime;
    private float timeInAttackRange;
    private float startWindUp;
    private float windUp;
    /// <summary>
    /// Seconds spent in the running plunge or earthquake; zero marks that attack's first frame.
    /// </summary>
    private float currentAttackTime;
    
    private bool isHit;
    private float hitStartTime;
    private float lastHitTime;
    private float currentKnockbackForce;
    private Color originalColor;
    
    private GameObject currentRangeIndicator;
    
    // Attack sequence tracking
    private int totalPlungesInCycle;
    /// <summary>
    /// BeginNextAttackInCycle reads these two fields to pick the next attack: finished plunges so
    /// far, and whether the closing earthquake is done.
    /// </summary>
    private int currentPlungeCount;
    private bool earthquakePerformed;

    private AudioManager audioManager;

        public float GetDamageLower()
    {
        return damageEnemyLower;
    }

    public float GetDamageUpper()
    {
        return damageEnemyUpper;
    }
    /// <summary>
    /// Changes only the bounds rolled for plunge and earthquake damage; OffensiveStats keeps the
    /// upper value it got in Start.
    /// </summary>
    public void SetDamage(float newLower, float newUpper)
    {
        damageEnemyLower = newLower;
        damageEnemyUpper = newUpper;
    }
    public float GetHealth()
    {
        return healthEnemy;
    }
    /// <summary>
    /// Updates only this field; DefensiveStats got its health in Start and is not touched here.
    /// </summary>
    public void SetHealth(float health)
    {
        healthEnemy = health;
    }

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        player = GameObject.FindGameObjectWithTag("Player");
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animationRotaionScript = GetComponent<AnimationRotaionScript>();
        rb = GetComponent<Rigidbody2D>();

        audioManager.BossRoom();
        
        if (attackRangeIndicator == null)
        {
            Debug.LogWarning("Attack Range Indicator prefab is not assigned. Creating a default one.");
            attackRangeIndicator = CreateDefaultRangeIndicator();
        }
        
        // The stat components receive copies of the serialized values here, so later SetDamage or
        // SetHealth calls do not reach them.
        GetComponent<OffensiveStats>().SetAttack(damageEnemyUpper);
        GetComponent<DefensiveStats>().SetHealth(healthEnemy, true);
        GetComponent<DefensiveStats>().setDef(defensiveEnemy);
        
        // Starting the cooldown at spawn means a boss that stays out of range waits
        // attackCooldownEnemy seconds before its first forced attack.
        lastAttackTime = Time.time;
        // Backdating both timestamps lets the first IsHit pass the immunity check and keeps
        // FixedUpdate's 0.1 s knockback window closed, e.g. with hitImmunityTime 1 at Time.time 0,
        // 0 - (-1) = 1 is not below 1.
        lastHitTime = -hitImmunityTime;
        hitStartTime = -knockbackDuration;
        isHit = false;
        // The starting tint is what every reset and the earthquake pulse return to.
        originalColor = spriteRenderer.color;
        
        // Initialize the attack cycle control values
        DetermineAttackCycle();
        currentPlungeCount = 0;
        earthquakePerformed = false;
        
        currentState = STATE.IDLE;
    }

    private void Update()
    {
        // Once the player object is destroyed the boss stays frozen in its current state.
        if (player == null) 
        {
            return;
        }
        playerPosition = player.transform.position;
        movement = playerPosition - (Vector2)transform.position;
        movement.Normalize();
        // movement is the unit vector toward the player and drives walking, plunge direction,
        // knockback and facing; distance decides between walking and attacking.
        distance = Vector2.Distance(playerPosition, transform.position);
        
        ProcessState();
        
        // Only update animation when not in specific attack states or hit state
        if (currentState != STATE.PLUNGING && currentState != STATE.EARTHQUAKE && currentState != STATE.HIT)
        {
            animationRotaionScript.UpdateAnimation(movement, movement);
        }
    }

    private void ProcessState()
    {
        switch (currentState)
        {
            case STATE.IDLE:
                // lastIdleTime stays 0 until a hit ends, so the first IDLE lasts only until
                // Time.time reaches 1 second.
                if (Time.time - lastIdleTime >= 1f)
                {
                    currentState = STATE.MOVING;
                }
                break;
                
            case STATE.MOVING:
                // Outside attackRangeEnemy the boss walks toward the player and still attacks once
                // the cooldown since spawn or the last pause has run out; inside it attacks at
                // once. This is the only way from MOVING into the attack cycle.
                if (distance > attackRangeEnemy)
                {
                    transform.Translate(movement * Time.deltaTime * accelerationEnemy);
                    if (Time.time - lastAttackTime >= attackCooldownEnemy)
                    {
                        // Cooldown elapsed, attack even though out of range
                        BeginNextAttackInCycle();
                    }
                }
                else
                {
                    timeInAttackRange = Time.time;
                    BeginNextAttackInCycle();
                }
                break;
                
            case STATE.START_WINDING_UP_PLUNGE:
                // A hit during these first cancelableWindupTime seconds also removes the indicator
                // in IsHit.
                if (Time.time - startWindUp >= cancelableWindupTime)
                {
                    SetBossWindUpPlunge();
                }
                break;
                
            case STATE.WINDING_UP_PLUNGE:
                if (Time.time - windUp >= windupTime)
                {
                    SetBossPlunging();
                }
                break;
                
            case STATE.PLUNGING:
                ProcessPlunge();
                break;
                
            case STATE.START_WINDING_UP_EARTHQUAKE:
                if (Time.time - startWindUp >= cancelableWindupTime)
                {
                    SetBossWindUpEarthquake();
                }
                break;
                
            case STATE.WINDING_UP_EARTHQUAKE:
                // The earthquake's second wind-up lasts 1.5 times windupTime, 1.5 s with the
                // default of 1.
                if (Time.time - windUp >= windupTime * 1.5f)
                {
                    SetBossEarthquake();
                }
                break;

            case STATE.EARTHQUAKE:
                ProcessEarthquake();
                break;
                
            case STATE.PAUSE:
                // After the pause the next attack begins directly, so the boss chains wind-ups and
                // attacks without returning to MOVING until a hit sends it through HIT and IDLE.
                if (Time.time - pauseStartTime >= pauseBetweenAttacks)
                {
                    BeginNextAttackInCycle();
                }
                break;
                
            case STATE.HIT:
                ProcessHitState();
                break;
        }
    }

    private void DetermineAttackCycle()
    {
        // Randomly decide if we'll do multiple plunges (1-3) before an earthquake
        totalPlungesInCycle = Random.Range(1, 4);
        currentPlungeCount = 0;
        earthquakePerformed = false;
        Debug.Log($"Boss will perform {totalPlungesInCycle} plunges before earthquake");
    }

    private void BeginNextAttackInCycle()
    {
        // With totalPlungesInCycle 2 the order is plunge, plunge, earthquake; the call after the
        // earthquake rolls a new cycle and starts its first plunge at once.
        if (currentPlungeCount >= totalPlungesInCycle && !earthquakePerformed)
        {
            // Do the earthquake at the end of the cycle
            SetBossStartWindUpEarthquake();
        }
        else if (currentPlungeCount >= totalPlungesInCycle && earthquakePerformed)
        {
            // Cycle complete, start a new one
            DetermineAttackCycle();
            SetBossStartWindUpPlunge();
        }
        else
        {
            // Continue with plunges
            SetBossStartWindUpPlunge();
        }
    }

    private void ProcessPlunge()
    {
        // currentAttackTime is zero only on the first plunge frame, set by SetBossPlunging, so the
        // direction is locked and the sound plays once per plunge.
        if (currentAttackTime == 0)
        {
            attackDirection = movement;
            audioManager.PlaySFX(audioManager.bossAttack);
        }
        
        currentAttackTime += Time.deltaTime;
        // The plunge moves plungeMultiplier times faster than walking, along the locked direction,
        // e.g. speed 2 and multiplier 3 cover 6 units per second.
        transform.Translate(attackDirection * Time.deltaTime * accelerationEnemy * plungeMultiplier);
        
        // The overlap test runs on every plunge frame, so a target that stays in the circle is
        // checked again each frame; only colliders with both DefensiveStats and MovementScript
        // that are not invincible take damage.
        Collider2D[] hitPlayers = Physics2D.OverlapCircleAll(transform.position, plungeRadius);
        foreach (Collider2D player in hitPlayers)
        {
            if (player.gameObject == gameObject)
            {
                continue;
            }
            
            DefensiveStats playerStats = player.GetComponent<DefensiveStats>();
            MovementScript playerMovement = player.GetComponent<MovementScript>();

            if (playerStats != null && playerMovement != null && !playerMovement.IsInvincible())
            {
                // The int overload excludes its max, so the upper bound gets + 1, e.g. bounds 5 and
                // 10 give 5-10.
                int damage = Random.Range((int)damageEnemyLower, (int)damageEnemyUpper + 1);
                playerMovement.IsHit(attackDirection);
                playerStats.ChangeHealth(damage, false);
                Debug.Log(damage);
            }
        }
        
        // The plunge ends after plungeAttackDuration seconds of summed frame time and counts
        // toward the cycle before the pause starts.
        if (currentAttackTime >= plungeAttackDuration)
        {
            currentPlungeCount++;
            SetBossPause();
        }
    }
    
    private void ProcessEarthquake()
    {
        currentAttackTime += Time.deltaTime;
        
        // Apply damage at the beginning of the earthquake attack
        if (currentAttackTime <= Time.deltaTime) // Only on the first frame
        {
            audioManager.PlaySFX(audioManager.bossAttack);
            Collider2D[] hitPlayers = Physics2D.OverlapCircleAll(transform.position, earthquakeRadius);
            foreach (Collider2D player in hitPlayers)
            {
                if (player.gameObject == gameObject) continue;
                
                DefensiveStats playerStats = player.GetComponent<DefensiveStats>();
                // Unlike the plunge, any collider with DefensiveStats inside the radius takes
                // damage, with no MovementScript or invincibility check.
                if (playerStats != null)
                {
                    // 1.5 times the damage bounds, truncated, e.g. 5 and 10 become 7 to 15.
                    int damage = Random.Range((int)(damageEnemyLower * 1.5f), (int)(damageEnemyUpper * 1.5f) + 1);
                    playerStats.ChangeHealth(damage, false);
                }
            }
        }
        
        // Pulse effect for earthquake
        if ((int)(currentAttackTime * 10) % 2 == 0)
        {
            spriteRenderer.color = earthquakeColor;
        }
        else
        {
            spriteRenderer.color = originalColor;
        }
        
        if (currentAttackTime >= earthquakeDuration)
        {
            // Marking the earthquake as done makes the next BeginNextAttackInCycle roll a fresh
            // cycle.
            earthquakePerformed = true;
            SetBossPause();
        }
    }
    
    private GameObject CreateDefaultRangeIndicator()
    {
        // Builds a 256 by 256 sprite of a translucent red disc with a stronger rim, used when no
        // prefab is assigned.
        GameObject indicator = new GameObject("AttackRangeIndicator");
        SpriteRenderer renderer = indicator.AddComponent<SpriteRenderer>();
        
        Texture2D texture = new Texture2D(256, 256);
        Color[] colors = new Color[256 * 256];
        
        Vector2 center = new Vector2(128, 128);
        float radius = 120f;
        
        for (int y = 0; y < 256; y++)
        {
            for (int x = 0; x < 256; x++)
            {
                float distance = Vector2.Distance(new Vector2(x, y), center);
                
                // Pixels 110 to 120 from the centre form the rim at 0.7 alpha and closer ones the
                // 0.2 fill, e.g. (128, 10) lies 118 away and is rim.
                if (distance <= radius && distance >= radius - 10)
                {
                    colors[y * 256 + x] = new Color(1f, 0f, 0f, 0.7f);
                }
                else if (distance < radius - 10)
                {
                    colors[y * 256 + x] = new Color(1f, 0f, 0f, 0.2f);
                }
                else
                {
                    colors[y * 256 + x] = Color.clear;
                }
            }
        }
        
        texture.SetPixels(colors);
        texture.Apply();
        
        // At 240 pixels per unit the 240 px ring is one unit across, so ShowRangeIndicator's
        // scale by the diameter gives the attack's real size.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, 256, 256), new Vector2(0.5f, 0.5f), 240f);
        renderer.sprite = sprite;
        
        // The template stays inactive; ShowRangeIndicator activates each copy it makes.
        indicator.SetActive(false);
        return indicator;
    }
    
    private void ProcessHitState()
    {
        // Timed from hitStartTime: a red flash from 0 to 0.1 s, the original colour from 0.1 to
        // 0.2 s, and after knockbackDuration a return to IDLE with lastIdleTime reset, so the boss
        // waits one more second before MOVING.
        float hitTimeElapsed = Time.time - hitStartTime;
        
        if (hitTimeElapsed <= 0.1f)
        {
            spriteRenderer.color = hitColor;
        }
        else if (hitTimeElapsed <= 0.2f)
        {
            spriteRenderer.color = originalColor;
        }
        else if (hitTimeElapsed > knockbackDuration)
        {
            isHit = false;
            animator.enabled = true;
            currentState = STATE.IDLE;
            lastIdleTime = Time.time;
        }
    }
    
    private void FixedUpdate()
    {
        // Pushes the boss away from the player for the first 0.1 s of a hit, at accelerationEnemy
        // times the knockback passed to IsHit; inside FixedUpdate, Time.deltaTime gives the fixed
        // step.
        if (isHit && currentState == STATE.HIT && Time.time - hitStartTime <= 0.1f)
        {
            transform.Translate(-movement * Time.deltaTime * accelerationEnemy * currentKnockbackForce);
        }
    }
    
    private void SetBossIdle()
    {
        currentState = STATE.IDLE;
        lastIdleTime = Time.time;
        spriteRenderer.color = originalColor;
        DestroyRangeIndicator();
    }
    
    /// <summary>
    /// Every attack ends here: resetting currentAttackTime primes the first-frame checks of the
    /// next attack, and lastAttackTime restarts the MOVING cooldown.
    /// </summary>
    private void SetBossPause()
    {
        currentState = STATE.PAUSE;
        pauseStartTime = Time.time;
        lastAttackTime = Time.time;
        currentAttackTime = 0;
        spriteRenderer.color = originalColor;
        DestroyRangeIndicator();
    }
    
    private void SetBossStartWindUpPlunge()
    {
        currentState = STATE.START_WINDING_UP_PLUNGE;
        startWindUp = Time.time;
        spriteRenderer.color = windupColor;
        ShowRangeIndicator(plungeRadius);
    }
    
    private void SetBossWindUpPlunge()
    {
        currentState = STATE.WINDING_UP_PLUNGE;
        windUp = Time.time;
        spriteRenderer.color = attackReadyColor;
    }
    
    /// <summary>
    /// Zeroing currentAttackTime makes ProcessPlunge treat its next call as the plunge's first
    /// frame.
    /// </summary>
    private void SetBossPlunging()
    {
        currentState = STATE.PLUNGING;
        spriteRenderer.color = originalColor;
        DestroyRangeIndicator();
        currentAttackTime = 0;
    }

    private void SetBossStartWindUpEarthquake()
    {
        currentState = STATE.START_WINDING_UP_EARTHQUAKE;
        startWindUp = Time.time;
        spriteRenderer.color = earthquakeColor;
        ShowRangeIndicator(earthquakeRadius);
    }
    
    private void SetBossWindUpEarthquake()
    {
        currentState = STATE.WINDING_UP_EARTHQUAKE;
        windUp = Time.time;
        // The indicator keeps its red channel and drops green and blue to 0.1 at 0.8 alpha; a
        // SpriteRenderer colour tints its texture.
        spriteRenderer.color = new Color(0.8f, 0.1f, 0.1f, 1f);
        
        if (currentRangeIndicator != null)
        {
            SpriteRenderer indicatorRenderer = currentRangeIndicator.GetComponent<SpriteRenderer>();
            indicatorRenderer.color = new Color(indicatorRenderer.color.r, 0.1f, 0.1f, 0.8f);
        }
    }
    
    private void SetBossEarthquake()
    {
        currentState = STATE.EARTHQUAKE;
        spriteRenderer.color = earthquakeColor;
        DestroyRangeIndicator();
        currentAttackTime = 0;
    }
    
    private void ShowRangeIndicator(float radius)
    {
        // Destroying any previous indicator first keeps at most one in existence.
        DestroyRangeIndicator();
        
        currentRangeIndicator = Instantiate(attackRangeIndicator, transform.position, Quaternion.identity);
        currentRangeIndicator.transform.localScale = Vector3.one * (radius * 2);
        currentRangeIndicator.SetActive(true);
        
        // Scale is set before parenting and SetParent keeps world scale, so the ring spans twice
        // the radius in world units, e.g. radius 1.5 gives 3.
        currentRangeIndicator.transform.SetParent(transform);
        currentRangeIndicator.transform.localPosition = Vector3.zero;
    }
    
    private void DestroyRangeIndicator()
    {
        if (currentRangeIndicator != null)
        {
            Destroy(currentRangeIndicator);
            currentRangeIndicator = null;
        }
    }
    
    public void IsHit(float knockback)
    {
        // Hits within hitImmunityTime of the last accepted one are ignored, e.g. with 1 s, a hit
        // at 3.4 after one at 2.8 does nothing.
        if (Time.time - lastHitTime < hitImmunityTime)
        {
            return;
        }
        
        isHit = true;
        hitStartTime = Time.time;
        lastHitTime = Time.time;
        currentKnockbackForce = knockback;
        
        // Only the cancelable wind-ups drop their indicator here; every state, including an attack
        // in progress, still switches to HIT.
        if (currentState == STATE.START_WINDING_UP_PLUNGE || currentState == STATE.START_WINDING_UP_EARTHQUAKE)
        {
            DestroyRangeIndicator();
        }
        
        currentState = STATE.HIT;
    }
    
    public void OnDeath()
    {
        if (player != null)
        {
            // XP goes to the player only while the player object still exists.
            player.GetComponent<XPManager>().AddXp(xpOnDeath);
        }
        
        DestroyRangeIndicator();
        Destroy(gameObject);
    }
    
    private void OnDrawGizmosSelected()
    {
        // These circles show the plunge radius, earthquake radius and attack range in the editor
        // while the boss is selected.
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, plungeRadius);
        
        Gizmos.color = new Color(0.8f, 0.2f, 0.2f, 0.5f);
        Gizmos.DrawWireSphere(transform.position, earthquakeRadius);
        
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, attackRangeEnemy);
    }
}
