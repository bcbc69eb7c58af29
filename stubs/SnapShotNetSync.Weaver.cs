// Stand-in for what Unity's network weaver generates from SnapShotNetSync's [Command] and
// [ClientRpc] methods: the calls that send them. The other end of a message is the host's.
using UnityEngine;
using UnityEngine.Networking;

public partial class SnapShotNetSync
{
    // Runs the command at once where this process is the server; otherwise sends it.
    public void CallCmd_SendSnapShot(bool[] b, short[] s, float[] f, GameObject[] go) {
        if (isServer) {
            Cmd_SendSnapShot(b, s, f, go);
        } else {
            NetworkTransport.send(messageSize(b, s, f, go));
        }
    }

    // Sends to the clients, and runs here too where this process is also a client.
    public void CallRpc_BroadcastSnapShot(bool[] b, short[] s, float[] f, GameObject[] go) {
        NetworkTransport.send(messageSize(b, s, f, go));
        if (isClient) {
            Rpc_BroadcastSnapShot(b, s, f, go);
        }
    }

    // A header, then a byte a bool, two a short, four a float and a network id a game object.
    static int messageSize(bool[] b, short[] s, float[] f, GameObject[] go) {
        return 8 + b.Length + 2 * s.Length + 4 * f.Length + 4 * go.Length;
    }
}
