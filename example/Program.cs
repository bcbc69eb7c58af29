/*
 * Runs the example end to end on a dedicated server. It resets Host, builds the game, fills the
 * lobby with one human and one robot player, and steps frames until the lobby's countdown has
 * switched to Play. It then prints where things spawned and builds the path nodes. Next it feeds
 * sixty snapshots to the player's command body, one per frame, and prints what the server would
 * relay back.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Sets the game going as a dedicated server with one client, whose commands it delivers as the
/// network would, and prints what the game's code made of them.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Host.reset();
        // isClient stays false, so Application.isBatchMode reads true, which is shown later in the
        // ServerBatchMode slot.
        Host.isServer = true;
        Game.setUp();
        Host.load("Lobby");
        Game.connect(Faction.Human);
        Game.connect(Faction.Robot);
        Console.WriteLine("lobby: 2 players ready");

        // The scene change is asked for during a frame and loads at the end of that frame, so this
        // loop stops right after the load.
        while (SceneManager.GetActiveScene().name != "Play")
        {
            Host.frame();
        }
        // One more frame, so the new scene's scripts get Start and a first Update.
        Host.frame();
        MatchManagerNetworked match = MatchManagerNetworked.singleton;
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name} loaded after {Time.time:0.00} s; match: {match.numPlayersConnected} players, minimum {match.minimumPlayersToStart}");
        Console.WriteLine($"spectator at {Object.FindObjectsOfType<SpectatorControl>().Single().transform.position}");
        foreach (var npcs in Object.FindObjectsOfType<NPCControlNetView>().GroupBy(n => n.name))
        {
            Console.WriteLine($"{npcs.Count()} x {npcs.Key} at {string.Join(" ", npcs.Select(n => (Vector2)n.transform.position))}");
        }

        Node_Generator generator = Object.FindObjectsOfType<Node_Generator>().Single();
        generator.generateNodesInFrame();
        generator.connectNodesInWorkSpace();
        Console.WriteLine($"{Object.FindObjectsOfType<Node>().Length} path nodes");

        SnapShotNetSync player = Object.FindObjectsOfType<SnapShotNetSync>().Single(s => !s.isNPC);
        var b = new bool[6];
        var s = new short[9];
        var f = new float[13];
        var go = new GameObject[6];
        // Slot 4 is Inventory_ActiveSlotIndex in eSnapShot_short, set here to 1.
        s[4] = 1;
        // The client walks its player to the gun, then presses its use key.
        for (int i = 1; i <= 60; i++)
        {
            // Movement_Pos_X climbs 0.1 per frame and holds at 3 from frame 30: i = 15 gives 1.5,
            // i = 45 gives 3, the gun's x.
            f[6] = 3f * Mathf.Min(i, 30) / 30;
            f[4] = f[3] = Time.realtimeSinceStartup;
            // Key_Use is held for frames 51 to 60, after the player has stood at the gun for
            // twenty frames.
            b[2] = i > 50;
            // Runs the command body directly, as the server does on receipt, not through
            // CallCmd_SendSnapShot.
            player.Cmd_SendSnapShot(b, s, f, go);
            Host.frame();
        }
        Console.WriteLine($"client's player on the server at {(Vector2)player.transform.position}, relayed as ({player.sendBuf_snapShot_f[6]:0.00}, {player.sendBuf_snapShot_f[7]:0.00})");
        GameObject gun = player.GetComponent<InventoryEquipmentNetSync>().getActiveSlot();
        Console.WriteLine($"active slot holds {gun}, at {(Vector2)gun.transform.position}, bullets {player.sendBuf_snapShot_s[5]}");
        Console.WriteLine($"server time {player.sendBuf_snapShot_f[2]:0.00}, batch mode {player.sendBuf_snapShot_b[1]}, {UnityEngine.Networking.NetworkTransport.GetOutgoingFullBytesCount()} bytes sent");
    }
}
