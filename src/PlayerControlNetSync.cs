/*
 * Makes the main camera follow this player and zoom with the mouse wheel, only on the copy that
 * has authority.
 */
using UnityEngine;
using UnityEngine.Networking;

public class PlayerControlNetSync : MonoBehaviour
{
    [Header("Camera")]
    [SerializeField] float camZoomMax = 30.0f;
    [SerializeField] float camZoomMin = 10.0f;

    SnapShotNetSync netSync;

    void Awake() {
        netSync = GetComponent<SnapShotNetSync>();
    }

    void Update() {
        if(netSync.hasAuthority) {
            Camera camera = Camera.main;
            Vector3 camPos = transform.position;
            camPos.z = camera.transform.position.z;
            camera.transform.position = camPos;
            // Scrolling up shrinks the orthographic size to zoom in, kept between camZoomMin and
            // camZoomMax.
            camera.orthographicSize = Mathf.Clamp(camera.orthographicSize - Input.mouseScrollDelta.y, camZoomMin, camZoomMax);
        }
    }
}
