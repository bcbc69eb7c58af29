/*
 * Drives the lobby, match and play scenes on a server or host and checks what each scene change
 * creates and clears. serverLobby connects one ready player per faction given and returns the
 * lobby singleton; hostPlayer loads the play scene as a host and makes its single player the local
 * one. npcX lists the x positions of NPC clones by prefab name. Across these tests the counts fit
 * three human and two robot places per match, each filled by a player or else by an NPC.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchTests : HostTest
{
    // A dedicated server in the lobby, with ready players of these factions.
    static LobbyManager serverLobby(params Faction[] factions)
    {
        Host.isServer = true;
        Game.setUp();
        Host.load("Lobby");
        foreach (Faction faction in factions) { Game.connect(faction); }
        return LobbyManager.l_singleton;
    }

    // A host in the play scene, with its player as the local one.
    static SnapShotNetSync hostPlayer()
    {
        Host.isServer = Host.isClient = true;
        Game.setUp();
        Host.load("Play");
        // Single throws unless the play scene holds exactly one player.
        SnapShotNetSync player = Object.FindObjectsOfType<SnapShotNetSync>().Single();
        Host.setLocalPlayer(player.gameObject, true);
        return player;
    }

    static float[] npcX(string name)
    {
        // Clones carry the "(Clone)" suffix, so only instantiated NPCs of that prefab match.
        return Object.FindObjectsOfType<NPCControlNetView>().Where(n => n.name == name + "(Clone)").Select(n => n.transform.position.x).ToArray();
    }

    static SpectatorControl[] spectators() { return Object.FindObjectsOfType<SpectatorControl>(); }

    static string scene() { return SceneManager.GetActiveScene().name; }

    [Fact]
    public void serverDamagePublishesHealthThenKillsIntoSpectator()
    {
        SnapShotNetSync player = hostPlayer();
        player.transform.position = new Vector3(2, 1);
        Host.frame();
        // 40 damage from 100 shows as 60 in float entry 5 after the next frame.
        player.GetComponent<HealthNetSync>().damage(40, null);
        Host.frame();
        Assert.Equal(60, player.sendBuf_snapShot_f[5]);
        // The remaining 60 kills the player: its object is destroyed, so Unity's == null holds,
        // and one spectator appears where it stood.
        player.GetComponent<HealthNetSync>().damage(60, null);
        Host.frame();
        Assert.True(player == null);
        Assert.Equal(new Vector3(2, 1), spectators().Single().transform.position);
    }

    [Fact]
    public void matchCopiesLobbyThenFillsFactionsWithNpcsAtSpawnPoints()
    {
        serverLobby(Faction.Human, Faction.Robot);
        MatchManagerNetworked match = MatchManagerNetworked.singleton;
        Host.frame(0.5f);
        // Two players meet the minimum of 2, and the countdown, which starts at 3, has run for 0.5
        // s.
        Assert.Equal((2, 2, 2.5f), (match.numPlayersConnected, match.minimumPlayersToStart, match.lobbyCountDownRemain));
        Host.load("Play");
        // One spectator at (0, -3); humans get two NPCs at x -8 and robots one at x 8, each one
        // fewer than its places because each faction has a player.
        Assert.Equal(new Vector3(0, -3), spectators().Single().transform.position);
        Assert.Equal(new[] { -8f, -8f }, npcX("npc human"));
        Assert.Equal(new[] { 8f }, npcX("npc robot"));
        // Going back to the lobby removes the spectator.
        Host.load("Lobby");
        Assert.Empty(spectators());
    }

    [Fact]
    public void readyLobbyCountsDownToPlayThenReturnsToLobby()
    {
        LobbyManager lobby = serverLobby(Faction.Human, Faction.Human, Faction.Robot);
        // Two seconds of countdown leave 1 s, still in the lobby, with two human players counted.
        Host.frames(2, 1f);
        Assert.Equal((1f, "Lobby", 2), (lobby.countDownRemain, scene(), lobby.getNumPlayerFaction(Faction.Human)));
        // The last second runs out and the play scene loads.
        Host.frame(1f);
        Assert.Equal("Play", scene());
        // sv_ReturnLobby loads the lobby scene at once, with no frame in between.
        new GameObject("menu").AddComponent<ServerReturnLobby>().sv_ReturnLobby();
        Assert.Equal("Lobby", scene());
    }

    [Fact]
    public void factionOutnumberingItsCountGetsNoNpc()
    {
        // Four humans exceed the three human places, so humans get no NPC rather than a negative
        // count, and robots still get both.
        serverLobby(Faction.Human, Faction.Human, Faction.Human, Faction.Human);
        Host.frame();
        Host.load("Play");
        Assert.Empty(npcX("npc human"));
        Assert.Equal(2, npcX("npc robot").Length);
    }

    [Fact]
    public void factionWithoutSpawnPointsSpawnsAtOrigin()
    {
        LobbyManager lobby = serverLobby();
        // A map whose spawn point manager has one human point at (5, 5) and no robot points.
        Host.addScene("Map", () =>
        {
            Transform point = new GameObject("point").transform;
            point.position = new Vector3(5, 5);
            Host.set(new GameObject("spawn points").AddComponent<SpawnPointManager>(), "spawnPoints_Human", new[] { point });
        });
        Host.addScene("Bare", () => {});
        lobby.playScene = "Map";
        Host.load("Map");
        // With no players, the spectator starts at the origin.
        Assert.Equal(Vector3.zero, spectators().Single().transform.position);
        // All three human NPCs share the one point; robots, with none, go to the origin.
        Assert.Equal(new[] { 5f, 5f, 5f }, npcX("npc human"));
        Assert.Equal(new[] { 0f, 0f }, npcX("npc robot"));
        // A map without a spawn point manager.
        lobby.playScene = "Bare";
        Host.load("Bare");
        Assert.Equal(new[] { 0f, 0f, 0f }, npcX("npc human"));
    }

    [Fact]
    public void lobbySceneAtAnyBuildIndexClearsTheSpectator()
    {
        LobbyManager lobby = serverLobby();
        Host.load("Play");
        Host.addScene("Second Lobby", () => {});
        // The lobby scene is set by name, so a lobby added as a new scene still clears the
        // spectator when it loads.
        lobby.lobbyScene = "Second Lobby";
        Host.load("Second Lobby");
        Assert.Empty(spectators());
    }

    [Fact]
    public void secondMatchManagerDestroysItself()
    {
        serverLobby();
        MatchManagerNetworked match = MatchManagerNetworked.singleton;
        // Reloading the lobby leaves only the first manager, which is still the singleton.
        Host.load("Lobby");
        Host.frame();
        Assert.Same(match, Object.FindObjectsOfType<MatchManagerNetworked>().Single());
    }

    [Fact]
    public void quittingLeavesNoSpectator()
    {
        hostPlayer();
        Host.frame();
        // After Host.quit not even a Transform remains.
        Host.quit();
        // Nothing is left: no spectator, nor any part of one.
        Assert.Empty(Object.FindObjectsOfType<Transform>());
    }
}
