/*
 * Stores one navigation agent's start, goal and the node path found between them, and hands out
 * the next point to head for. Writing fromPos or toPos raises needNav. PathFind, which this object
 * joins in Awake and leaves in OnDestroy, later runs a search, fills nodePath and clears the flag.
 * getMoveToPosFromPath then consumes nodePath from the front.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIController : MonoBehaviour {

    [Header("State Machine Control Components")]
    [Header("Path finding")]
    [SerializeField]
    private Vector2 _fromPos;
    [SerializeField]
    private Vector2 _toPos;
    [HideInInspector]
    public bool needNav = false;
    [HideInInspector]
    public List<Node> nodePath;

    #region Path node related
    public Vector2 fromPos {
        get {
            return _fromPos;
        }
        set {
            _fromPos = value;
            // Assigning the same value still raises needNav, so each assignment queues a fresh
            // search.
            needNav = true;
        }
    }

    public Vector2 toPos {
        get {
            return _toPos;
        }
        set {
            _toPos = value;
            needNav = true;
        }
    }
    #endregion

    #region Unity call back
    private void Awake() {
        PathFind.addAgent(this);
    }

    // Use this for initialization
    void Start () {
    }
    
    // Update is called once per frame
    void Update () {

    }

    private void OnDestroy() {
        PathFind.removeAgent(this);
    }
    #endregion
    private const float REACH_DISTANCE = 0.5f;

    public Vector2 getMoveToPosFromPath() {
        // Nodes the agent stands within REACH_DISTANCE of are reached, and dropped from the path.
        while (nodePath.Count > 0 && (nodePath[0] == null || Vector2.Distance(transform.position, nodePath[0].transform.position) < REACH_DISTANCE)) {
            nodePath.RemoveAt(0);
        }
        // With no node left, as after a failed search, the agent steers straight for toPos.
        return nodePath.Count > 0 ? (Vector2)nodePath[0].transform.position : toPos;
    }
}
