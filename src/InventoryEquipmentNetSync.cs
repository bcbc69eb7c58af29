/*
 * Keeps a four-slot weapon inventory in step between clients and the server through the shared
 * SnapShotNetSync buffers. Each frame Update writes the owner's keys into the send buffers and
 * lets the server act on the relayed use and drop requests. Slot contents then move one way only:
 * the server writes its slots and each gun's bullet count out, and every other copy overwrites its
 * slots from the last broadcast. The active slot index follows the same pattern, and the read
 * methods below report on whatever the slots hold after that frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.Assertions;

public class InventoryEquipmentNetSync : MonoBehaviour
{
    [Header("Use")]
    [SerializeField] KeyCode keyUse;
    [SerializeField] KeyCode keyDrop;
    [SerializeField] LayerMask pickupLayerMask;
    /// <summary>
    /// Radius in world units of the circle searched around this object for a pickup when the use
    /// key is pressed.
    /// </summary>
    const float PICKUP_RADIUS = 2.0f;

    [SerializeField]
    [Header("Inventory")]
    KeyCode keyNum1;
    [SerializeField] KeyCode keyNum2;
    [SerializeField] KeyCode keyNum3;
    [SerializeField] KeyCode keyNum4;

    /// <summary>
    /// One-based slot number from 1 to 4; every lookup subtracts one to index slots.
    /// </summary>
    [SerializeField] short _activeSlotIndex = 1;

    [SerializeField] List<GameObject> slots = new List<GameObject> {
        null, null, null, null
    };

    [Tooltip("Where is guns parented under? Default character base transform")]
    [SerializeField] Transform slotParentTransform;

    SnapShotNetSync netSync;
   
    void Awake() {
        // The slot code indexes 0 to 3 and the four inventory snapshot fields directly, so the
        // list must keep exactly four entries.
        Assert.IsTrue(slots.Count == 4);
        netSync = GetComponent<SnapShotNetSync>();
        if(slotParentTransform == null) {
            Debug.LogWarning("slotParentTransform is not defined, fallback to base transform");
            slotParentTransform = transform;
        }
    }

    bool prevKeyUse = false;
    float prevServerBroadcastTime = 0.0f;
    float prevLocalPlayerTime = 0.0f;
    GameObject prevActiveWeapon = null;
    float lastKeyDownDrop = 0.0f;
    void Update() {
        bool serverSent = prevServerBroadcastTime < netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.ServerTime];
        prevServerBroadcastTime = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.ServerTime];
        
        bool localPlayerSent = prevLocalPlayerTime < netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.LocalPlayerTime];
        prevLocalPlayerTime = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.LocalPlayerTime];
        
        if(netSync.hasAuthority) {
            netSync.sendBuf_snapShot_b[(int)eSnapShot_bool.Key_Use] = Input.GetKey(keyUse);
        }
        else if(netSync.isServer) {
            netSync.sendBuf_snapShot_b[(int)eSnapShot_bool.Key_Use] = netSync.receiveBuf_snapShot_b[(int)eSnapShot_bool.Key_Use];
            // Only the false-to-true change of the relayed key starts a pickup, so holding the key
            // grabs one item rather than one per frame.
            if(!prevKeyUse && netSync.receiveBuf_snapShot_b[(int)eSnapShot_bool.Key_Use]) {
                prevKeyUse = true;
                Collider2D cand = Physics2D.OverlapCircle(transform.position, PICKUP_RADIUS, pickupLayerMask);
                if(cand != null) {
                    Assert.IsNotNull(cand.GetComponent<NetworkIdentity>());
                    // An item already held is skipped; otherwise it goes in the first empty slot,
                    // and with all four full it is not picked up.
                    if(!slots.Contains(cand.gameObject)) {
                        for(var i = 0; i < slots.Count; ++i) {
                            if(slots[i] == null) {
                                slots[i] = cand.gameObject;
                                break;
                            }
                        }
                    }
                }
            }
            prevKeyUse = netSync.receiveBuf_snapShot_b[(int)eSnapShot_bool.Key_Use];
        }


        if(netSync.isLocalPlayer) {
            if(Input.GetKeyDown(keyDrop))
                lastKeyDownDrop = Time.realtimeSinceStartup;
            // Stays true from the drop keypress until a send is stamped later than it. Example: a
            // press at 5.03 with the last send at 5.00 gives true, and once a send is stamped 5.10
            // it reads false again.
            netSync.sendBuf_snapShot_b[5] = netSync.getLastSendTime() < lastKeyDownDrop;
        }
        else if(netSync.isServer) {
            if(netSync.receiveBuf_snapShot_b[5]) {
                // Cleared on receipt so one request empties the active slot only once, until a
                // later received snapshot sets it again.
                netSync.receiveBuf_snapShot_b[5] = false;
                slots[_activeSlotIndex-1] = null;
            }
        }

        if(!netSync.isServer) {
            slots[0] = netSync.receiveBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot1];
            slots[1] = netSync.receiveBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot2];
            slots[2] = netSync.receiveBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot3];
            slots[3] = netSync.receiveBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot4];
        }
        else {
            netSync.sendBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot1] = slots[0];
            netSync.sendBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot2] = slots[1];
            netSync.sendBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot3] = slots[2];
            netSync.sendBuf_snapShot_go[(int)eSnapShot_gameObject.Inventory_Slot4] = slots[3];
            
            // Short slots 5 to 8 carry each slot's bullet count, with -1 for an empty slot, for
            // getActiveBullet_localPlayer to read on the client.
            netSync.sendBuf_snapShot_s[5] = (short)(slots[0] != null ? slots[0].GetComponent<GunNew>().bullet : -1);
            netSync.sendBuf_snapShot_s[6] = (short)(slots[1] != null ? slots[1].GetComponent<GunNew>().bullet : -1);
            netSync.sendBuf_snapShot_s[7] = (short)(slots[2] != null ? slots[2].GetComponent<GunNew>().bullet : -1);
            netSync.sendBuf_snapShot_s[8] = (short)(slots[3] != null ? slots[3].GetComponent<GunNew>().bullet : -1);
        }
        
        if(netSync.hasAuthority) {
            if(Input.GetKeyDown(keyNum1)) {
                _activeSlotIndex = 1;
            }
            else if(Input.GetKeyDown(keyNum2)) {
                _activeSlotIndex = 2;
            }
            else if(Input.GetKeyDown(keyNum3)) {
                _activeSlotIndex = 3;
            }
            else if(Input.GetKeyDown(keyNum4)) {
                _activeSlotIndex = 4;
            }
        }
        else {
            // Clamping keeps the received value a valid slot number, so a zero from a buffer not
            // yet filled becomes 1.
            _activeSlotIndex = (short) Mathf.Clamp(netSync.receiveBuf_snapShot_s[(int)eSnapShot_short.Inventory_ActiveSlotIndex], 1, 4);
        }
        
        if(netSync.hasAuthority || netSync.isServer) {
            netSync.sendBuf_snapShot_s[(int)eSnapShot_short.Inventory_ActiveSlotIndex] = _activeSlotIndex;
        }

        // Runs on every copy each frame, so any gun in a slot, including one just received from
        // the server, is pointed at this inventory.
        for(var i = 0; i < slots.Count; ++i) {
            if(slots[i] != null) {
                slots[i].GetComponent<GunNew>().setUser(this);
            }
        }
    }

    public GameObject getActiveSlot() {
        return slots[_activeSlotIndex-1];
    }

    public bool isActiveSlot(GameObject item) {
        return item == slots[_activeSlotIndex-1];
    }

    public bool isOwned(GameObject item) {
        return slots.Contains(item);
    }

    public Transform getGunHolderTransform() {
        return transform;
    }

    /// <summary>
    /// Reads the bullet count the server broadcast for the active slot; returns -1 for an empty
    /// slot or when the index is outside 1 to 4.
    /// </summary>
    public int getActiveBullet_localPlayer() {
        switch(_activeSlotIndex) {
            case 1:
            return netSync.receiveBuf_snapShot_s[5];
            case 2:
            return netSync.receiveBuf_snapShot_s[6];
            case 3:
            return netSync.receiveBuf_snapShot_s[7];
            case 4:
            return netSync.receiveBuf_snapShot_s[8];
        }
        return -1;
    }
}
