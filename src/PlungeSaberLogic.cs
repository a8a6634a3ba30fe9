/*
 * Dashes the parent object toward the mouse for a fixed time and damages enemies it passes.
 * Initialize aims and starts the dash. FixedUpdate then moves and checks for hits on each physics
 * step until the duration runs out, and the component removes itself. Update keeps recomputing the
 * mouse direction, but the dash uses the direction copied when it started.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class PlungeSaberLogic : MonoBehaviour
{
    private float radius;
    private float dmg;

    private bool isPlunging;
    private Vector2 plungeDirection;
    private float playerAcceleration = 5;
    private float plungeMultiplier;
    private float plungeDuration;
    private float plungeCooldown;
    private float lastPlungeTime;
    private float currentPlungeTime;
    private Vector2 mouseDirection;


    private LayerMask enemyLayers;

    private AudioManager audioManager;

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.plungeSaberSound);

        gameObject.GetComponent<AbilityUse>().OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(float radius, float dmg, LayerMask enemyLayers, float plungeMultiplier, float plungeDuration)
    {
        this.radius = radius;
        this.dmg = dmg;
        this.enemyLayers = enemyLayers;
        this.plungeMultiplier = plungeMultiplier;
        this.plungeDuration = plungeDuration;
        
        MouseDirection();
        StartPlunge();
    }

    private void Update()
    {      
        MouseDirection();

        if (!isPlunging)
        {
            StartPlunge();
        }
    }

    private void FixedUpdate()
    {
        if (isPlunging)
        {
            ProcessPlunge();
        }
    }

    private void StartPlunge()
    {
        isPlunging = true;
        lastPlungeTime = Time.time;
        // Copying the direction fixes the heading for the whole dash; later mouse movement does
        // not steer it.
        plungeDirection = mouseDirection;
        currentPlungeTime = 0;
    }

    private void ProcessPlunge()
    {
        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so timing and distance follow
        // physics steps.
        currentPlungeTime += Time.deltaTime;
        // Example: multiplier 2 and a 0.02 s step move 0.02 * 5 * 2 = 0.2 units per step, or 10
        // units per second.
        transform.parent.Translate(plungeDirection * Time.deltaTime * playerAcceleration * plungeMultiplier);

        //Damage
        foreach (Collider2D enemyCollider in Physics2D.OverlapCircleAll(transform.position, radius, enemyLayers))
        {
            // The WasHit check stops an enemy taking damage every physics step; only colliders with
            // EnemyScript can answer it, so the boss is passed over.
            if (enemyCollider.GetComponent<EnemyScript>() != null && !enemyCollider.GetComponent<EnemyScript>().WasHit())
            {
                enemyCollider.GetComponent<DefensiveStats>().ChangeHealth(dmg, false);
                enemyCollider.GetComponent<EnemyScript>().IsHit(0);
            }
        }

        // Example: a 0.3 s duration ends after about 15 steps of 0.02 s.
        if (currentPlungeTime >= plungeDuration)
        {
            Destroy(this);
        }
    }

    private void MouseDirection()
    {
        Vector2 mousePos = Input.mousePosition;
        // Assigning to a Vector2 drops z, so no depth correction is needed here.
        Vector2 mouseWorldPos = GameObject.Find("Main Camera").GetComponent<Camera>().ScreenToWorldPoint(mousePos);

        mouseDirection = mouseWorldPos - (Vector2)transform.position;
        // If the mouse is exactly on this object the vector has no length and Normalize leaves it
        // zero, so the dash does not move.
        mouseDirection.Normalize();
    }
}
