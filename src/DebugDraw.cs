/*
 * Static helpers that draw debug shapes with Debug.DrawLine. A circle cast is drawn as two end
 * circles joined by two side lines, a circle as 32 segments, and an arrow as a shaft with two fins
 * at its tip. The component's own Start and Update are empty.
 */
using UnityEngine;

public class DebugDraw : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public static void DrawCircleCast (Vector2 origin, Vector2 target, float radius, Color color, float duration = 0f)
    {
        Vector2 dir = target - origin; //draw directional vector from origin to target

        DrawEllipse (origin, radius, color, duration);
        DrawEllipse (target, radius, color, duration);

        // Rotating dir by plus and minus 90° about Z and scaling it to radius gives offsets to
        // each side, so both lines touch the edges of the two circles. If origin equals target,
        // dir is zero and both offsets collapse to zero.
        Vector2 leftDrawDir = (Quaternion.AngleAxis(90, Vector3.forward) * dir).normalized * radius; //draw radius length point from Quatenrion direction
        Vector2 rightDrawDir = (Quaternion.AngleAxis(-90, Vector3.forward) * dir).normalized * radius;

        Vector2 drawFromOrigin1 = leftDrawDir + origin; //draw from points to origin and destination
        Vector2 drawFromOrigin2 = rightDrawDir + origin;
        Vector2 drawToOrigin1 = leftDrawDir + target;
        Vector2 drawToOrigin2 = rightDrawDir + target;

        Debug.DrawLine (drawFromOrigin1, drawToOrigin1, color, duration);
        Debug.DrawLine (drawFromOrigin2, drawToOrigin2, color, duration);
    }

    public static void DrawCircleCast(Vector2 origin, float radius, Vector2 direction, float distance, Color color, float duration = 0f)
    {
        // Example: origin (0,0), direction (3,4) and distance 10 normalize to (0.6,0.8), giving
        // target (6,8).
        Vector2 target = origin + direction.normalized * distance;
        DrawCircleCast(origin, target, radius, color, duration);
    }

    public static void DrawEllipse (Vector3 pos, float radius, Color color, float duration = 0f)
    {
        int step = 32;
        float angle = 0f;
        // LookRotation(forward, up) is the identity rotation, so the points stay in the XY plane
        // around pos.
        Quaternion lookRot = Quaternion.LookRotation(Vector3.forward, Vector3.up);
        Vector3 prevPos = Vector3.zero;
        Vector3 newPos = Vector3.zero;

        // step + 1 passes make 33 points; the first only seeds prevPos, which leaves 32 segments,
        // and the last point at 360° closes the circle.
        for (int i = 0; i < step + 1; i++)
        {
            // Sin for x and cos for y start at (0, radius) and run clockwise, e.g. 90° gives
            // (radius, 0).
            newPos.x = Mathf.Sin(Mathf.Deg2Rad * angle) * radius;
            newPos.y = Mathf.Cos(Mathf.Deg2Rad * angle) * radius;

            if (i > 0)
            {
                Debug.DrawLine(lookRot * prevPos + pos, lookRot * newPos + pos, color, duration);
            }

            prevPos = newPos;
            angle += 360f / step;
        }
    }

    public static void DrawArrow (Vector2 fromPos, Vector2 toPos, float finAngle, float finLength, Color color)
    {
        Debug.DrawLine(fromPos, toPos, color);

        // dir points from the tip back toward the start, so fins rotated by ±finAngle from it
        // sweep backward from toPos. No duration is passed, so these lines last one frame.
        Vector2 dir = (fromPos - toPos).normalized;

        Vector2 leftEndRot = (Quaternion.AngleAxis(finAngle, Vector3.forward) * dir * finLength) + (Vector3)toPos;
        Vector2 rightEndRot = (Quaternion.AngleAxis(-finAngle, Vector3.forward) * dir * finLength) + (Vector3)toPos;

        Debug.DrawLine(toPos, leftEndRot, color);
        Debug.DrawLine(toPos, rightEndRot, color);
    }
}
