/*
 * Keeps a list of AIController agents and, each frame, searches paths for at most processQuota of
 * those whose needNav is set. A search snaps the agent's fromPos and toPos to their nearest Node
 * objects and runs Dijkstra over the neighboor links. It stores the node sequence in the agent's
 * nodePath, which stays empty when no node exists or the goal is unreachable.
 */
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
            // Agents are served in list order: with processQuota 5 and eight flagged agents, the
            // first five are searched this frame and the other three on the next.
            if (agents[i].needNav) {
                q--;
                findPath(agents[i]);
                agents[i].needNav = false;
            }
        }
    }

    #region Public static manipulating functions
    public static void addAgent(AIController agent) {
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

        agent.nodePath = new List<Node>();
        // Every Node in the scene is gathered afresh for each search.
        Node[] nodes = FindObjectsOfType<Node>();
        if (nodes.Length == 0) {
            return;
        }
        Node start = nearestNode(nodes, fromPos);
        Node goal = nearestNode(nodes, toPos);

        // Dijkstra over the neighboor links, by the distance between nodes.
        Dictionary<Node, float> distance = new Dictionary<Node, float> { { start, 0f } };
        Dictionary<Node, Node> previous = new Dictionary<Node, Node>();
        List<Node> open = new List<Node> { start };
        while (open.Count > 0) {
            // The open list is scanned linearly for the smallest distance. Every node in it
            // already has an entry in distance, since nodes get one before entering open.
            Node current = open[0];
            foreach (Node node in open) {
                if (distance[node] < distance[current]) {
                    current = node;
                }
            }
            open.Remove(current);
            if (current == goal) {
                break;
            }
            foreach (Node next in current.neighboor) {
                if (next == null) {
                    continue;
                }
                float d = distance[current] + Vector2.Distance(current.transform.position, next.transform.position);
                if (!distance.ContainsKey(next) || d < distance[next]) {
                    distance[next] = d;
                    previous[next] = current;
                    if (!open.Contains(next)) {
                        open.Add(next);
                    }
                }
            }
        }

        // No path joins them: the path stays empty.
        if (!distance.ContainsKey(goal)) {
            return;
        }
        // Walks previous back from goal to start, prepending each node; when start and goal are
        // the same node, the loop does nothing and the path is just that node.
        for (Node node = goal; node != start; node = previous[node]) {
            agent.nodePath.Insert(0, node);
        }
        agent.nodePath.Insert(0, start);
    }

    /// <summary>
    /// On ties the earlier node in the array wins, since only a strictly smaller distance replaces
    /// it.
    /// </summary>
    private static Node nearestNode(Node[] nodes, Vector2 pos) {
        Node nearest = nodes[0];
        foreach (Node node in nodes) {
            if (Vector2.Distance(node.transform.position, pos) < Vector2.Distance(nearest.transform.position, pos)) {
                nearest = node;
            }
        }
        return nearest;
    }
    #endregion


}
