/*
 * Builds every prefab in code and registers the Lobby and Play scene builders with Host, as prefab
 * and scene files would. setUp must run once before any Host.load, because the builders read the
 * prefabs from its static fields, and a builder runs only when Host loads its scene. The spectator
 * prefab is built before the characters because Host.set copies the value spectatorPrefab holds at
 * that moment into each HealthNetSync. connect then adds ready lobby players, and
 * LobbyManager.getNumPlayerFaction counts their TeamDisposition faction.
 */
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// What Unity's prefab and scene files would hold: the prefabs, and the lobby and play scenes in
/// build order.
/// </summary>
public static class Game
{
    /// <summary>
    /// The masks below shift 1 by these numbers, so the gun mask is 1 &lt;&lt; 9 = 512 and the
    /// terrain mask 1 &lt;&lt; 10 = 1024.
    /// </summary>
    public const int playerLayer = 8, gunLayer = 9, terrainLayer = 10;
    public static GameObject spectatorPrefab, playerPrefab, gunPrefab, nodePrefab, npcPrefabHuman, npcPrefabRobot;

    public static void setUp()
    {
        spectatorPrefab = Host.prefab("spectator");
        spectatorPrefab.AddComponent<Rigidbody2D>().drag = 5;
        // Host.set looks fields up by name, private serialized ones included, and First throws if
        // the component has no field of that name.
        Host.set(spectatorPrefab.AddComponent<SpectatorControl>(), "keyUp", KeyCode.W, "keyDown", KeyCode.S, "keyRight", KeyCode.D, "keyLeft", KeyCode.A);

        // Players are built with npc false, so character() gives them no MovementNetSync; it is
        // added here with the WASD keys instead.
        playerPrefab = character("player", false);
        Host.set(playerPrefab.AddComponent<MovementNetSync>(), "keyUp", KeyCode.W, "keyDown", KeyCode.S, "keyRight", KeyCode.D, "keyLeft", KeyCode.A);
        playerPrefab.AddComponent<ServerTimeNetSync>();
        playerPrefab.AddComponent<PlayerControlNetSync>();
        // The pickup mask is 512, the gun layer only, and the slot parent is the player prefab's
        // own transform.
        Host.set(playerPrefab.AddComponent<InventoryEquipmentNetSync>(), "keyUse", KeyCode.E, "keyDrop", KeyCode.G,
            "pickupLayerMask", (LayerMask)(1 << gunLayer), "keyNum1", KeyCode.Alpha1, "keyNum2", KeyCode.Alpha2,
            "keyNum3", KeyCode.Alpha3, "keyNum4", KeyCode.Alpha4, "slotParentTransform", playerPrefab.transform);

        npcPrefabHuman = character("npc human", true);
        npcPrefabRobot = character("npc robot", true);

        // The bullet and the muzzle flash are never placed in a scene here; only GunNew holds
        // them, as prefab references.
        GameObject bullet = Host.prefab("bullet");
        Host.set(bullet.AddComponent<BulletNew>(), "wallMask", (LayerMask)(1 << terrainLayer));
        GameObject muzzleFlash = Host.prefab("muzzle flash");
        muzzleFlash.AddComponent<ParticleSystem>();
        gunPrefab = Host.prefab("gun");
        gunPrefab.layer = gunLayer;
        gunPrefab.AddComponent<NetworkTransform>();
        gunPrefab.AddComponent<Attachment>();
        gunPrefab.AddComponent<BoxCollider2D>();
        // Given a parent, Host.prefab builds a child of the gun rather than a separate prefab, so
        // the renderer and muzzle are part of the gun's hierarchy.
        Host.prefab("renderer", gunPrefab.transform).AddComponent<SpriteRenderer>();
        Transform muzzle = Host.prefab("muzzle", gunPrefab.transform).transform;
        // Local to the gun, so the muzzle sits one unit out along the gun's rotated x axis.
        muzzle.localPosition = new Vector3(1, 0, 0);
        Host.set(gunPrefab.AddComponent<GunNew>(), "bulletPrefab", bullet, "muzzleFlashPrefab", muzzleFlash, "muzzleTransform", muzzle);

        nodePrefab = Host.prefab("node");
        nodePrefab.AddComponent<Node>();

        // The call order is the build order: Lobby gets index 0 and Play index 1, the numbers
        // OnLevelWasLoaded receives.
        Host.addScene("Lobby", buildLobby);
        Host.addScene("Play", buildPlay);
    }

