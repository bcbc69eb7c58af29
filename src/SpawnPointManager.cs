/*
 * Gives any code a random spawn position for a faction through static methods. These read the
 * arrays of the one instance stored by Awake, and a later instance's Awake replaces it. Only
 * hasSpawnPoints checks for a missing instance or an empty array, so callers check it first.
 */
using UnityEngine;

/// <summary>
/// Holds the spawn points of each faction placed in the map.
/// </summary>
public class SpawnPointManager : MonoBehaviour {

    [SerializeField] Transform[] spawnPoints_Spectator;
    [SerializeField] Transform[] spawnPoints_Human;
    [SerializeField] Transform[] spawnPoints_Robot;

    static SpawnPointManager singleton;

    void Awake() {
        singleton = this;
    }

    public static bool hasSpawnPoints(Faction faction) {
        return singleton != null && getSpawnPoints(faction).Length > 0;
    }

    public static Vector3 getRandomPosition_Spectator() { return getRandomPosition(Faction.Spectator); }
    public static Vector3 getRandomPosition_Human() { return getRandomPosition(Faction.Human); }
    public static Vector3 getRandomPosition_Robot() { return getRandomPosition(Faction.Robot); }

    /// <summary>
    /// Any faction other than Human or Robot gets the spectator points.
    /// </summary>
    static Transform[] getSpawnPoints(Faction faction) {
        switch (faction) {
            case Faction.Human:
            return singleton.spawnPoints_Human;
            case Faction.Robot:
            return singleton.spawnPoints_Robot;
        }
        return singleton.spawnPoints_Spectator;
    }

    static Vector3 getRandomPosition(Faction faction) {
        Transform[] spawnPoints = getSpawnPoints(faction);
        // The upper bound is exclusive, so two points give index 0 or 1; an empty array gives
        // index 0, which throws.
        return spawnPoints[Random.Range(0, spawnPoints.Length)].position;
    }
}
