/*
 * Gives its object a trigger circle and a child sprite while the ability stays active, and knocks
 * back each enemy that enters the circle. Initialize runs straight after AddComponent, before
 * Start. Teardown happens when the ability reaches cooldown or is switched.
 */
using UnityEngine;

public class ForcefieldLogic : MonoBehaviour
{
    private float knockback;
    private LayerMask enemyLayers;

    private CircleCollider2D circleCollider;
    private AbilityUse abilityUse;

    private AudioManager audioManager;

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.forceFieldActivationSound);

        abilityUse = gameObject.GetComponent<AbilityUse>();
        abilityUse.OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {

        Destroy(circleCollider);
        // Child 0 is taken to be the sprite object that Initialize parented here.
        Destroy(gameObject.transform.GetChild(0).gameObject);
        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        abilityUse.OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(float knockback, float radius, LayerMask enemyLayers, Sprite animation)
    {
        this.knockback = knockback;
        this.enemyLayers = enemyLayers;

        //configuration of circle collider and its set parameters
        circleCollider = gameObject.AddComponent<CircleCollider2D>();
        circleCollider.radius = radius;
        circleCollider.isTrigger = true;

        GameObject temp = new GameObject();
        temp.AddComponent<SpriteRenderer>();
        temp.GetComponent<SpriteRenderer>().sprite = animation;
        temp.transform.SetParent(gameObject.transform);
        temp.transform.localPosition = new Vector3(0, 0, 1);
        Debug.Log(temp.transform.position);
        // The collider radius is set separately; this 2.7 scale only sizes the picture.
        temp.transform.localScale = new Vector3(2.7f, 2.7f, 2.7f);
        Debug.Log(gameObject.transform);
    }
    private void Update()
    {
        // Polling the shared state ends the field once the active time runs out, removing the
        // collider, the sprite and this component together.
        if (abilityUse.GetAbilityState() == AbilityUse.AbilityState.cooldown)
        {
            Destroy(circleCollider);
            Destroy(gameObject.transform.GetChild(0).gameObject);
            Destroy(this);
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Shift binds tighter than &, so layer 8 tests bit 256 of the mask; objects on other
        // layers are ignored.
        if ((1 << other.gameObject.layer & enemyLayers) != 0)
        {
            // Colliders on enemy layers that have no EnemyScript are passed over.
            if(other.GetComponent<EnemyScript>() != null)
            {
                other.GetComponent<EnemyScript>().IsKnockback(knockback);
            }
        }
    }
}
