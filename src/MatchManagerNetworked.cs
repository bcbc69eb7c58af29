/*
 * Runs match set-up on the server and shares lobby state with clients through SyncVars. Each frame
 * the server copies player count, minimum players and countdown from LobbyManager into those
 * SyncVars. When the play scene loads, the server creates one spectator for itself and spawns
 * enough human and robot NPCs to fill each faction's quota beside the players. Returning to the
 * lobby scene destroys that spectator.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class MatchManagerNetworked : NetworkBehaviour {

    public static MatchManagerNetworked singleton;


    [Header("Lobby")]
    [SyncVar]
    public float lobbyCountDownRemain = 0f;
    [SyncVar]
    public int numPlayersConnected = 0;
    [SyncVar]
    public int minimumPlayersToStart = 3;

    [Header("Game")]
    [SyncVar]
    public int humanCount = 10;
    [SyncVar]
    public int robotCount = 10;
    [SyncVar]
    public int zombieCount = 10;

    GameObject serverMapSpectator = null;

    /// <summary>
    /// The first instance to wake becomes singleton, and a later one destroys its own GameObject;
    /// the kept one survives scene loads through DontDestroyOnLoad.
    /// </summary>
    void Awake() {
        if (singleton == null) {
            singleton = this;
        } else if (singleton != this) {
            Destroy(gameObject);
        }
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        // keep record on control status variables
        if (isServer) { // server only control these vars
                        // convey controller's vars to sync vars
            numPlayersConnected = LobbyManager.l_singleton.numPlayers;
            minimumPlayersToStart = LobbyManager.l_singleton.minPlayers;
            lobbyCountDownRemain = LobbyManager.l_singleton.countDownRemain;
        }
    }

    private void OnLevelWasLoaded(int level) {
        if (!isServer) {
        } else if (SceneManager.GetActiveScene().name == LobbyManager.l_singleton.playScene) { //if game scene started, client should load some map there
            
            // spawn spectator
            if (serverMapSpectator == null) {   
                // Falls back to the world origin when the map has no spectator spawn points. The
                // spectator is only instantiated, not passed to NetworkServer.Spawn, so it exists
                // on the server alone.
                Vector3 spawnPos = SpawnPointManager.hasSpawnPoints(Faction.Spectator)?SpawnPointManager.getRandomPosition_Spectator():Vector3.zero;

                serverMapSpectator = Instantiate(LobbyManager.l_singleton.prefabSpectator, spawnPos, Quaternion.identity);
            }

            // NPCs fill the gap between a faction's quota and its players: humanCount 10 with 3
            // human players gives 7 NPCs, and with 12 players Mathf.Max clamps the count to 0
            // instead of -2.
            int numNPC_Human = Mathf.Max(0,humanCount - LobbyManager.l_singleton.getNumPlayerFaction(Faction.Human));
            int numNPC_Robot = Mathf.Max(0,robotCount - LobbyManager.l_singleton.getNumPlayerFaction(Faction.Robot));

            for (int i = 0; i < numNPC_Human; i++) {
                Vector2 spawnPos = SpawnPointManager.hasSpawnPoints(Faction.Human)?SpawnPointManager.getRandomPosition_Human():Vector3.zero;
                NetworkServer.Spawn(Instantiate(LobbyManager.l_singleton.npcPrefabHuman, spawnPos, Quaternion.identity));
                
            }

            for (int i = 0; i < numNPC_Robot; i++) {
                Vector2 spawnPos = SpawnPointManager.hasSpawnPoints(Faction.Robot)?SpawnPointManager.getRandomPosition_Robot():Vector3.zero;
                NetworkServer.Spawn(Instantiate(LobbyManager.l_singleton.npcPrefabRobot, spawnPos, Quaternion.identity));

            }

        } else if (SceneManager.GetActiveScene().name == LobbyManager.l_singleton.lobbyScene) {    // destroy spectator when back to lobby scene
            if(serverMapSpectator != null) {
                Destroy(serverMapSpectator);
                serverMapSpectator = null;
            }
        }
    }
}
