/*
 * Places navigation nodes just off the convex corners of terrain colliders inside a width by
 * height frame centred on this object, then links them. generateNodesInFrame turns each circle,
 * box or polygon path into a ring of world-space vertices. It hands each vertex and its two
 * neighbours to instantiateNode, which keeps only corners that are convex, inside the frame and
 * clear of terrain. connectNodesInWorkSpace then joins mutually visible pairs under
 * localWorkSpace_nodes, and cleanNodesInWorkSpace removes them.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class Node_Generator : MonoBehaviour {

    /// <summary>
    /// Distance each node is pushed off the wall along its corner normal; for circles it also sets
    /// how many nodes ring the collider, more for a smaller gap.
    /// </summary>
    [SerializeField]
    private float gapDistanceAgainstWall = 0.1f;

    [Header("Node")]
    [SerializeField]
    private GameObject prefabNode;

    [Header("Terrain")]
    [SerializeField]
    private LayerMask terrainMask;


    [Header("Frame")]
    [HideInInspector]
    public float width = 20;
    [HideInInspector]
    public float height = 10;

    [Header("Workspace")]
    [SerializeField]
    private Transform localWorkSpace_nodes;
    [SerializeField]
    private Transform localWorkSpace_area;

    [Header("Debug")]
    [SerializeField]
    private bool debugOn = false;
    public Color debugColor_frame = Color.green;
    [SerializeField]
    private Color debugColor_convex = Color.cyan;


    #region Node generation
    /// <summary>
    /// Generate Nodes in this spot;;
    /// </summary>
    public void generateNodesInFrame() {
        Vector2 scanningFrameCenter = transform.position;

        //create child if needed
        if(localWorkSpace_nodes == null) {
            localWorkSpace_nodes = new GameObject("WorkSpace Nodes").transform;
            localWorkSpace_nodes.parent = transform;
        }

        //do box cast
        RaycastHit2D[] hits = Physics2D.BoxCastAll(scanningFrameCenter, new Vector2(width, height), 0, Vector2.right, 0, terrainMask);

        // The zero-distance box cast above collects only terrain colliders overlapping the frame.
        // Each hit is checked for a circle, then a box, then a polygon collider, and other shapes
        // are skipped.
        foreach (RaycastHit2D hit in hits) {
            //filtered by terrain Layer, which will only TERRAIN 2d colliders

            Vector2[] vertexArray = null;

            if (hit.collider.GetComponent<CircleCollider2D>() != null) {
                vertexArray = getNodePositions_circle(hit.collider.GetComponent<CircleCollider2D>());
                instantiateNodeToTarget_array(vertexArray);
            } else if(hit.collider.GetComponent<BoxCollider2D>() != null) {
                vertexArray = getNodePositions_box(hit.collider.GetComponent<BoxCollider2D>());
                instantiateNodeToTarget_array(vertexArray);
            } else if (hit.collider.GetComponent<PolygonCollider2D>() != null) {
                PolygonCollider2D targetCollider = hit.collider.GetComponent<PolygonCollider2D>();
                for (int i = 0; i < targetCollider.pathCount; i++) {
                    vertexArray = getNodePositions_poly(targetCollider, i);
                    instantiateNodeToTarget_array(vertexArray);
                }
            }
        }
        
    }

    /// <summary>
    /// Passes every vertex with the following vertex as prevPoint and the preceding one as
    /// nextPoint, wrapping at both ends, so the ring is walked in reverse array order. For four box
    /// corners the index triples are (1,0,3) and (0,3,2), then the loop's (2,1,0) and (3,2,1). The
    /// indexing needs at least two vertices.
    /// </summary>
    private void instantiateNodeToTarget_array(Vector2[] array_worldPositions) {
        Assert.IsNotNull(array_worldPositions, "This shape did not generate world points");
        int length = array_worldPositions.Length;

        instantiateNode(array_worldPositions[1], array_worldPositions[0], array_worldPositions[length - 1]);
        instantiateNode(array_worldPositions[0], array_worldPositions[length - 1], array_worldPositions[length - 2]);

        for (int i = 1; i < length - 1; i++) {
            instantiateNode(array_worldPositions[i + 1], array_worldPositions[i], array_worldPositions[i - 1]);
        }
    }



    #region Get node positions
    private Vector2[] getNodePositions_circle(CircleCollider2D circleCollider) {
        Matrix4x4 dirMat = circleCollider.transform.localToWorldMatrix;
        Vector2 posVec = circleCollider.transform.position;

        float radius = circleCollider.radius * Mathf.Max(circleCollider.transform.localScale.x, circleCollider.transform.localScale.y);
        float gap = gapDistanceAgainstWall;

        //calculate the amount of divided circle
        float theta_2 = Mathf.Acos(radius / (radius+gap));
        // Example: radius 1 and gap 0.1 give theta_2 = acos(1/1.1), about 24.6 degrees. Then 360 /
        // 49.2 + 1, about 8.3, truncates to 8 nodes spaced theta_n = 45 degrees apart. A larger
        // gap widens the angle and lowers the count.
        int numCircularNode = (int)(360 / (2 * theta_2 * 180 / Mathf.PI) + 1);
        float theta_n = 360f / numCircularNode;

        Vector2[] vec_position = new Vector2[numCircularNode];
        Vector2 targetDirVec = new Vector2(radius,0);
        for (int i = 0; i < numCircularNode; i++) {
            vec_position[i] = (Quaternion.AngleAxis(theta_n*i, Vector3.forward) * targetDirVec) + circleCollider.bounds.center;
        }
        return vec_position;
    }

    private Vector2[] getNodePositions_box(BoxCollider2D boxCollider) {
        // A Vector2 multiplied by a Matrix4x4 becomes a Vector4 with w = 0, so the matrix applies
        // rotation and scale but no translation; posVec supplies the position.
        Matrix4x4 dirMat = boxCollider.transform.localToWorldMatrix;
        Vector2 posVec = boxCollider.bounds.center;

        Vector2[] vec_position = new Vector2[4];

        Vector2 max = boxCollider.bounds.max;
        Vector2 min = boxCollider.bounds.min;

        // Corners go counter-clockwise from the top right, in local space, through the transform's
        // matrix, round the box's centre.
        vec_position[0] = (Vector2)(dirMat * new Vector2(boxCollider.size.x / 2, boxCollider.size.y / 2)) + posVec;
        vec_position[1] = (Vector2)(dirMat * new Vector2(boxCollider.size.x / -2, boxCollider.size.y / 2)) + posVec;
        vec_position[2] = (Vector2)(dirMat * new Vector2(boxCollider.size.x / -2, boxCollider.size.y / -2)) + posVec;
        vec_position[3] = (Vector2)(dirMat * new Vector2(boxCollider.size.x / 2, boxCollider.size.y / -2)) + posVec;

        return vec_position;
    }

    private Vector2[] getNodePositions_poly(PolygonCollider2D polyCollider, int pathIndex) {
        Matrix4x4 dirMat = polyCollider.transform.localToWorldMatrix;
        Vector2 posVec = polyCollider.transform.position;

        Vector2[] vec_position = polyCollider.GetPath(pathIndex);

        for (int i = 0; i < vec_position.Length; i++) {
            vec_position[i] = (Vector2)(dirMat * (vec_position[i] + polyCollider.offset)) + posVec;
        }

        return vec_position;
    }
    #endregion


    private void instantiateNode(Vector2 prevPoint, Vector2 thisPoint, Vector2 nextPoint) {
        Vector2 scanningFrameCenter = transform.position;
        Vector2 normalVec = Node.calculateNormalVec(prevPoint, thisPoint, nextPoint);
        // For a 2 by 2 box at the origin, the corner (1,1) gets prevPoint (-1,1) and nextPoint
        // (1,-1). Its bounds point left and down, so the normal comes out up-right at 45 degrees,
        // and with a 0.1 gap the node lands near (1.07, 1.07).
        Vector2 nodeCenterPoint = thisPoint + normalVec * gapDistanceAgainstWall;

        //nodeCenter is not included in the scanning frame
        if (!(nodeCenterPoint.x >= scanningFrameCenter.x - width/2f && nodeCenterPoint.x <= scanningFrameCenter.x + width / 2f
            && nodeCenterPoint.y >= scanningFrameCenter.y - height / 2f && nodeCenterPoint.y <= scanningFrameCenter.y + height / 2f)){
            return;
        }

        Vector2 incomingVec = thisPoint - prevPoint;
        Vector2 outgoingVec = nextPoint - thisPoint;
        // For the box corner above, incoming (2,0) and outgoing (0,-2) give -2*2 - 0*0 = -4, so
        // the corner is convex and kept. A zero result, from three points in line, is dropped
        // along with concave corners.
        if (outgoingVec.y * incomingVec.x - outgoingVec.x * incomingVec.y >= 0f) {
            //concave
            return;
        }

        Debug.DrawLine(prevPoint, thisPoint, debugColor_convex, 2f);
        Debug.DrawLine(thisPoint, nextPoint, debugColor_convex, 2f);

        //if there is something around the node
        if (Physics2D.OverlapPoint(nodeCenterPoint,terrainMask)) {
            return;
        }

        GameObject newNodeObj = Instantiate(prefabNode, nodeCenterPoint, Quaternion.identity, localWorkSpace_nodes);
        Node newNode = newNodeObj.GetComponent<Node>();
        newNode.bound1Vec = prevPoint - thisPoint;
        newNode.bound2Vec = nextPoint - thisPoint;

    }


    /// <summary>
    /// Checks each unordered pair of workspace children once and links them both ways only when
    /// analyzeNode passes from each side. Contains keeps the lists free of duplicates, and links
    /// made by earlier runs are not removed.
    /// </summary>
    public void connectNodesInWorkSpace() {

        int numNode = localWorkSpace_nodes.childCount;
        for (int i = 0; i < numNode; i++) {
            for (int j = i + 1; j < numNode; j++) {
                Node node_i = localWorkSpace_nodes.GetChild(i).GetComponent<Node>();
                Node node_j = localWorkSpace_nodes.GetChild(j).GetComponent<Node>();
                if (analyzeNode(node_i, node_j) && analyzeNode(node_j, node_i)) {
                    if (!node_i.neighboor.Contains(node_j)) {
                        node_i.neighboor.Add(node_j);
                    }
                    if (!node_j.neighboor.Contains(node_i)) {
                        node_j.neighboor.Add(node_i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Analyzes if these two nodes are connected to each other in terms of angle and physics2d.lineCast
    /// </summary>
    private bool analyzeNode(Node a, Node b) {
        // Node b is accepted only when the segment between the nodes hits no terrain and the
        // direction to b lies more than half the angle between a's bounds away from a's normal.
        // With bounds 90 degrees apart, directions within 45 degrees of the normal are refused.
        bool isBlocked = Physics2D.Linecast(a.transform.position, b.transform.position, terrainMask).collider != null;
        Vector2 a_normalVec = a.getNormalVec(a.bound1Vec, a.bound2Vec);
        Vector2 a_b = b.transform.position - a.transform.position;
        float a_angleRangeFromNormal = Vector2.Angle(a.bound1Vec, a.bound2Vec) / 2;
        bool isInAngle = Vector2.Angle(a_normalVec, a_b) > a_angleRangeFromNormal;
        return !isBlocked && isInAngle;
    }

    /// <summary>
    /// DestroyImmediate removes the nodes at once rather than at frame end; links to them held by
    /// other nodes become null, which PathFind and AIController skip.
    /// </summary>
    public void cleanNodesInWorkSpace() {
        if (localWorkSpace_nodes != null) {
            Node[] allNodesInWorkspace = localWorkSpace_nodes.GetComponentsInChildren<Node>();
            foreach (Node node in allNodesInWorkspace) {
                DestroyImmediate(node.gameObject);
            }
        }
    }
    #endregion
}
