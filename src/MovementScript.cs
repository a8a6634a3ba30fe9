/*
 * Moves the player from axis input and runs a dodge dash and a hit reaction. Update reads input
 * and the mouse direction and may start a dodge. FixedUpdate then applies one motion per step: the
 * dash first, then knockback, then normal walking. IsHit starts knockback and invincibility, and
 * the FlashEffect coroutine ends invincibility after the blinking. A static Instance keeps a
 * single copy alive.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using static RoomGenerator;

public class MovementScript : MonoBehaviour
{
    public static MovementScript Instance { get; private set; }

    [Header("Movement Settings")]
    [SerializeField] private float acceleration = 7f;

    [Header("Dodge Settings")]
    [SerializeField] private float dodgeMultiplier = 3f;
    [SerializeField] private float dodgeDuration = 0.05f;
    [SerializeField] private float dodgeCooldown = 1f;
    private bool canDodge = true;

    [Header("Hit Settings")]
    [SerializeField] private float hitDuration = 0.2f;
    [SerializeField] private float hitKnockbackMultiplier = 1.2f;
    [SerializeField] private float invincibilityDuration = 0.5f;

    private float horizontalInput;
    private float verticalInput;
    private Vector2 movement;
    private Vector2 mouseDirection;
    private Animator animator;
    private SpriteRenderer spriteRenderer;
    private Camera mainCamera;
    private AnimationRotaionScript animationRotaionScript;
    private Color originalColor;
    private AudioManager audioManager;

    private bool isDodging;
    private float lastDodgeTime;
    private float currentDodgeTime;
    private Vector2 dodgeDirection;

    private bool isHit;
    private bool isInvincible;
    private Vector2 hitDirection;
    private float hitStartTime;

    void Awake()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        // The first instance becomes Instance, and any later copy destroys its own GameObject. The
        // AudioManager lookup above has already run by then.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        animator = GetComponent<Animator>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        animationRotaionScript = GetComponent<AnimationRotaionScript>();
        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
        lastDodgeTime = -dodgeCooldown;
        mouseDirection = Vector2.zero;
        isHit = false;
        originalColor = spriteRenderer.color;
        if (SceneManager.GetActiveScene().name == "DungeonGen")
        {
            BoundsInt area = RoomGenerator.Instance.GetRoomArea();
            // In the DungeonGen scene the player starts at half the room area's size; a 20 by 16
            // area gives (10, 8). The area's origin is not added.
            transform.position = new Vector2(area.size.x / 2f, area.size.y / 2f);
        }
    }

    void Update()
    {
        horizontalInput = Input.GetAxis("Horizontal");
        verticalInput = Input.GetAxis("Vertical");
        movement = new Vector2(horizontalInput, verticalInput);

        UpdateMouseDirection();
        animationRotaionScript.UpdateAnimation(movement, mouseDirection);

        if (movement.magnitude > 1f)
        {
            // Capping the length at 1 stops diagonal walking from being faster, so (1, 1) becomes
            // about (0.71, 0.71).
            movement.Normalize();
        }

        if (Input.GetKeyDown(KeyCode.LeftShift) && canDodge && !isDodging && !isHit)
        {
            StartDodge();
        }
    }

    private void UpdateMouseDirection()
    {
        Vector2 mousePosition = mainCamera.ScreenToWorldPoint(Input.mousePosition);
        mouseDirection = mousePosition - (Vector2)transform.position;
        mouseDirection.Normalize();
    }

    void FixedUpdate()
    {
        // Only one translation happens per step: a dodge overrides knockback, and knockback
        // overrides walking input.
        if (isDodging)
        {
            ProcessDodge();
        }
        else if (isHit && Time.time - hitStartTime < hitDuration)
        {
            // Knockback moves along the given direction at acceleration times the multiplier until
            // hitDuration has passed. With the defaults, a unit direction gives 7 × 1.2 = 8.4
            // units per second.
            transform.Translate(hitDirection * acceleration * hitKnockbackMultiplier * Time.deltaTime);
        }
        else
        {
            transform.Translate(movement * acceleration * Time.deltaTime);
            if (isHit && Time.time - hitStartTime >= hitDuration)
            {
                isHit = false;
            }
        }

        // With the default 1 second cooldown, a dodge started at t = 5 is allowed again at the
        // first step after t = 6.
        if (!canDodge && Time.time > lastDodgeTime + dodgeCooldown)
        {
            canDodge = true;
        }
    }

    public float GetAcceleration()
    {
        return acceleration;
    }

    public void SetAcceleration(float newAcceleration)
    {
        acceleration = newAcceleration;
    }

    private void StartDodge()
    {
        // With input length of 0.1 or less, the key press does nothing and no cooldown is spent.
        if (movement.magnitude > 0.1f)
        {
            isDodging = true;
            canDodge = false;
            dodgeDirection = movement;
            lastDodgeTime = Time.time;
            currentDodgeTime = 0f;
        }
    }

    private void ProcessDodge()
    {
        // Timing counts fixed steps. With a 0.02 s step and the default 0.05 s duration, the dash
        // lasts three steps at three times walking speed.
        currentDodgeTime += Time.fixedDeltaTime;

        transform.Translate(dodgeDirection * acceleration * dodgeMultiplier * Time.deltaTime);

        if (currentDodgeTime >= dodgeDuration)
        {
            isDodging = false;
        }
    }

    public bool IsDoging()
    {
        return isDodging;
    }

    public bool IsInvincible()
    {
        return isInvincible;
    }

    void OnDrawGizmos()
    {
        if (Application.isPlaying)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawLine(transform.position, (Vector2)transform.position + mouseDirection * 2f);

            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(transform.position, 0.5f);
        }
    }

    public void IsHit(Vector2 direction)
    {
        // The hit sound plays on every call, even when invincibility or a dodge then ignores the
        // hit.
        audioManager.PlaySFX(audioManager.playerHittedSound);
        if (isInvincible || isDodging)
        {
            return;
        }

        Debug.Log("Player is hit!");
        isHit = true;
        isInvincible = true;
        hitStartTime = Time.time;
        hitDirection = direction;

        StartCoroutine(FlashEffect());
    }


    /// <summary>
    /// Flashes solid red for 0.1 s, then blinks every 0.1 s for invincibilityDuration.
    /// Invincibility ends only after that, about 0.6 s with the defaults.
    /// </summary>
    private IEnumerator FlashEffect()
    {
        spriteRenderer.color = Color.red;
        yield return new WaitForSeconds(0.1f);
        spriteRenderer.color = originalColor;

        float endTime = Time.time + invincibilityDuration;
        bool isRed = false;

        while (Time.time < endTime)
        {
            yield return new WaitForSeconds(0.1f);
            isRed = !isRed;
            spriteRenderer.color = isRed ? new Color(1, 0.6f, 0.6f, 0.7f) : originalColor;
        }

        isInvincible = false;
        spriteRenderer.color = originalColor;
    }
}
