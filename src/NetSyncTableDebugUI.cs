/*
 * Debug overlay that shows the snapshot buffers of a SnapShotNetSync picked with a mouse click,
 * plus an on-screen scrolling console. Start fills four pairs of send and receive tables with text
 * rows. Each frame, hotkeys pick the value type and a click picks the target. The rows of the
 * chosen table are then rewritten from the target's send and receive buffers, with a label per
 * index. The static printString writes into the console of the last instance that ran Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NetSyncTableDebugUI : MonoBehaviour
{
    /// <summary>
    /// Labels by buffer index. A missing index gets a null label from TryGetValue, which
    /// concatenates as empty, so that row shows only tabs and the value.
    /// </summary>
    Dictionary<eSnapShot_bool, string> boolNames = new Dictionary<eSnapShot_bool, string>()
    {
        {eSnapShot_bool.ServerBatchMode, "Server Batch"},
        {eSnapShot_bool.Key_Use, "use"},
    };

    Dictionary<eSnapShot_short, string> intNames = new Dictionary<eSnapShot_short, string>()
    {
        {eSnapShot_short.ActiveSlot_Bullet, "bullet"},
        {eSnapShot_short.ActiveSlot_Ammo, "ammo"},
        {eSnapShot_short.Inventory_ActiveSlotIndex, "activeSlot"},
    };

    Dictionary<eSnapShot_float, string> floatNames = new Dictionary<eSnapShot_float, string>()
    {
        {eSnapShot_float.Time_ServerTimePredictedByClient, "predSVTime"},
        {eSnapShot_float.ServerTime, "serverTime"},
        {eSnapShot_float.LocalPlayerTime, "localTime"},
        {eSnapShot_float.Movement_Pos_X, "x"},
        {eSnapShot_float.Movement_Pos_Y, "y"},
        {eSnapShot_float.Movement_Angle, "rotation"},
        {eSnapShot_float.Shoot_Angle, "shootAngle"},
        {eSnapShot_float.Shoot_Pos_X, "shootPosX"},
        {eSnapShot_float.Shoot_Pos_Y, "shootPosY"},
        {eSnapShot_float.Health, "health"},
    };

    Dictionary<eSnapShot_gameObject, string> gameObjectNames = new Dictionary<eSnapShot_gameObject, string>()
    {
        {eSnapShot_gameObject.Inventory_Slot1, "slot1"},
        {eSnapShot_gameObject.Inventory_Slot2, "slot2"},
        {eSnapShot_gameObject.Inventory_Slot3, "slot3"},
        {eSnapShot_gameObject.Inventory_Slot4, "slot4"},
        {eSnapShot_gameObject.Shoot_Weapon, "shootWeapon"},
    };

    /// <summary>
    /// Its Text children are the console lines used by printString, with child 0 holding the oldest
    /// line.
    /// </summary>
    [SerializeField] [Header("Console")] RectTransform consoleTransform;
    [SerializeField] Color sendTableColor = Color.green;
    [SerializeField] Color receiveTableColor = Color.cyan;
    [SerializeField] GameObject netSyncDataEntryPrefab;

    /// <summary>
    /// Each type has a group transform holding its send and receive tables, and Update turns these
    /// four groups on and off so only one type is visible.
    /// </summary>
    [SerializeField] [Header("Tables to Toggle")] RectTransform boolTransform;
    [SerializeField] RectTransform boolSendTableTransform;
    [SerializeField] RectTransform boolReceiveTableTransform;
    [SerializeField] RectTransform floatTableTransform;
    [SerializeField] RectTransform floatSendTableTransform;
    [SerializeField] RectTransform floatReceiveTableTransform;
    [SerializeField] RectTransform intTableTransform;
    [SerializeField] RectTransform intSendTableTransform;
    [SerializeField] RectTransform intReceiveTableTransform;
    [SerializeField] RectTransform gameObjectTableTransform;
    [SerializeField] RectTransform gameObjectSendTableTransform;
    [SerializeField] RectTransform gameObjectReceiveTableTransform;
    /// <summary>
    /// Object whose buffers are shown. It is set by a click and cleared by clicking where no
    /// collider on clickSelectTargetLayer carries a SnapShotNetSync.
    /// </summary>
    SnapShotNetSync currentNetSync;
    [SerializeField] LayerMask clickSelectTargetLayer;
    [SerializeField] KeyCode leftClick;
    [SerializeField] KeyCode keyBool;
    [SerializeField] KeyCode keyFloat;
    [SerializeField] KeyCode keyInt;
    [SerializeField] KeyCode keyGameObject;
    /// <summary>
    /// -1 shows nothing, 0 bool, 1 float, 2 int, 3 gameObject; Update never sets it back to -1.
    /// </summary>
    public int currentEnabledTable = -1;
    /// <summary>
    /// Last instance to run Start, read by printString.
    /// </summary>
    static NetSyncTableDebugUI singleton;

    // Start is called before the first frame update
    void Start()
    {
        singleton = this;

        // The row counts here must match the loop bounds in Update (6, 13, 9, 6), because Update
        // reads child i of each table. The target's buffers need at least that many elements.
        for (int i = 0; i < 6; i++)
        {
            addEntry(boolSendTableTransform, sendTableColor);
            addEntry(boolReceiveTableTransform, receiveTableColor);
        }

        for (int i = 0; i < 13; i++)
        {
            addEntry(floatSendTableTransform, sendTableColor);
            addEntry(floatReceiveTableTransform, receiveTableColor);
        }

        for (int i = 0; i < 9; i++)
        {
            addEntry(intSendTableTransform, sendTableColor);
            addEntry(intReceiveTableTransform, receiveTableColor);
        }

        for (int i = 0; i < 6; i++)
        {
            addEntry(gameObjectSendTableTransform, sendTableColor);
            addEntry(gameObjectReceiveTableTransform, receiveTableColor);
        }
    }

    void addEntry (Transform parent, Color textColor)
    {
        GameObject entry = Instantiate(netSyncDataEntryPrefab);
        // Each new entry becomes the last child, so GetChild(i) returns entries in creation order.
        entry.transform.parent = parent;
        entry.GetComponent<Text>().color = textColor;
    }

    const string TABS = "\t\t";

    // Update is called once per frame
    void Update()
    {
        // The keys are checked in this order, so if several go down in one frame the last one
        // wins; with none pressed the previous choice stays.
        currentEnabledTable = Input.GetKeyDown(keyBool) ? 0 : currentEnabledTable;
        currentEnabledTable = Input.GetKeyDown(keyFloat) ? 1 : currentEnabledTable;
        currentEnabledTable = Input.GetKeyDown(keyInt) ? 2 : currentEnabledTable;
        currentEnabledTable = Input.GetKeyDown(keyGameObject) ? 3 : currentEnabledTable;

        if (Input.GetKeyDown(leftClick))
        {
            // Converting to Vector2 drops depth from the mouse's world point; Camera.main needs a
            // camera tagged MainCamera.
            Collider2D col = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), clickSelectTargetLayer);
            currentNetSync = col != null ? col.GetComponent<SnapShotNetSync>() : null;
        }

        // A destroyed target compares equal to null under Unity's overloaded ==, so its tables
        // hide.
        if (currentEnabledTable >= 0 && currentNetSync != null)
        {
            // A line from the camera and a radius-2 circle mark the selected object in the Scene
            // view.
            Debug.DrawLine(Camera.main.transform.position, currentNetSync.transform.position, Color.green);
            DebugDraw.DrawEllipse(currentNetSync.transform.position, 2, Color.green);

            if (currentEnabledTable == 0) //bool
            {
                boolTransform.gameObject.SetActive(true);
                floatTableTransform.gameObject.SetActive(false);
                intTableTransform.gameObject.SetActive(false);
                gameObjectTableTransform.gameObject.SetActive(false);
                
                for (int i = 0; i < 6; i++)
                {
                    string boolName = "";
                    // The index is cast to the enum to find its label, so labels line up only
                    // where enum values equal buffer positions. Only 2 of the 6 bool rows can get
                    // a label.
                    boolNames.TryGetValue((eSnapShot_bool)i, out boolName);
                    boolSendTableTransform.GetChild(i).GetComponent<Text>().text = boolName + TABS + (currentNetSync.sendBuf_snapShot_b[i] ? "true" : "false");
                    boolReceiveTableTransform.GetChild(i).GetComponent<Text>().text = boolName + TABS + (currentNetSync.receiveBuf_snapShot_b[i] ? "true" : "false");
                }
            }
            else if (currentEnabledTable == 1) //float
            {
                boolTransform.gameObject.SetActive(false);
                floatTableTransform.gameObject.SetActive(true);
                intTableTransform.gameObject.SetActive(false);
                gameObjectTableTransform.gameObject.SetActive(false);

                for (int i = 0; i < 13; i++)
                {
                    string floatName = "";
                    floatNames.TryGetValue((eSnapShot_float)i, out floatName);
                    // floatNames holds 10 labels for 13 rows, so at least 3 float rows show no
                    // label.
                    floatSendTableTransform.GetChild(i).GetComponent<Text>().text = floatName + TABS + currentNetSync.sendBuf_snapShot_f[i];
                    floatReceiveTableTransform.GetChild(i).GetComponent<Text>().text = floatName + TABS + currentNetSync.receiveBuf_snapShot_f[i];
                }
            }
            else if (currentEnabledTable == 2) //int
            {
                boolTransform.gameObject.SetActive(false);
                floatTableTransform.gameObject.SetActive(false);
                intTableTransform.gameObject.SetActive(true);
                gameObjectTableTransform.gameObject.SetActive(false);

                for (int i = 0; i < 9; i++)
                {
                    string intName = "";
                    intNames.TryGetValue((eSnapShot_short)i, out intName);
                    // intNames holds 3 labels for 9 rows, so at least 6 rows show only their
                    // value.
                    intSendTableTransform.GetChild(i).GetComponent<Text>().text = intName + TABS + currentNetSync.sendBuf_snapShot_s[i];
                    intReceiveTableTransform.GetChild(i).GetComponent<Text>().text = intName + TABS + currentNetSync.receiveBuf_snapShot_s[i];
                }
            }
            else //gameObject
            {
                boolTransform.gameObject.SetActive(false);
                floatTableTransform.gameObject.SetActive(false);
                intTableTransform.gameObject.SetActive(false);
                gameObjectTableTransform.gameObject.SetActive(true);

                for (int i = 0; i < 6; i++)
                {
                    string gameObjectName = "";
                    gameObjectNames.TryGetValue((eSnapShot_gameObject)i, out gameObjectName);
                    // GameObject entries print through string concatenation of the object.
                    gameObjectSendTableTransform.GetChild(i).GetComponent<Text>().text = gameObjectName + TABS + currentNetSync.sendBuf_snapShot_go[i];
                    gameObjectReceiveTableTransform.GetChild(i).GetComponent<Text>().text = gameObjectName + TABS + currentNetSync.receiveBuf_snapShot_go[i];
                }
            }
        }
        else
        {
            // With no target or no table chosen, all four groups are hidden.
            boolTransform.gameObject.SetActive(false);
            floatTableTransform.gameObject.SetActive(false);
            intTableTransform.gameObject.SetActive(false);
            gameObjectTableTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Example: console lines [A, B, C] become [B, C, D] after printString("D"). The new message
    /// enters the last child and child 0's old text is dropped.
    /// </summary>
    public static void printString (string str)
    {
        // With no instance having run Start, or after that instance is destroyed, this only logs a
        // warning.
        if (singleton == null)
        {
            Debug.LogWarning("Can't print string. No NetSyncTableDebug in scene!");
            return;
        }

        string prevMsg = "";
        string currentMsg = str;
        // Walks from the last child down, passing each child's old text to the child before it.
        for (int i = singleton.consoleTransform.childCount - 1; i >= 0; i --)
        {
            prevMsg = singleton.consoleTransform.GetChild(i).GetComponent<Text>().text;
            singleton.consoleTransform.GetChild(i).GetComponent<Text>().text = currentMsg;
            currentMsg = prevMsg;
        }
    }
}
