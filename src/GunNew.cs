using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;

/// <summary>
/// Gun that follows its owner's gun holder while in an inventory, is pickable while free, and
/// spawns spread pellets when fired.
/// </summary>
public class GunNew : MonoBehaviour
{
    [SerializeField] GameObject bulletPrefab;
    [SerializeField] GameObject muzzleFlashPrefab;
    [SerializeField] Transform muzzleTransform = null;


    Attachment attachment;
    NetworkTransform networkTransform;
    BoxCollider2D collider;
    [SerializeField] Transform rendererTransform;

    public int bullet = 30;
    [SerializeField] int capacity = 30;
    public int ammo = 300;
    [SerializeField] int rateOfFire = 12;
    [SerializeField] float damage = 40;
    [SerializeField] float muzzleSpeed = 100;
    [SerializeField] float accuracyAngle = 10;
    [SerializeField] int pellet = 1;
    [SerializeField] bool automatic = false;
    ParticleSystem muzzleFlash = null;
    float prevShootTime = 0;

    InventoryEquipmentNetSync user = null;

    private void Awake()
    {
        // Created in Awake from muzzleTransform, falling back to the child named "muzzle".
        if (muzzleTransform == null) { muzzleTransform = transform.Find("muzzle"); }
        muzzleFlash = Instantiate(muzzleFlashPrefab, muzzleTransform.position, transform.rotation, transform).GetComponent<ParticleSystem>();
        muzzleFlash.Stop();
    }

    // Start is called before the first frame update
    void Start()
    {
        //Fetch Component
        attachment = GetComponent<Attachment>();
        networkTransform = GetComponent<NetworkTransform>();
        collider = GetComponent<BoxCollider2D>();
        // Falls back to child objects named "renderer" and "muzzle" when none are assigned.
        if (rendererTransform == null) { rendererTransform = transform.Find("renderer"); }
        if (muzzleTransform == null) { muzzleTransform = transform.Find("muzzle"); }

        //Assert, to make sure components are assigned
        Assert.IsNotNull(attachment);
        Assert.IsNotNull(networkTransform);
        Assert.IsNotNull(rendererTransform);
        Assert.IsNotNull(muzzleTransform);
        Assert.IsNotNull(collider);
    }

    /// <summary>
    /// Run every frame, while object is in pickable state
    /// </summary>
    void Update ()
    {
        // Drops the user once it no longer owns this object, returning the gun to its pickable
        // state.
        user = (user != null && user.isOwned(gameObject) == true) ? user : null;

        if (user != null)
        {
            attachment.SetAttachment(user.getGunHolderTransform());         //Attach gun to player if player exist
            // Position comes from the holder while owned, so network syncing of the transform is
            // switched off.
            networkTransform.enabled = false;                               //disable transform if player exist
            collider.enabled = false;

            if (user.isActiveSlot(gameObject) == true)                      //show gun when this gunobject is the activeslot
            {
                rendererTransform.gameObject.SetActive(true);
            }
            else
            {
                rendererTransform.gameObject.SetActive(false);
            }
        }
        else                                //Otherwise, this gun does not exist in a player inventory
        {
            collider.enabled = true;                                        //collider turn on as this is pick-able
            rendererTransform.gameObject.SetActive(true);
            attachment.SetAttachment(null);                                 //Detach gun of attachment (if no player)
            networkTransform.enabled = true;                                //Network transform turn on
        }
    }

    /// <summary>
    /// Run only on Server
    /// If there is a new user, I use this function to record this relationship
    /// </summary>
    /// <param name="newUser"></param>
    public void setUser (InventoryEquipmentNetSync newUser)
    {
        user = newUser;
    }

    public bool hasBullet ()
    {
        return bullet > 0;
    }

    public bool hasCoolDown ()
    {
        // With rateOfFire 12 the gap is 1/12, about 0.083 s; the cast to double avoids integer
        // division to 0.
        return Time.realtimeSinceStartup > prevShootTime + (1/(double)rateOfFire);
    }

    public bool isAutomatic ()
    {
        return automatic;
    }

    public void spawnBullet (Vector2 muzzlePosition, float angle, bool hasAuthority, LayerMask damageMask, GameObject shooter)
    {
        // Real time is used, so the cooldown ignores Time.timeScale.
        prevShootTime = Time.realtimeSinceStartup;

        bullet--;

        // Each pellet gets its own random offset inside a cone accuracyAngle wide centred on
        // angle; with 10 degrees, a value of 0.3 gives 3 - 5 = -2 degrees.
        for (int i = 0; i < pellet; i++)
        {
            float deltaAngleProportion = Random.value; //0.0 to 1.0
            float currentDeltaAngle = deltaAngleProportion * accuracyAngle;
            float fromMidAngle = currentDeltaAngle - accuracyAngle / 2;
            Quaternion fromMidAngleQuat = Quaternion.AngleAxis(fromMidAngle, Vector3.forward);

            GameObject newBullet = Instantiate(bulletPrefab, muzzlePosition, Quaternion.AngleAxis(angle, Vector3.forward) * fromMidAngleQuat);
            BulletNew bulletNewComponent = newBullet.GetComponent<BulletNew>();
            bulletNewComponent.damage = damage;
            bulletNewComponent.speed = muzzleSpeed;
            bulletNewComponent.hasAuthority = hasAuthority;
            bulletNewComponent.damageMask = damageMask;
            bulletNewComponent.shooter = shooter;
        }

        muzzleFlash.Play();
    }

    public void shoot (bool hasAuthority, LayerMask damageMask)
    {
        // Bullets from a gun with no user get a null shooter and therefore never deal damage.
        GameObject shooter = user != null ? user.gameObject : null;
        spawnBullet(muzzleTransform.position, transform.rotation.eulerAngles.z, hasAuthority, damageMask, shooter);
    }

    public Vector2 getMuzzle ()
    {
        return  muzzleTransform.position;
    }

    public float getAngle ()
    {
        return transform.rotation.eulerAngles.z;
    }
}
