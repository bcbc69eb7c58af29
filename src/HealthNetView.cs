/*
 * Carries a serialized health and maximum health on a networked behaviour; nothing here reads or
 * changes them.
 */
using UnityEngine;
using UnityEngine.Networking;

public class HealthNetView : NetworkBehaviour {
    //========================== Player's Health ================================
    [SerializeField]
    private float health = 100;

    [SerializeField]
    private float maxHealth = 100;
}
