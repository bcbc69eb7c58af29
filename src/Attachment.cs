using UnityEngine;

/// <summary>
/// Keeps this object on the position and rotation of the transform it is attached to, each frame.
/// </summary>
public class Attachment : MonoBehaviour
{
    Transform attachTransform = null;

    /// <summary>
    /// Null lets the object go, and it stays where it was.
    /// </summary>
    public void SetAttachment (Transform target)
    {
        attachTransform = target;
        follow();
    }

    void Update ()
    {
        follow();
    }

    void follow ()
    {
        if (attachTransform != null)
        {
            transform.position = attachTransform.position;
            transform.rotation = attachTransform.rotation;
        }
    }
}
