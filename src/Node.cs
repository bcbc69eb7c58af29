/*
 * Marks one navigation point beside terrain, with two direction vectors along the walls it sits
 * against and a list of linked nodes. Node_Generator uses the normal between those bounds to place
 * a node off a wall and to test which directions it may link toward, and PathFind walks neighboor
 * during its search. In the scene view the bounds, normal and links are drawn, a link green when
 * both nodes list each other and red when only one does.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents a Node, which represents a 2D point in the world
/// It has vectors as directions representing its two boundaries
/// </summary>
public class Node : MonoBehaviour {

    [HideInInspector]
    public Vector2 bound1Vec = Vector2.left;
    [HideInInspector]
    public Vector2 bound2Vec = Vector2.right;
    public List<Node> neighboor;

    [Header("Debug")]
    [SerializeField]
    private bool debugOn = true;
    public Color debugColor_normal = Color.white;
    public Color debugColor_bound = Color.blue;
    public float boundLength = 2f;
    public float normalLength = 2f;
    public Color debugColor_neightbourlink_bothway = Color.green;
    public Color debugColor_neightbourlink_oneway = Color.red;

    #region Unity call backs
    private void OnDrawGizmos() {
        if (debugOn) {
            Vector2 startPos = transform.position;

            //bound
            Vector2 toDrawBound1Pos = startPos + bound1Vec.normalized * boundLength;
            Debug.DrawLine(startPos, toDrawBound1Pos, debugColor_bound);

            Vector2 toDrawBound2Pos = startPos + bound2Vec.normalized * boundLength;
            Debug.DrawLine(startPos, toDrawBound2Pos, debugColor_bound);

            //Normal
            Vector2 normalVec = getNormalVec(bound1Vec, bound2Vec);
            Vector2 toDrawNormalPos = startPos + normalVec.normalized * normalLength;
            Debug.DrawLine(startPos,toDrawNormalPos, debugColor_normal);

            //Neighboor
            for (int i = 0; i < neighboor.Count; i++) {
                if (neighboor[i] != null) {
                    if (neighboor[i].GetComponent<Node>().neighboor.Contains(this)) {   //if this is also in my neighboor's neighbour
                        Gizmos.color = debugColor_neightbourlink_bothway;
                    } else {
                        Gizmos.color = debugColor_neightbourlink_oneway;
                    }
                    Gizmos.DrawLine(transform.position, neighboor[i].transform.position);
                }
            }

        }
    }
    #endregion


    /// <summary>
    /// Rotates bound2 counter-clockwise by half of 360 minus the signed angle from bound1, which
    /// gives the bisector of the wider angle between the bounds. Defaults left and right give
    /// signed angle 180 and rotation 90, so the normal points up. Bounds up and right give signed
    /// angle -90 and rotation 225, so the normal points down-left.
    /// </summary>
    public Vector2 getNormalVec(Vector2 bound1DirVec, Vector2 bound2DirVec) {
        float angle = 360f - Vector2.SignedAngle(bound1DirVec, bound2DirVec);
        return Quaternion.Euler(0, 0, angle / 2f) * bound2DirVec;
    }

    public static Vector2 calculateNormalVec(Vector2 bound1Position, Vector2 thisPosition, Vector2 bound2Position) {
        Vector2 bound1PositionalVec = bound1Position - thisPosition;
        Vector2 bound2PositionalVec = bound2Position - thisPosition;
        float angle = 360f - Vector2.SignedAngle(bound1PositionalVec, bound2PositionalVec);
        return (Quaternion.Euler(0, 0, angle / 2f) * bound2PositionalVec).normalized;
    }
}
