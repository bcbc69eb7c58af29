/*
 * Moves a free spectator body with the direction keys and keeps the main camera centered on it,
 * zooming with the mouse wheel.
 */
using UnityEngine;

public class SpectatorControl : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] KeyCode keyUp;
    [SerializeField] KeyCode keyDown;
    [SerializeField] KeyCode keyRight;
    [SerializeField] KeyCode keyLeft;
    [SerializeField] float moveSpeed = 2000;

    [Header("Zoom")]
    [SerializeField] float maxSize = 30;
    [SerializeField] float minSize = 5;

    Rigidbody2D RB;

    void Start()
    {
        RB = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        var inputs = Vector2.zero;
        inputs += Vector2.up * (Input.GetKey(keyUp) ? 1 : 0);
        inputs += Vector2.down * (Input.GetKey(keyDown) ? 1 : 0);
        inputs += Vector2.left * (Input.GetKey(keyLeft) ? 1 : 0);
        inputs += Vector2.right * (Input.GetKey(keyRight) ? 1 : 0);
        // Normalizing keeps diagonal input at length 1, so pressing two keys does not push harder.
        if(inputs != Vector2.zero) {
            inputs.Normalize();
        }
        RB.AddForce(inputs.normalized*moveSpeed*Time.deltaTime);

        Camera camera = Camera.main;
        Vector3 camPos = transform.position;
        // Keeps the camera's own depth so only its x and y follow the body.
        camPos.z = camera.transform.position.z;
        camera.transform.position = camPos;

        // Scrolling up lowers the orthographic size to zoom in; the size stays between minSize and
        // maxSize.
        camera.orthographicSize = Mathf.Clamp(
            camera.orthographicSize - Input.mouseScrollDelta.y, 
            minSize,
            maxSize);
    }
}
