/*
 * Keeps health in step through the SnapShotNetSync float buffers. On the server, Update writes
 * health into the send buffer and destroys the networked object once health falls to zero or
 * below. On other peers, Update overwrites health from the receive buffer. damage only lowers the
 * local field, so on a client its effect lasts only until the next overwrite.
 */
using UnityEngine;
using UnityEngine.Networking;

public class HealthNetSync : MonoBehaviour {
    [SerializeField]
    private float health = 100f;

    [SerializeField]
    private float maxHealth = 100f;

    [SerializeField]
    [Tooltip("When this player dies, it turns to spectator")]
    private GameObject spectatorPrefab;

    private SnapShotNetSync netSync;



    #region Mono Callback
    // Use this for initialization
    void Start () {
        netSync = GetComponent<SnapShotNetSync>();
        netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Health] = health;

        isLocalPlayerOnDestroy = netSync.isLocalPlayer;
    }
	
	// Update is called once per frame
	void Update () {
        if (!netSync.isServer) {
            health = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Health];
        } else {
            //if server
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Health] = health;
            if (health <= 0) {
                NetworkServer.Destroy(gameObject);
            }
        }
    }

    private bool isLocalPlayerOnDestroy = false;
    private bool quitting = false;
    private void OnApplicationQuit() {
        quitting = true;
    }



    /// <summary>
    /// A spectator appears only for the local player's object, and not during application quit,
    /// which OnApplicationQuit flags before objects are torn down.
    /// </summary>
    private void OnDestroy() {
        //if this one destroys because of player death by command
        if(isLocalPlayerOnDestroy && !quitting) {
            Instantiate(spectatorPrefab, transform.position, Quaternion.identity);
        }
    }
    #endregion


    public void damage(float dmg, GameObject shooter) {
        health -= dmg;
    }
}
