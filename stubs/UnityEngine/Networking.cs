// Stand-in for Unity's UNet networking: roles and authority as the host sets them, the lobby's
// ready check and scene changes, and a count of the bytes this process sent.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    public class NetworkIdentity : MonoBehaviour
    {
        internal bool localPlayer, authority;
    }

    [RequireComponent(typeof(NetworkIdentity))]
    public class NetworkBehaviour : MonoBehaviour
    {
        /// <summary>
        /// The role comes from the host for every object, so one that was never spawned reports it
        /// too, unlike Unity, where isServer and isClient stay false until the object is spawned.
        /// </summary>
        public bool isServer { get { return Host.isServer; } }
        public bool isClient { get { return Host.isClient; } }
        public bool isLocalPlayer { get { NetworkIdentity id = GetComponent<NetworkIdentity>(); return id != null && id.localPlayer; } }
        public bool hasAuthority { get { NetworkIdentity id = GetComponent<NetworkIdentity>(); return id != null && id.authority; } }
    }

    public class NetworkTransform : NetworkBehaviour {}

    public static class NetworkServer
    {
        // The object now exists for every client: one spawn message.
        public static void Spawn(GameObject obj) { NetworkTransport.send(16); }
        /// <summary>
        /// Destroys the object only in this process, unlike Unity, which also destroys it on every
        /// client.
        /// </summary>
        public static void Destroy(GameObject obj) { Object.Destroy(obj); }
    }

    public static class NetworkTransport
    {
        internal static int bytesSent;
        internal static void send(int bytes) { bytesSent += bytes; }
        public static int GetOutgoingFullBytesCount() { return bytesSent; }
    }

    public class NetworkManager : MonoBehaviour
    {
        public int numPlayers { get { return Host.numPlayers; } }

        // One network manager outlives scene loads; a later one goes.
        internal override void engineAwake() {
            if (FindObjectsOfType<NetworkManager>().Any(m => m != this && m.gameObject.keep)) {
                Destroy(gameObject);
            } else {
                DontDestroyOnLoad(gameObject);
            }
        }

        public void ServerChangeScene(string newSceneName) { Host.load(newSceneName); }
    }

    public class NetworkLobbyManager : NetworkManager
    {
        public int minPlayers = 1;
        public string lobbyScene = "";
        public string playScene = "";
        public NetworkLobbyPlayer[] lobbySlots = new NetworkLobbyPlayer[0];
        bool playersReady;

        public virtual void OnLobbyServerPlayersReady() { ServerChangeScene(playScene); }

        public void ServerReturnToLobby() {
            foreach (NetworkLobbyPlayer player in lobbySlots.Where(p => p != null)) { player.readyToBegin = false; }
            ServerChangeScene(lobbyScene);
        }

        // On the server, in the lobby: once every lobby player is ready and there are enough.
        internal override void engineUpdate() {
            if (!Host.isServer) { return; }
            lobbySlots = FindObjectsOfType<NetworkLobbyPlayer>();
            bool ready = SceneManager.GetActiveScene().name == lobbyScene && lobbySlots.Length >= minPlayers && lobbySlots.All(p => p.readyToBegin);
            if (ready && !playersReady) { OnLobbyServerPlayersReady(); }
            playersReady = ready;
        }
    }

    public class NetworkLobbyPlayer : NetworkBehaviour
    {
        public bool readyToBegin;

        internal override void engineAwake() { DontDestroyOnLoad(gameObject); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SyncVarAttribute : Attribute {}

    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public int channel;
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
        public int channel;
    }
}
