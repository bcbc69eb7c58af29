using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's lobby: once every lobby player is ready it counts down, then loads the play scene.
/// </summary>
public class LobbyManager : NetworkLobbyManager {

    public static LobbyManager l_singleton;

    [Header("Match")]
    public GameObject prefabSpectator;
    public GameObject npcPrefabHuman;
    public GameObject npcPrefabRobot;

    [Header("Count Down")]
    [SerializeField] float countDownTime = 5f;
    public float countDownRemain = 0f;
    bool countingDown = false;

    void Awake() {
        // A later copy is destroyed as the network manager outlives scene loads, so the first stays.
        if (l_singleton == null) {
            l_singleton = this;
        }
    }

    public override void OnLobbyServerPlayersReady() {
        countDownRemain = countDownTime;
        countingDown = true;
    }

    void Update() {
        if (countingDown) {
            countDownRemain -= Time.deltaTime;
            if (countDownRemain <= 0f) {
                countDownRemain = 0f;
                countingDown = false;
                ServerChangeScene(playScene);
            }
        }
    }

    public int getNumPlayerFaction(Faction faction) {
        int num = 0;
        foreach (NetworkLobbyPlayer player in lobbySlots) {
            if (player != null && player.GetComponent<TeamDisposition>().faction == faction) {
                num++;
            }
        }
        return num;
    }
}
