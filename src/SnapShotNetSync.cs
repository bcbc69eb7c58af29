/*
 * Holds the send and receive buffers that every sync component reads and writes by index, and
 * moves them over the network. The local player sends its send buffers to the server at a limited
 * rate, and the server copies them into its receive buffers. The server broadcasts its own send
 * buffers to all clients at its rate, or at once after a client command. Clients overwrite their
 * receive buffers from the broadcast, and the local player works out round-trip latency from a
 * timestamp the server echoes back.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Assertions;

[RequireComponent(typeof(NetworkIdentity))]
public partial class SnapShotNetSync : SnapShotBase
{
    [Header("Send Buffer")]
    public bool[] sendBuf_snapShot_b;
    public short[] sendBuf_snapShot_s;
    public float[] sendBuf_snapShot_f;
    public GameObject[] sendBuf_snapShot_go;

    [Header("Receive Buffer")]
    public bool[] receiveBuf_snapShot_b;
    public short[] receiveBuf_snapShot_s;
    public float[] receiveBuf_snapShot_f;
    public GameObject[] receiveBuf_snapShot_go;
    [HideInInspector] public bool quickRelayClientCommands = false;

    [SerializeField] float latency = 0.0f;
    public bool isNPC = false;
    public bool isServerNPC { get { return isServer && isNPC; } }

    public float getLatency() {
        return latency;
    }
    
    void Awake() {
        // Lengths of the four buffer kinds; the index enums and fixed indexes used by other
        // components must stay below these.
        const int b_size = 6;
        const int s_size = 9;
        const int f_size = 13;
        const int go_size = 6;

        sendBuf_snapShot_b = new bool[b_size];
        sendBuf_snapShot_s = new short[s_size];
        sendBuf_snapShot_f = new float[f_size];
        sendBuf_snapShot_go = new GameObject[go_size];

        receiveBuf_snapShot_b = new bool[b_size];
        receiveBuf_snapShot_s = new short[s_size];
        receiveBuf_snapShot_f = new float[f_size];
        receiveBuf_snapShot_go = new GameObject[go_size];

        receiveBuf_snapShot_b[3] = false;
    }

    void Update() {
        if(isLocalPlayer && isSendCoolDownExpired) {
            // Float slot 4 stamps the send time; the server echoes it back so the returning
            // broadcast can be timed.
            sendBuf_snapShot_f[4] = Time.realtimeSinceStartup;
            CallCmd_SendSnapShot(sendBuf_snapShot_b, sendBuf_snapShot_s, sendBuf_snapShot_f, sendBuf_snapShot_go);
            markSendTime();
        }

        if(isServer) {
            sendBuf_snapShot_b[(int)eSnapShot_bool.ServerBatchMode] = Application.isBatchMode;
        }

        // A client command sets quickRelayClientCommands, so the server rebroadcasts the fresh
        // data at once instead of waiting out the cooldown.
        if(isServer && (isBroadcastCoolDownExpired || quickRelayClientCommands)) {
            CallRpc_BroadcastSnapShot(sendBuf_snapShot_b, sendBuf_snapShot_s, sendBuf_snapShot_f, sendBuf_snapShot_go);
            markBroadcastTime();
            quickRelayClientCommands = false;
        }
    }

    public bool willSendLocalSnapShot() { return isLocalPlayer && isSendCoolDownExpired; }

    // --------------------
    // ---- Networking ----
    // --------------------

    [Command(channel=5)]
    public void Cmd_SendSnapShot(bool[] new_snapShot_b, short[] new_snapShot_s, float[] new_snapShot_f, GameObject[] new_snapShot_go) {
        copyIntoBuffer(new_snapShot_b, receiveBuf_snapShot_b);
        copyIntoBuffer(new_snapShot_s, receiveBuf_snapShot_s);
        copyIntoBuffer(new_snapShot_f, receiveBuf_snapShot_f);
        copyIntoBuffer(new_snapShot_go, receiveBuf_snapShot_go);

        // Copies the client's timestamp into the server's outgoing buffer so Rpc_BroadcastSnapShot
        // can measure the round trip.
        sendBuf_snapShot_f[4] = receiveBuf_snapShot_f[4];

        quickRelayClientCommands = true;
    }


    static void copyIntoBuffer<T>(T[] source, T[] target) {
        // A null array leaves the receive buffer unchanged, and only the shorter of the two
        // lengths is copied, so a mismatched array neither throws nor resizes.
        if(source == null) {
            return;
        }
        System.Array.Copy(source, target, Mathf.Min(source.Length, target.Length));
    }

    [ClientRpc(channel=5)]
    public void Rpc_BroadcastSnapShot(bool[] new_snapShot_b, short[] new_snapShot_s, float[] new_snapShot_f, GameObject[] new_snapShot_go) {
        // Unlike copyIntoBuffer, this needs each incoming array to be at least as long as the
        // matching receive buffer.
        System.Array.Copy(new_snapShot_b, receiveBuf_snapShot_b, receiveBuf_snapShot_b.Length);
        System.Array.Copy(new_snapShot_s, receiveBuf_snapShot_s, receiveBuf_snapShot_s.Length);
        System.Array.Copy(new_snapShot_f, receiveBuf_snapShot_f, receiveBuf_snapShot_f.Length);
        System.Array.Copy(new_snapShot_go, receiveBuf_snapShot_go, receiveBuf_snapShot_go.Length);

        if(isLocalPlayer) {
            // Round trip in milliseconds: a command stamped at 10.00 whose echo arrives at 10.12
            // gives 120.
            latency = (Time.realtimeSinceStartup - receiveBuf_snapShot_f[4])*1000.0f;
        }
    }

    // ---------------------
    // ---- Setting GUI ----
    // ---------------------

    [Header("Debug")]
    public bool debugCharacterTableOn = false;

}
