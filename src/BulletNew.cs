/*
 * Moves a 2D projectile each frame by raycasting ahead over exactly the distance it will travel
 * that frame, so it cannot pass through a collider between frames. On a hit against the combined
 * wall and damage layers, it snaps to the hit point and stops updating. Damage goes through
 * HealthNetSync only when the bullet has authority, a shooter and a victim layer in damageMask.
 * Spawners set the public fields right after instantiation, before Start builds hitMask from them.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

public class BulletNew : MonoBehaviour
{
    public float damage = 0;
    public float speed = 0;
    public bool hasAuthority = false;
    public GameObject shooter = null;

    [SerializeField] LayerMask wallMask;
    public LayerMask damageMask;
    LayerMask hitMask;
    bool isDead = false;

    // Start is called before the first frame update
    void Start()
    {
        hitMask = damageMask | wallMask;
    }

    public static bool canDamage (LayerMask damageMask, int victimLayer)
    {
        // Example: victimLayer 8 gives bit 256, and the check is true only if that bit is set in
        // damageMask.
        int victimLayerBit = 1 << victimLayer;
        return (damageMask & victimLayerBit) != 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (isDead == true) { return; }
        
        Vector2 currentPosition = transform.position;
        Vector2 direction = (transform.rotation * Vector3.right).normalized;
        float frameTravelDistance = Time.deltaTime * speed;

        // Colliders on layers outside hitMask are ignored and the bullet flies through them.
        RaycastHit2D hit = Physics2D.Raycast(currentPosition, direction, frameTravelDistance, hitMask);
        Collider2D col = hit.collider;

        if (col != null)
        {
            if (col.GetComponent<HealthNetSync>() != null)
            {
                // Without authority or a shooter, the bullet still stops at the hit but deals no
                // damage.
                if (hasAuthority == true && shooter != null) 
                {
                    bool damageAble = canDamage(damageMask, col.gameObject.layer);
                    if (damageAble == true)
                    {
                        col.GetComponent<HealthNetSync>().damage(damage, shooter); 
                    }
                }
            }

            transform.position = hit.point;
            isDead = true;
        }
        else //no hit
        {
            transform.position = direction * frameTravelDistance + (Vector2)(transform.position);
        }
    }
}
