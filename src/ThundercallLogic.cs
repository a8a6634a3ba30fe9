/*
 * Grows a trigger circle from the owner and strikes each enemy entering it with damage and a short
 * bolt effect. The search ends once targetNumber enemies are struck or the radius is exceeded.
 * Initialize creates the collider and must run before Update, which removes the collider and the
 * component when either limit is reached.
 */
using UnityEngine;

public class ThundercallLogic : MonoBehaviour
{
    private bool enemyFound;
    private int targetNumber;
    private int targertFound;

    private float radius;
    private float expansionSpeed;
    private float dmg;

    private LayerMask enemyLayers;
    private GameObject animationPrefab;
    private GameObject thunderAnimation;

    private CircleCollider2D circleCollider;

    private AudioManager audioManager;

    public void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.thunderSound);
    }

    public void Initialize(float radius, float expansionSpeed, float dmg, int targetNumber, LayerMask enemyLayers, GameObject animation)
    {
        this.radius = radius;
        this.expansionSpeed = expansionSpeed;
        this.dmg = dmg;
        this.targetNumber = targetNumber;
        this.enemyLayers = enemyLayers;
        this.animationPrefab = animation;


        circleCollider = gameObject.AddComponent<CircleCollider2D>();
        circleCollider.radius = 0;
        circleCollider.isTrigger = true;
    }

    void Update()
    {
        // The check uses <=, so the circle grows one more frame after reaching radius before it
        // stops.
        if(!enemyFound && circleCollider.radius <= radius)
        {
            circleCollider.radius += expansionSpeed * Time.deltaTime;
        }
        else
        {
            Destroy(circleCollider);
            Destroy(this);
        }
    }


    void OnTriggerEnter2D(Collider2D other)
    {

        if (other.CompareTag("Enemy"))
        {
            targertFound++;

            // For example, with targetNumber 3 the third enemy sets the flag. Removal waits for
            // the next Update, so any enemy entering before then is still struck.
            if(targertFound == targetNumber)
            {
                enemyFound = true;
            }

            // Offset is relative to this object because the bolt is parented to it with local
            // coordinates below.
            thunderAnimation = Instantiate(animationPrefab, other.transform.position - this.transform.position, Quaternion.identity);
            thunderAnimation.transform.SetParent(gameObject.transform, false);

            // Each bolt clears itself after 0.4 seconds, so it is not affected when this component
            // is removed.
            Destroy(thunderAnimation, 0.4f);

            other.GetComponent<DefensiveStats>().ChangeHealth(dmg, false);
        }
    }
}
