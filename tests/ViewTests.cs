/*
 * Tests character control, cameras, authority tint, layout refresh and debug drawing against the
 * Host harness's recorded frames and lines. call invokes a private CharacterControlNetBase method
 * by name with one target point. zoomsWithin scrolls far out and then far in and expects the
 * camera to stop at each bound. drew looks for a recorded line between two points in either
 * direction, and near compares vectors exactly, printing both on failure.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ViewTests : HostTest
{
    static void near(Vector3 a, Vector3 b) { Assert.True(a == b, $"{a} != {b}"); }

    static void call(CharacterControlNetBase control, string method, Vector2 target) {
        typeof(CharacterControlNetBase).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { target });
    }

    // Scrolling far either way stops at the zoom bounds.
    static void zoomsWithin(Camera camera, float min, float max) {
        // Scrolling down zooms out to the upper bound, and scrolling up zooms in to the lower one.
        Host.scroll(-40);
        Host.frame();
        Assert.Equal(max, camera.orthographicSize);
        Host.scroll(40);
        Host.frame();
        Assert.Equal(min, camera.orthographicSize);
    }

    [Fact]
    public void characterControlPushesSnapsAndTurnsItsBody()
    {
        GameObject npc = new GameObject("npc");
        Rigidbody2D rb = npc.AddComponent<Rigidbody2D>();
        NPCControlNetView control = npc.AddComponent<NPCControlNetView>();
        Host.frame(0.1f);
        // A force of 1000/s for 0.1 s on a mass of 1: 10 units/s.
        call(control, "Move", new Vector2(3, 4));
        Host.frame(0.1f);
        // Direction (3, 4) has length 5, so 10 units/s splits into (6, 8).
        near(new Vector2(6, 8), rb.velocity);
        rb.velocity = Vector2.zero;
        // SnapTo places the body at the point directly.
        call(control, "SnapTo", new Vector2(5, 0));
        near(new Vector2(5, 0), rb.position);
        // MoveTo from (5, 0) toward (5, -3) pushes straight down at the same 10 units/s.
        call(control, "MoveTo", new Vector2(5, -3));
        Host.frame(0.1f);
        near(new Vector2(0, -10), rb.velocity);
        // Facing down is -90 degrees.
        call(control, "lookAt", rb.position + Vector2.down);
        Assert.Equal(-90, rb.rotation, 3);
        // 30% of the way to 180, the short way round.
        call(control, "lookAtStep", rb.position + Vector2.left);
        // From -90 the short way to 180 runs 90 degrees further negative; 30% of that is 27,
        // giving -117.
        Assert.Equal(-117, rb.rotation, 3);
    }

    [Fact]
    public void playerCameraFollowsItsOwnPlayerAndZoomsWithinBounds()
    {
        Host.isClient = true;
        Game.setUp();
        Host.load("Play");
        Camera camera = Camera.main;
        GameObject player = Object.FindObjectsOfType<PlayerControlNetSync>().Single().gameObject;
        // Before its player is local, scrolling leaves the camera at size 5.
        Host.scroll(-10);
        Host.frame();
        Assert.Equal(5, camera.orthographicSize);
        Host.setLocalPlayer(player, true);
        Host.press(KeyCode.D);
        Host.frames(20);
        Assert.True(player.transform.position.x > 0);
        // Once the player is local, the camera sits 10 units behind it.
        near(player.transform.position + Vector3.back * 10, camera.transform.position);
        zoomsWithin(camera, 10, 30);
    }

    [Fact]
    public void spectatorMovesByKeysWithTheCameraAndZoomsWithinBounds()
    {
        Game.setUp();
        Camera camera = new GameObject("camera").AddComponent<Camera>();
        camera.transform.position = Vector3.back * 10;
        GameObject spectator = Object.Instantiate(Game.spectatorPrefab, Vector3.zero, Quaternion.identity);
        Host.press(KeyCode.W);
        Host.press(KeyCode.A);
        Host.frames(20);
        Vector3 position = spectator.transform.position;
        Assert.True(position.y > 0);
        // W and A move it up and left by equal amounts, along a pure diagonal.
        Assert.Equal(-position.x, position.y, 4);
        near(position + Vector3.back * 10, camera.transform.position);
        // The spectator's camera zooms between 5 and 30, against 10 to 30 for the player's.
        zoomsWithin(camera, 5, 30);
    }

    [Fact]
    public void authorityTintIsBlueOnlyWhileThisCopyHasAuthority()
    {
        Host.isClient = true;
        GameObject character = new GameObject("character");
        SpriteRenderer sprite = character.AddComponent<SpriteRenderer>();
        character.AddComponent<IdentifyLocalAuthorityBlue>();
        Host.setAuthority(character, true);
        Host.frame();
        Assert.Equal(Color.blue, sprite.color);
        Host.setAuthority(character, false);
        Host.frame();
        // Losing authority turns the sprite back to white.
        Assert.Equal(Color.white, sprite.color);
    }

    [Fact]
    public void layoutTogglesEachFrameForTheGivenSecondsThenStays()
    {
        GameObject panel = new GameObject("panel");
        VerticalLayoutGroup layout = panel.AddComponent<VerticalLayoutGroup>();
        FixLayoutOnEnabled fix = panel.AddComponent<FixLayoutOnEnabled>();
        Host.frame(0.1f);
        // forceUpdate starts toggling the layout for 0.35 s.
        fix.forceUpdate(0.35f);
        var seen = new List<bool>();
        for (int i = 0; i < 5; i++) {
            Host.frame(0.1f);
            seen.Add(layout.enabled);
        }
        // Three toggles from enabled, at 0.1, 0.2 and 0.3 s, leave it disabled, and nothing
        // changes at 0.4 or 0.5 s.
        Assert.Equal(new[] { false, true, false, false, false }, seen);
    }

    [Fact]
    public void debugDrawingDrawsCirclesCastOutlinesAndArrows()
    {
        // A circle of radius 2 about (2, 1), whose first chord starts at the top, (2, 3).
        DebugDraw.DrawEllipse(new Vector3(2, 1), 2, Color.red);
        // A loop of 32 chords of 11.25 degrees from the top.
        Assert.Equal(32, Host.lines.Count);
        near(new Vector3(2, 3), Host.lines[0].start);
        for (int i = 0; i < 32; i++) {
            Host.Line l = Host.lines[i];
            Assert.Equal(2, Vector3.Distance(l.end, new Vector3(2, 1)), 4);
            // Each chord spans 11.25 degrees, so its length is 2 × 2 × sin 5.625°.
            Assert.Equal(4 * Mathf.Sin(5.625f * Mathf.Deg2Rad), Vector3.Distance(l.start, l.end), 4);
            // Each chord starts where the one before it ended, and the 32nd closes back on the
            // first.
            near(Host.lines[(i + 1) % 32].start, l.end);
        }
        Host.lines.Clear();
        DebugDraw.DrawCircleCast(Vector2.zero, new Vector2(4, 0), 1, Color.red);
        // A circle cast of radius 1 from the origin to (4, 0) draws 32 chords round each end
        // circle and 2 sides.
        Assert.Equal(66, Host.lines.Count);
        for (int i = 0; i < 64; i++) {
            Assert.Equal(1, Vector3.Distance(Host.lines[i].end, new Vector3(i < 32 ? 0 : 4, 0)), 4);
        }
        // The sides run along y ±1.
        drew(0, 1, 4, 1);
        drew(0, -1, 4, -1);
        // This overload takes a direction and a distance: 3 along (0, 2) ends the cast at (0, 3),
        // with its sides at x ±1.
        DebugDraw.DrawCircleCast(Vector2.zero, 1, new Vector2(0, 2), 3, Color.green);
        drew(-1, 0, -1, 3);
        drew(1, 0, 1, 3);
        DebugDraw.DrawArrow(Vector2.zero, new Vector2(4, 0), 30, 1, Color.red);
        // Each head line is 1 long at 30 degrees to the shaft, so it ends cos 30° back from the
        // tip and sin 30° = 0.5 to the side.
        float back = 4 - Mathf.Cos(30 * Mathf.Deg2Rad);
        drew(0, 0, 4, 0);
        drew(4, 0, back, 0.5f);
        drew(4, 0, back, -0.5f);
    }

    // A line between the two points, either way round.
    static void drew(float x0, float y0, float x1, float y1) {
        Vector3 a = new Vector3(x0, y0), b = new Vector3(x1, y1);
        Assert.Contains(Host.lines, l => l.start == a && l.end == b || l.start == b && l.end == a);
    }
}
