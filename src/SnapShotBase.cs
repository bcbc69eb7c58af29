/*
 * Rate limiting shared by the snapshot sync components: it records when the last send and the last
 * broadcast happened and reports when each interval has passed.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Assertions;

public abstract class SnapShotBase : NetworkBehaviour
{
    // Send Frequency
    [Header("SnapShot")]
    [SerializeField] protected int sendRatePerSecond = 10;
    [SerializeField] protected int _numUpdateSent = 0;
    protected void markSendTime() { 
        ++_numUpdateSent; 
        timeLastSent = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// At 10 sends per second the interval is 0.1 s; with a rate of 0 the interval is infinite and
    /// this stays false.
    /// </summary>
    protected bool isSendCoolDownExpired{ get { return Time.realtimeSinceStartup > timeLastSent + (1.0f / sendRatePerSecond); } }

    /// <summary>
    /// Read by InventoryEquipmentNetSync to keep a drop request set until a later send.
    /// </summary>
    public float getLastSendTime() { return timeLastSent; }

    // Broadcast Frequency
    [SerializeField] int broadcastRatePerSecond = 10;
    [SerializeField] protected int _numUpdateBroadcast = 0;
    protected void markBroadcastTime() { 
        ++_numUpdateBroadcast; 
        timeLastBroadcast = Time.realtimeSinceStartup;
    }
    protected bool isBroadcastCoolDownExpired{ get { return Time.realtimeSinceStartup > timeLastBroadcast + (1.0f / broadcastRatePerSecond); } }

    protected bool snapShotDirty = false;

    float timeLastSent = 0.0f;
    float timeLastBroadcast = 0.0f;
}
