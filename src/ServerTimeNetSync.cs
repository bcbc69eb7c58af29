/*
 * Estimates server time on clients and measures latency from it. The server stamps its clock into
 * the snapshot; each client restarts its estimate from that stamp when it changes, advances it by
 * frame time in between, and sends the estimate back.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ServerTimeNetSync : NetworkBehaviour
{

    [SerializeField]
    [Header("Server Time")]
    float _syncL_serverTime_predicted = 0.0f;
    [SerializeField] float latency = 0.0f;

    float serverTime_snapShot_prev = 0.0f;

    SnapShotNetSync netSync;

    void Awake() {
        netSync = GetComponent<SnapShotNetSync>();
    }

    void Update()
    {
        if(isLocalPlayer) {
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.LocalPlayerTime] = Time.realtimeSinceStartup;
        }

        if(isServer) {
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.ServerTime] = Time.realtimeSinceStartup;
        }
        else {
            float new_serverTime = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.ServerTime];
            // A new stamp resets the estimate; an unchanged one keeps the running value, which
            // then grows by deltaTime below.
            _syncL_serverTime_predicted = (new_serverTime!=serverTime_snapShot_prev) ? new_serverTime : _syncL_serverTime_predicted;
            serverTime_snapShot_prev = new_serverTime;
            _syncL_serverTime_predicted += Time.deltaTime;

            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Time_ServerTimePredictedByClient] = _syncL_serverTime_predicted;

            // Milliseconds between the latest server stamp and the estimate value carried in the
            // same broadcast.
            latency = (netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.ServerTime] - netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Time_ServerTimePredictedByClient])*1000.0f;
        }
    }
}
