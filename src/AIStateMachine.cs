using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Holds the sync components that a state machine would drive.
/// </summary>
public class AIStateMachine : MonoBehaviour {

    [SerializeField]
    SnapShotNetSync netSync;
    MovementNetSync movement;

    // Use this for initialization
    void Start () {
    }

	// Update is called once per frame
	void Update () {
        
    }
}
