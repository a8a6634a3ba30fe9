/*
 * Temporarily replaces the player's active inventory weapon with a ranged weapon that fires
 * bullets toward the mouse. Initialize stores the active item and slot, clears the slot, calls
 * ChangeWeaponState and spawns the ranged item there. The same restore steps run when AbilityUse
 * reports cooldown or raises OnAbilityChanged: clear the slot, respawn formerItem, call
 * ChangeWeaponState, and remove this component. While active, each Fire1 press plays a sound and
 * spawns a Bullet carrying the damage and range. Start subscribes the handler and OnDestroy
 * removes it.
 */
using UnityEngine;

public class WeaponRangedLogic : MonoBehaviour
{
    private float attackDamage;
    private float attackSpeed;
    private float attackDelay;
    private float bulletRange;
    private float knockback;
    private LayerMask enemyLayers;
    private Item weaponItem;
    private Bullet bullet;

    /// <summary>
    /// These are captured in Initialize so the restore path can put back what the ranged weapon
    /// replaced.
    /// </summary>
    private Item formerItem;
    private InventorySlot activeSlot;

    private AbilityUse abilityUse;

    private AudioManager audioManager;


    // Start is called before the first frame update
    void Start()
    {
        audioManager = GameObject.FindGameObjectWithTag("Audio").GetComponent<AudioManager>();
        abilityUse = gameObject.GetComponent<AbilityUse>();
        abilityUse.OnAbilityChanged += AbilityUse_OnAbilityChanged;
    }


    private void AbilityUse_OnAbilityChanged(object sender, System.EventArgs e)
    {
        if (activeSlot.transform.childCount > 0)
        {
            // The current item object is removed first so the slot holds only the respawned one.
            Destroy(activeSlot.transform.GetChild(0).gameObject);
        }

        InventoryManager.Instance.SpawnNewItem(formerItem, activeSlot);
        // ChangeWeaponState is called once on the way in and once here on the way out.
        InventoryManager.Instance.ChangeWeaponState();

        Destroy(this);
    }

    private void OnDestroy()
    {
        // A removed logic stops listening, so a later ability change does not run it again.
        abilityUse.OnAbilityChanged -= AbilityUse_OnAbilityChanged;
    }


    public void Initialize(float attackDamage, float attackSpeed, float attackDelay, float bulletRange, float knockback, Item weaponItem, Bullet bullet, LayerMask enemyLayers)
    {
        this.attackDamage = attackDamage;
        this.attackSpeed = attackSpeed;
        this.attackDelay = attackDelay;
        this.knockback = knockback;
        this.weaponItem = weaponItem;
        this.bullet = bullet;
        this.bulletRange = bulletRange;
        this.enemyLayers = enemyLayers;

        // Read the active item before the slot's child is destroyed below.
        formerItem = InventoryManager.Instance.GetActiveItem();

        activeSlot = InventoryManager.Instance.GetActiveSlot();

        if (activeSlot.transform.childCount > 0)
        {
            Destroy(activeSlot.transform.GetChild(0).gameObject);
        }

        InventoryManager.Instance.ChangeWeaponState();

        InventoryManager.Instance.SpawnNewItem(this.weaponItem, activeSlot);
    }



    // Update is called once per frame
    void Update()
    {
        // AbilityUse is polled every frame, and the restore starts on the first frame it reports
        // cooldown.
        if (abilityUse.GetAbilityState() == AbilityUse.AbilityState.cooldown)
        {
            Debug.Log("ONCOOLDOWN");

            if (activeSlot.transform.childCount > 0)
            {
                Destroy(activeSlot.transform.GetChild(0).gameObject);
            }

            InventoryManager.Instance.SpawnNewItem(formerItem, activeSlot);
            InventoryManager.Instance.ChangeWeaponState();
            // Destroy takes effect at the end of the frame, so the Fire1 check below still runs
            // this frame.
            Destroy(this);
        }


        if (Input.GetButtonDown("Fire1"))
        {
            Attack();
        }
    }


    public void Attack()
    {
        audioManager.PlaySFX(audioManager.pewPewSound);

        Vector3 mousePosition = Input.mousePosition;
        // The camera is looked up by name on every shot.
        Vector3 worldMousePosition = GameObject.Find("Main Camera").GetComponent<Camera>().ScreenToWorldPoint(mousePosition);

        // Zeroing z keeps the aim vector in the 2D plane.
        worldMousePosition.z = 0;

        // The direction is left unnormalized, and Bullet.SetDirection keeps only its heading.
        Vector3 direction = worldMousePosition - transform.position;

        SpawnBullet(direction);
    }

    public void SpawnBullet(Vector3 direction)
    {
        Bullet bulletClone = Instantiate(bullet, transform.position, Quaternion.identity);

        bulletClone.dmg = attackDamage;

        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        // Aiming right gives angle 0 and a rotation of -90, while aiming up gives 0. This turns
        // the prefab's up axis toward the flight direction.
        bulletClone.transform.rotation = Quaternion.Euler(0, 0, angle - 90f);

        Bullet bulletLogic = bulletClone.GetComponent<Bullet>();

        bulletLogic.SetDirection(direction);
        bulletLogic.SetRange(bulletRange);

        //Parenting Arrows
        bulletLogic.transform.SetParent(null, false);

    }
}
