/*
 * Runs a shockwave on an object that also has AbilityUse: a growing trigger circle plus a growing
 * smoke child that damage each enemy once. Initialize must run first, because it creates the
 * collider and the smoke that Update grows by expansionSpeed per second. Once the full radius is
 * reached, Update removes both and then the component itself. An ability change on AbilityUse ends
 * the shockwave early in the same way, and OnDestroy unsubscribes the handler.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShockwaveLogic : MonoBehaviour
{
    private float radius;
    private float expansionSpeed;
    private float dmg;
    private float knockback;

    private LayerMask enemyLayers;
    private GameObject smokeAnimation;

    private CircleCollider2D circleCollider;
    // A knocked-back enemy can leave the ring and enter it again, so each one is remembered.
    private HashSet<Collider2D> enemiesHit = new HashSet<Collider2D>();

    private AudioManager audioManager;
  

    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.shockwaveSound);

        // Subscribing lets a switch of ability cut the wave short mid-expansion.
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        Destroy(circleCollider);
        Destroy(smokeAnimation);
        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(float radius, float expansionSpeed, float dmg, float knockback, LayerMask enemyLayers, GameObject animation)
    {
        this.radius = radius;
        this.expansionSpeed = expansionSpeed;
        this.dmg = dmg;
        this.knockback = knockback;
        this.enemyLayers = enemyLayers;

        circleCollider = gameObject.AddComponent<CircleCollider2D>();
        // Starting at zero lets the ring sweep outward from the owner.
        circleCollider.radius = 0;
        circleCollider.isTrigger = true;

        // Parenting with worldPositionStays false turns (0, 0) into a local offset, which centres
        // the smoke on the owner.
        smokeAnimation = Instantiate(animation, new Vector2(0, 0), Quaternion.identity);
        smokeAnimation.transform.SetParent(gameObject.transform, false);
    }

    void Update()
    {
        circleCollider.radius += expansionSpeed * Time.deltaTime;

        Vector3 currentScale = smokeAnimation.transform.localScale;
        // Scale grows by the same step as the radius. For example, expansionSpeed 4 at deltaTime
        // 0.02 adds 0.08 to both.
        smokeAnimation.transform.localScale = new Vector3(currentScale.x + expansionSpeed * Time.deltaTime, currentScale.y + expansionSpeed * Time.deltaTime);

        // With radius 3 and expansionSpeed 4, the wave ends after about 0.75 seconds.
        if (circleCollider.radius >= radius)
        {
            Destroy(circleCollider);
            Destroy(smokeAnimation);
            Destroy(this);
        }
    }


    void OnTriggerEnter2D(Collider2D other)
    {
        // HashSet.Add returns false for a collider already struck, so the check and the recording
        // happen in one step.
        if (other.CompareTag("Enemy") && enemiesHit.Add(other))
        {
            other.GetComponent<DefensiveStats>().ChangeHealth(dmg, false);

            // Every enemy that is hit takes damage, but knockback applies only to those that also
            // have an EnemyScript.
            if(other.GetComponent<EnemyScript>() != null)
            {
                other.GetComponent<EnemyScript>().IsHit(knockback);
            }
        }
    }
}
