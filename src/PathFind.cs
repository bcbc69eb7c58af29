using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages all path finding agents in this Map and does the calculations
/// </summary>
public class PathFind : MonoBehaviour {

    [SerializeField]
    private int processQuota = 5;

    private List<AIController> agents = new List<AIController>();

    private static PathFind singleton;

    private void Awake () {
        singleton = this;
    }

    // Use this for initialization
    void Start () {
    }
	
	// Update is called once per frame
	void Update () {
        // get all unhanlded agents and process path when there's space left within quota
        for(int q = processQuota, i = 0; i < agents.Count && q > 0; i++) {    //iterate all agents
            if (agents[i].needNav) {
                q--;
                findPath(agents[i]);
                agents[i].needNav = false;
            }
        }
    }

    #region Public static manipulating functions
    public static void addAgent(AIController agent) {
        // Awake stores the last created instance, so these static calls need a PathFind already
        // awake in the scene.
        if (!singleton.agents.Contains(agent)) {
            singleton.agents.Add(agent);
        }
    }

    public static void removeAgent(AIController agent) {
        if (singleton.agents.Contains(agent)) {
            singleton.agents.Remove(agent);
        }
    }
    #endregion


    #region path finding core
    private void findPath(AIController agent) {

        Vector2 fromPos = agent.fromPos;
        Vector2 toPos = agent.toPos;

    }
    #endregion


}
