/*
 * Moves a 2D rigidbody and keeps its pose synchronized. The local player steers with keys and the
 * mouse and writes position and angle to the send buffer, and a server-side NPC publishes its own
 * physics pose. Every other copy takes the received pose and eases toward it, with the server also
 * relaying that pose onward.
 */
using UnityEngine;
using UnityEngine.Networking;


public class MovementNetSync : MonoBehaviour
{
    [SerializeField] float moveSpeed = 2000;
    [Header("Inputs")]
    [SerializeField] KeyCode keyUp;
    [SerializeField] KeyCode keyDown;
    [SerializeField] KeyCode keyRight;
    [SerializeField] KeyCode keyLeft;
    [Header("Debug")]
    [SerializeField] bool debugOn = true;
    [SerializeField] Vector2 debug_velocity;

    /// <summary>
    /// Fraction of the remaining angle covered each frame when a remote copy turns toward its
    /// received angle.
    /// </summary>
    [SerializeField] float orientInterpolateRatio = 0.3f;

    Rigidbody2D RB;
    SnapShotNetSync netSync;

    void Awake() {
        RB = GetComponent<Rigidbody2D>();
        netSync = GetComponent<SnapShotNetSync>();

        prevLerpRotation = transform.rotation;
    }

    void Start()
    {
    }

    Quaternion prevLerpRotation;
    void Update()
    {
        if(netSync.isLocalPlayer) {
            Vector2 dir = Camera.main.ScreenToWorldPoint(Input.mousePosition)
                            - transform.position;
            // Angle in degrees from the +x axis, so a cursor straight above gives 90 and straight
            // below gives -90.
            var angle = Vector2.SignedAngle(Vector2.right, dir);
            RB.rotation = angle;

            var inputs = Vector2.zero;
            inputs += Vector2.up * (Input.GetKey(keyUp) ? 1 : 0);
            inputs += Vector2.down * (Input.GetKey(keyDown) ? 1 : 0);
            inputs += Vector2.left * (Input.GetKey(keyLeft) ? 1 : 0);
            inputs += Vector2.right * (Input.GetKey(keyRight) ? 1 : 0);
            // Normalizing turns a diagonal such as (1,1) into about (0.707,0.707), so diagonal
            // moves are no faster; the zero vector is left alone.
            if(inputs != Vector2.zero) {
                inputs.Normalize();
            }
            // Scaling by deltaTime keeps the push per second about the same at any frame rate.
            RB.AddForce(inputs.normalized*moveSpeed*Time.deltaTime);

            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_X] = RB.position.x;
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_Y] = RB.position.y;
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Angle] = RB.rotation;
        }
        else if(netSync.isServerNPC) {
            
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_X] = RB.position.x;
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_Y] = RB.position.y;
            netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Angle] = RB.rotation;
        }
        else {
            if(netSync.isServer) {
                // The server copies the owning client's pose into its send buffer so the next
                // broadcast carries it to the other clients.
                netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_X] = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_X];
                netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_Y] = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_Y];
                netSync.sendBuf_snapShot_f[(int)eSnapShot_float.Movement_Angle] = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Angle];
            }
            

            Vector2 predictedPos;
            predictedPos.x = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_X];
            predictedPos.y = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Pos_Y];
            float predictedRot = netSync.receiveBuf_snapShot_f[(int)eSnapShot_float.Movement_Angle];

            // Zeroing velocity stops physics from moving the copy between updates, so only the
            // snapshot decides its motion.
            RB.velocity = Vector2.zero;
            RB.angularVelocity = 0.0f;
            // Moves 20% of the remaining gap each frame: from 0 toward 10 it goes 2, 3.6, 4.88,
            // approaching without overshoot.
            RB.position = Vector2.Lerp(RB.position, predictedPos, 0.2f);
            // LerpAngle takes the shorter way round, so a turn from 170 toward -170 passes through
            // 180 instead of 0.
            RB.rotation = Mathf.LerpAngle(RB.rotation, predictedRot, orientInterpolateRatio);
        }
    }

    void moveByInputs(bool up, bool down, bool left, bool right) {
        var inputs = Vector2.zero;
        inputs += Vector2.up * (up ? 1 : 0);
        inputs += Vector2.down * (down ? 1 : 0);
        inputs += Vector2.left * (left ? 1 : 0);
        inputs += Vector2.right * (right ? 1 : 0);

        if(inputs != Vector2.zero) {
            inputs.Normalize();
        }

        // Fetches the rigidbody if RB is still unset, so the call works even when Awake has not
        // assigned it.
        if(RB == null) {
            RB = GetComponent<Rigidbody2D>();
        }
        RB.AddForce(inputs.normalized*moveSpeed*Time.deltaTime);
    }

    protected void orientToward(Vector2 targetPos) {
        if(RB==null) {
            RB = GetComponent<Rigidbody2D>();
        }

        // Aims from the rigidbody's position, not the transform's, and sets the rotation at once
        // with no easing.
        Vector2 dir = targetPos - RB.position;
        var angle = Vector2.SignedAngle(Vector2.right, dir);
        RB.rotation = angle;
    }   
}
