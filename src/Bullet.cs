using System;
using UnityEngine;

/// <summary>
/// Moves in a straight line each frame and is destroyed past its range, on hitting an enemy, or on
/// a wall.
/// </summary>
public class Bullet : MonoBehaviour
{
    private float speed = 10f;
    private Vector3 direction;
    public float dmg;
    private float knockback;
    private float bulletRange;
    /// <summary>
    /// Holds the 2D distance travelled from the spawn point, ignoring z.
    /// </summary>
    private double distanceNormalized;
    private Vector3 initialPosition;
    private bool hasHit;

    public void SetDirection(Vector3 direction)
    {
        // Only the aim is kept, so the bullet flies at speed units a second however far the mouse
        // is.
        this.direction = direction.normalized;
    }

    public void SetRange(float bulletRange)
    {
        this.bulletRange = bulletRange;
    }

    // Start is called before the first frame update
    void Start()
    {
        initialPosition = transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        // For example, moving from (0,0) to (3,4) gives 5.
        distanceNormalized = Math.Sqrt((transform.position.x - initialPosition.x) * (transform.position.x - initialPosition.x) + (transform.position.y - initialPosition.y) * (transform.position.y - initialPosition.y));

        if(distanceNormalized > bulletRange)
        {
            Destroy(gameObject);
        }

        transform.position += direction * speed * Time.deltaTime;
    }



    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Enemy") && !hasHit)
        {
            // Destroy waits for the frame's end, so a second enemy touched in the same step is
            // passed over.
            hasHit = true;
            other.GetComponent<DefensiveStats>().ChangeHealth(dmg, false);

            if(other.GetComponent<EnemyScript>() != null) 
            {
                other.GetComponent<EnemyScript>().IsHit(knockback);
            }
            
            // Destroyed on the first enemy, so one bullet damages at most one target.
            Destroy(gameObject);
        }
        
        if (other.CompareTag("Wall"))
        {
            Destroy(gameObject);
        }
        
    }
}
