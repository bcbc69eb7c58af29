/*
 * Tests SnapShotNetSync's send timing, clocks and relaying, and the displays that read its
 * buffers. netSync adds the component to a new object and marks it as the local player or not; rpc
 * and cmd deliver a broadcast or a command with the given float array and default bool, short and
 * object arrays; sent reads the transport's running byte total. Float entries are checked by
 * index: 1 to 4 carry times, 6 to 8 the pose, and 5 is the entry the debug table labels health.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class SnapShotTests : HostTest
{
    static SnapShotNetSync netSync(bool localPlayer)
    {
        var go = new GameObject("player");
        SnapShotNetSync sync = go.AddComponent<SnapShotNetSync>();
        Host.setLocalPlayer(go, localPlayer);
        return sync;
    }

    static float[] floats(int slot, float value)
    {
        var f = new float[13];
        f[slot] = value;
        return f;
    }

    static void rpc(SnapShotNetSync sync, float[] f) { sync.Rpc_BroadcastSnapShot(new bool[6], new short[9], f, new GameObject[6]); }
    static void cmd(SnapShotNetSync sync, float[] f) { sync.Cmd_SendSnapShot(new bool[6], new short[9], f, new GameObject[6]); }
    /// <summary>
    /// A running total, so the difference between two reads counts what was sent in between.
    /// </summary>
    static int sent { get { return NetworkTransport.GetOutgoingFullBytesCount(); } }

    [Fact]
    public void localPlayerSendsAtItsRateAndTakesLatencyFromEcho()
    {
        Host.isClient = true;
        // Four sends a second put 0.25 s between sends.
        SnapShotNetSync sync = Host.set(netSync(true), "sendRatePerSecond", 4);
        Host.frame(0.5f);
        // By 0.5 s one send has gone out; its byte count is the unit for later checks.
        int one = sent;
        Host.frame(0.125f);
        // At 0.625 s nothing new has gone out.
        Assert.Equal(one, sent);
        Host.frame(0.25f);
        // At 0.875 s exactly one more send of the same size has gone out.
        Assert.Equal(2 * one, sent);
        // Echo back the stamp in entry 4 of the latest send, with 3 in entry 6.
        float[] f = floats(4, sync.sendBuf_snapShot_f[4]);
        f[6] = 3;
        Host.frame(0.125f);
        rpc(sync, f);
        Assert.Equal(3, sync.receiveBuf_snapShot_f[6]);
        // The echo arrives 0.125 s after that stamp, read as 125 ms latency.
        Assert.Equal(125, sync.getLatency());
    }

    [Fact]
    public void serverStampsClockAndClientPredictsIt()
    {
        Host.isServer = true;
        SnapShotNetSync sync = netSync(true);
        sync.gameObject.AddComponent<ServerTimeNetSync>();
        Host.frame(0.5f);
        // After 0.5 s the server writes its clock, 0.5, into entries 2 and 3.
        Assert.Equal(0.5f, sync.sendBuf_snapShot_f[2]);
        Assert.Equal(0.5f, sync.sendBuf_snapShot_f[3]);
        Host.isServer = false;
        Host.isClient = true;
        // As a client it then receives server time 4 in entry 2.
        rpc(sync, floats(2, 4));
        Host.frames(2, 0.25f);
        // Two frames of 0.25 s later it predicts 4 + 0.5 = 4.5 in entry 1.
        Assert.Equal(4.5f, sync.sendBuf_snapShot_f[1]);
    }

    [Fact]
    public void localPlayerMovesByKeysFacesMouseAndPublishesPose()
    {
        new GameObject("camera").AddComponent<Camera>().orthographicSize = 300;
        SnapShotNetSync sync = netSync(true);
        sync.gameObject.AddComponent<Rigidbody2D>();
        // Only the right key is bound, to D.
        Host.set(sync.gameObject.AddComponent<MovementNetSync>(), "keyRight", KeyCode.D);
        Host.press(KeyCode.D);
        Host.moveMouse(new Vector3(400, 600));
        Host.frames(10);
        float[] f = sync.sendBuf_snapShot_f;
        // Entries 6 and 7 hold the x and y position: it moved right and not up.
        Assert.True(f[6] > 0.1f);
        Assert.Equal(sync.transform.position.x, f[6]);
        Assert.Equal(0, f[7]);
        // Entry 8 holds the facing, about 90 degrees.
        Assert.InRange(f[8], 90, 90.1f);
    }

    [Fact]
    public void netMetricsShowsSendRateAndTimeWeightedLatency()
    {
        Host.isClient = true;
        netSync(false); // an NPC is there before the local player spawns
        Text rate = new GameObject("rate").AddComponent<Text>(), latency = new GameObject("latency").AddComponent<Text>();
        Host.set(new GameObject("metrics").AddComponent<NetMetrics>(), "sendRateDisplay", rate, "latencyDisplay", latency);
        // A frame of zero length lets the metrics start before the local player exists.
        Host.frame(0);
        SnapShotNetSync sync = netSync(true);
        // Stamp -0.125 echoed at time 0 means 125 ms latency.
        rpc(sync, floats(4, -0.125f));
        Host.frame(0.75f);
        int counted = sent; // the metrics update before the player sends
        // Stamp 0.75 echoed at 0.75 s means 0 ms.
        rpc(sync, floats(4, 0.75f));
        Host.frame(0.5f);
        // The rate is the bytes counted over the 1.25 s, in kilobytes, rounded to one decimal.
        Assert.Equal(System.Math.Round(counted / 1.25 / 1000, 1) + " kb/sec sendrate", rate.text);
        // Weighted by how long each held, 125 ms for 0.75 s and 0 ms for 0.5 s average to 93.75 /
        // 1.25 = 75 ms.
        Assert.Equal("75 ms latency", latency.text);
    }

    [Fact]
    public void debugTableShowsClickedNetSyncBuffersAndConsoleScrolls()
    {
        new GameObject("camera").AddComponent<Camera>();
        SnapShotNetSync target = netSync(false);
        // Layer 8 is the one the click mask selects, and the collider gives the click something to
        // hit.
        target.gameObject.layer = 8;
        target.gameObject.AddComponent<BoxCollider2D>();
        target.transform.position = new Vector3(2, 0);
        target.sendBuf_snapShot_f[6] = 3;
        GameObject entry = Host.prefab("entry");
        entry.AddComponent<Text>();
        var ui = Host.set(new GameObject("ui").AddComponent<NetSyncTableDebugUI>(), "netSyncDataEntryPrefab", entry,
            "clickSelectTargetLayer", (LayerMask)(1 << 8), "leftClick", KeyCode.Mouse0, "keyFloat", KeyCode.F);
        var r = new Dictionary<string, RectTransform>();
        // Each private RectTransform field of the UI gets a new RectTransform, kept by field name
        // for the checks.
        foreach (FieldInfo x in typeof(NetSyncTableDebugUI).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            if (x.FieldType == typeof(RectTransform))
            {
                Host.set(ui, x.Name, r[x.Name] = new GameObject(x.Name, typeof(RectTransform)).GetComponent<RectTransform>());
            }
        }
        Text[] rows = { new GameObject("row").AddComponent<Text>(), new GameObject("row").AddComponent<Text>() };
        foreach (Text row in rows)
        {
            // Two text rows under the console transform receive the printed lines.
            row.transform.parent = r["consoleTransform"];
        }
        // F picks the float tables, and the left click at the mouse position selects the target.
        Host.press(KeyCode.F);
        Host.press(KeyCode.Mouse0);
        Host.moveMouse(new Vector3(520, 300));
        Host.frame();
        // Row 6 of the send table names x and shows the 3 put in entry 6; row 5 of the receive
        // table shows health 0.
        Assert.Equal("x\t\t3", r["floatSendTableTransform"].GetChild(6).GetComponent<Text>().text);
        Assert.Equal("health\t\t0", r["floatReceiveTableTransform"].GetChild(5).GetComponent<Text>().text);
        Assert.True(r["floatTableTransform"].gameObject.activeSelf);
        // The bool table stays hidden while the float tables show.
        Assert.False(r["boolTransform"].gameObject.activeSelf);
        NetSyncTableDebugUI.printString("a");
        NetSyncTableDebugUI.printString("b");
        // Printed lines fill the console rows in order.
        Assert.Equal("a b", rows[0].text + " " + rows[1].text);
    }

    [Fact]
    public void dedicatedServerRelaysClientCommandInItsNextBroadcast()
    {
        Host.isServer = true;
        SnapShotNetSync copy = netSync(false);
        // The first broadcast goes out within 0.25 s.
        Host.frame(0.25f);
        int one = sent;
        Host.frame(0.03125f);
        // A command arrives between frames.
        cmd(copy, floats(4, 0.25f));
        Host.frame(0.03125f);
        // The next frame sends again before the rate's interval is up, and the copy's send buffer
        // carries the command's value.
        Assert.Equal(2 * one, sent);
        Assert.Equal(0.25f, copy.sendBuf_snapShot_f[4]);
        Host.frame(0.03125f);
        // One frame later nothing more is sent.
        Assert.Equal(2 * one, sent);
    }

    [Fact]
    public void dedicatedServerNeverRunsBroadcastOnItsOwnCopies()
    {
        Host.isServer = true;
        SnapShotNetSync copy = netSync(false);
        // A command setting entry 6 to 3 arrives before the frame.
        cmd(copy, floats(6, 3));
        Host.frame(0.25f);
        Assert.True(sent > 0);
        // Bool entry 1 is set in what the copy sends but not in what it receives, while the
        // command's float did reach its receive buffer.
        Assert.True(copy.sendBuf_snapShot_b[1]);
        Assert.False(copy.receiveBuf_snapShot_b[1]);
        Assert.Equal(3, copy.receiveBuf_snapShot_f[6]);
    }
}
