using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Physics movement helpers; the Rigidbody2D is fetched lazily on first use.
/// </summary>
public abstract class CharacterControlNetBase : MonoBehaviour {
    #region member

    private const float MOVESPEED = 1000;
    private const float ORIENTSTEP = 0.3f;

    private Rigidbody2D RB;
    #endregion

    #region protected original methods
    protected void Move(Vector2 direction) {
        if (RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        // Scaled by deltaTime, so the force applied each call depends on the frame time.
        RB.AddForce(direction.normalized * MOVESPEED * Time.deltaTime);
    }

    protected void MoveTo(Vector2 goalPosition) {
        if (RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        Vector2 direction = goalPosition - RB.position;
        RB.AddForce(direction.normalized * MOVESPEED * Time.deltaTime);
    }

    /// <summary>
    /// The Move method is completely physics based, use this if you want to change location without the physics influence
    /// </summary>
    protected void SnapTo(Vector2 targetPosition) {
        if (RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        RB.MovePosition(targetPosition);
    }

    /// <summary>
    /// Set the angle of client, but the NetSync of this client has to be local to see the change.
    /// Otherwise, this change will be reset during deserialization
    /// </summary>
    protected void lookAt(Vector2 targetPos) {
        if (RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        Vector2 lookAtVec = targetPos - RB.position;
        // Rotation is measured in degrees from +x, within -180 to 180.
        float angle = Vector2.SignedAngle(Vector2.right, lookAtVec);
        RB.rotation = angle;
    }

    protected void lookAtStep(Vector2 targetPos) {
        if (RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        Vector2 lookAtVec = targetPos - RB.position;
        float targetAngle = Vector2.SignedAngle(Vector2.right, lookAtVec);

        // Each call closes 30% of the remaining angle along the shortest way round, so the
        // rotation eases in rather than snapping.
        RB.rotation = Mathf.LerpAngle(RB.rotation, targetAngle, ORIENTSTEP);
    }
    #endregion
}
