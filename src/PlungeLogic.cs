/*
 * Teleports the parent object to the mouse position and damages enemies around the landing point,
 * all on the first frame after activation. Initialize stores the settings and the room tilemap.
 * Update makes one jump attempt and removes the component whatever the outcome.
 */
using UnityEngine;
using UnityEngine.Tilemaps;


public class PlungeLogic : MonoBehaviour
{
    private float radius;
    private float dmg;
    private LayerMask enemyLayers;

    private Tilemap roomTiles;
    private LayerMask roomInteror;
    private GameObject smokeAnimation;

    private AudioManager audioManager;

    private void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        audioManager.PlaySFX(audioManager.plungeLongSwordSound);

        gameObject.GetComponent<AbilityUse>().OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }

    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        Destroy(smokeAnimation);
        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        gameObject.GetComponent<AbilityUse>().OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }

    public void Initialize(float radius, float dmg, GameObject animation, LayerMask enemyLayers, LayerMask roomInterior)
    {
        this.radius = radius;
        this.dmg = dmg;
        this.enemyLayers = enemyLayers;
        this.roomInteror = roomInterior;
        this.smokeAnimation = animation;
        // The tilemap is fetched once, so the jump is checked against the room that is current at
        // activation.
        this.roomTiles = RoomGenerator.Instance.GetRoomTiles();
    }

    private void Update()
    {
        Vector3 mousePos = Input.mousePosition;
        Vector3 mouseWorldPos = GameObject.Find("Main Camera").GetComponent<Camera>().ScreenToWorldPoint(mousePos);
        // ScreenToWorldPoint keeps the camera's depth; zeroing z keeps the landing point on the 2D
        // plane.
        mouseWorldPos.z = 0f;
        Jump(mouseWorldPos);
        Destroy(this);
    }

    //Function used to jump to the right place
    private void Jump(Vector3 mousePoz)
    {
        // A landing needs a tile at that cell and no roomInterior collider within 0.4 units;
        // otherwise nothing moves, no smoke appears and no damage is dealt.
        Vector3Int temp = roomTiles.WorldToCell(mousePoz);
        Collider2D colider = Physics2D.OverlapCircle(mousePoz, 0.4f, roomInteror);

        if (roomTiles.HasTile(temp) && colider == null)
        {
            transform.parent.position = mousePoz;

            smokeAnimation = Instantiate(smokeAnimation, new Vector2(0, 0), Quaternion.identity);
            // With worldPositionStays false the (0, 0) spawn point becomes the local origin, so
            // the smoke sits on this object.
            smokeAnimation.transform.SetParent(gameObject.transform, false);
            // The smoke is kept for 0.3 s after the jump; without a jump it is still the prefab.
            Destroy(smokeAnimation, 0.3f);
            //Damage
            foreach (Collider2D enemyCollider in Physics2D.OverlapCircleAll(gameObject.transform.position, radius, enemyLayers))
            {
                // The circle is centred after the move, and every collider it finds must carry
                // DefensiveStats.
                enemyCollider.GetComponent<DefensiveStats>().ChangeHealth(dmg, false);
                if (enemyCollider.GetComponent<EnemyScript>() != null)
                {
                    enemyCollider.GetComponent<EnemyScript>().IsHit(3);
                }
            }
        }

    }

}
