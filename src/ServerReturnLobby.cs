/*
 * Forwards a call to the lobby manager singleton to return the server to the lobby.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ServerReturnLobby : MonoBehaviour
{
    public void sv_ReturnLobby ()
    {
        LobbyManager.l_singleton.ServerReturnToLobby();
    }
}