    // A networked character: a player's, or an NPC the server moves.
    static GameObject character(string name, bool npc)
    {
        GameObject character = Host.prefab(name);
        character.layer = playerLayer;
        // isNPC is the flag Program uses to pick the client's player out from the NPCs.
        character.AddComponent<SnapShotNetSync>().isNPC = npc;
        character.AddComponent<Rigidbody2D>().drag = 10;
        character.AddComponent<BoxCollider2D>();
        // Copies spectatorPrefab as it is now, so it must already be built, as setUp does.
        Host.set(character.AddComponent<HealthNetSync>(), "spectatorPrefab", spectatorPrefab);
        // NPCs get a MovementNetSync with no keys set and an NPC controller, in place of a
        // player's input components.
        if (npc)
        {
            character.AddComponent<MovementNetSync>();
            character.AddComponent<NPCControlNetView>();
        }
        return character;
    }

    static void buildLobby()
    {
        LobbyManager lobby = new GameObject("lobby manager").AddComponent<LobbyManager>();
        lobby.lobbyScene = "Lobby";
        lobby.playScene = "Play";
        lobby.minPlayers = 2;
        lobby.prefabSpectator = spectatorPrefab;
        lobby.npcPrefabHuman = npcPrefabHuman;
        lobby.npcPrefabRobot = npcPrefabRobot;
        // countDownTime is private and serialized, so it is set through Host.set; 3 s is about 180
        // frames at Host.frame's default step of 1/60 s.
        Host.set(lobby, "countDownTime", 3f);

        MatchManagerNetworked match = new GameObject("match manager").AddComponent<MatchManagerNetworked>();
        match.humanCount = 3;
        match.robotCount = 2;
    }

    static void buildPlay()
    {
        // At z = -10 the camera sits behind the 2D scene, which lies at z = 0.
        new GameObject("camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        // The collider is centred on the position, so this wall spans x -4 to 4 and y 3.5 to 4.5,
        // and the next spans x -5.5 to -4.5 and y -3 to 1.
        wall(new Vector3(0, 4), new Vector2(8, 1));
        wall(new Vector3(-5, -1), new Vector2(1, 4));

        // Humans spawn on the left at x = -8 and robots on the right at x = 8, two points each;
        // spectators have the single point (0, -3).
        Host.set(new GameObject("spawn points").AddComponent<SpawnPointManager>(),
            "spawnPoints_Spectator", new[] { point(0, -3) },
            "spawnPoints_Human", new[] { point(-8, -3), point(-8, 3) },
            "spawnPoints_Robot", new[] { point(8, -3), point(8, 3) });
        new GameObject("path finder").AddComponent<PathFind>();
        // The node generator gets the terrain mask 1024, the layer the walls are on.
        Host.set(new GameObject("node generator").AddComponent<Node_Generator>(), "prefabNode", nodePrefab, "terrainMask", (LayerMask)(1 << terrainLayer));

        // The gun lies at (3, 0), the spot Program walks the player to.
        Object.Instantiate(gunPrefab, new Vector3(3, 0), Quaternion.identity);
        // The player of the client that is connected.
        Object.Instantiate(playerPrefab, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Size is full width and height, not half extents.
    /// </summary>
    public static BoxCollider2D wall(Vector3 position, Vector2 size)
    {
        GameObject wall = new GameObject("wall");
        wall.layer = terrainLayer;
        wall.transform.position = position;
        BoxCollider2D box = wall.AddComponent<BoxCollider2D>();
        box.size = size;
        return box;
    }

    static Transform point(float x, float y)
    {
        Transform point = new GameObject("spawn point").transform;
        point.position = new Vector3(x, y);
        return point;
    }

    // A client joins the lobby and says it is ready.
    public static NetworkLobbyPlayer connect(Faction faction)
    {
        GameObject player = new GameObject("lobby player");
        player.AddComponent<TeamDisposition>().faction = faction;
        NetworkLobbyPlayer lobbyPlayer = player.AddComponent<NetworkLobbyPlayer>();
        lobbyPlayer.readyToBegin = true;
        // Each call adds one ready player and bumps Host.numPlayers, so two calls give 2.
        Host.numPlayers++;
        return lobbyPlayer;
    }
}
