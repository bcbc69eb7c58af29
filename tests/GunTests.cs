/*
 * Tests picking up, holding, firing and bullet flight on a dedicated server that hosts one
 * client's player. The constructor builds the scene, and command plays the client's part: it packs
 * use, drop, active slot and x into a snapshot command, gives it to the server's copy of the
 * player and runs a frame. Results are read from that copy's send buffers, where go entries 1 to 3
 * hold the slots and float entry 5 falls from 100 by each hit's damage. Bullets from the bullet
 * helper stop at the terrain layer unless a test changes their wall mask.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class GunTests : HostTest
{
    /// <summary>
    /// The server's copy of the client's player, and the two components that the tests feed
    /// commands to and read buffers from.
    /// </summary>
    GameObject player;
    SnapShotNetSync net;
    InventoryEquipmentNetSync inv;

    // A dedicated server with one client's player at the origin.
    public GunTests()
    {
        Host.isServer = true;
        Game.setUp();
        new GameObject("camera").AddComponent<Camera>();
        player = Object.Instantiate(Game.playerPrefab);
        net = player.GetComponent<SnapShotNetSync>();
        inv = player.GetComponent<InventoryEquipmentNetSync>();
    }

    /// <summary>
    /// Puts a fresh gun clone on the x axis; the tests use x 1, one unit from the player, which is
    /// close enough for the use key to pick it up.
    /// </summary>
    static GameObject gun(float x) => Object.Instantiate(Game.gunPrefab, new Vector3(x, 0), Quaternion.identity);

    /// <summary>
    /// A gun counts as shown when its child named renderer is active by its own flag, whatever its
    /// parents' state.
    /// </summary>
    static bool shown(GameObject gun) => gun.transform.Find("renderer").gameObject.activeSelf;

    // The client's command reaches the server's copy, then a frame runs.
    void command(bool use = false, bool drop = false, short slot = 1, float x = 0)
    {
        // Short entry 4 carries the active slot and float entry 6 the x position; every other
        // entry stays zero.
        var s = new short[5];
        s[4] = slot;
        var f = new float[7];
        f[6] = x;
        // Bool entries 2 and 5 are use and drop; the command goes straight to the server's copy,
        // and the frame after it lets the result show.
        net.Cmd_SendSnapShot(new[] { false, false, use, false, false, drop }, s, f, new GameObject[0]);
        Host.frame();
    }

    BulletNew bullet(Vector3 position, float angle, bool authority, int mask)
    {
        // The wall mask holds only the terrain layer, so the bullet stops at terrain; Host.set
        // returns the component for the rest of the setup.
        BulletNew b = Host.set(new GameObject("bullet").AddComponent<BulletNew>(), "wallMask", (LayerMask)(1 << Game.terrainLayer));
        b.transform.position = position;
        // The bullet flies along its right axis, so angle 0 sends it to +x, -90 to -y and 90 to
        // +y.
        b.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
        b.damage = 40;
        b.speed = 60;
        b.hasAuthority = authority;
        b.damageMask = mask;
        b.shooter = new GameObject("shooter");
        return b;
    }

    [Fact]
    public void serverPicksUpForClientWhoseCopyGetsSlotsAndBullets()
    {
        GameObject g = gun(1);
        command(use: true);
        // The server put the gun into the player's active slot on the use command.
        Assert.Same(g, inv.getActiveSlot());

        Host.isServer = false;
        Host.isClient = true;
        GameObject copy = Object.Instantiate(Game.playerPrefab);
        Host.setLocalPlayer(copy, true);
        var copyNet = copy.GetComponent<SnapShotNetSync>();
        var copyInv = copy.GetComponent<InventoryEquipmentNetSync>();
        // The client copy receives, as a broadcast, the arrays that the server's copy has buffered
        // to send.
        copyNet.Rpc_BroadcastSnapShot(net.sendBuf_snapShot_b, net.sendBuf_snapShot_s, net.sendBuf_snapShot_f, net.sendBuf_snapShot_go);
        Host.frame();
        // Ownership and the active slot reach the client copy through the go entries, and its
        // local player view reads the gun's 30 bullets.
        Assert.True(copyInv.isActiveSlot(g) && copyInv.isOwned(g));
        Assert.Equal(30, copyInv.getActiveBullet_localPlayer());

        // Key 2 selects the second slot, which is empty, and the choice goes into short entry 4 of
        // what the client sends.
        Host.press(KeyCode.Alpha2);
        Host.frame();
        Assert.Null(copyInv.getActiveSlot());
        Assert.Equal(2, copyNet.sendBuf_snapShot_s[4]);
    }

    [Fact]
    public void ownedGunFollowsItsHolderAndFiresSpreadPellets()
    {
        GameObject g = gun(1);
        // The private pellet count of 5 makes one shot spawn five bullets.
        GunNew gn = Host.set(g.GetComponent<GunNew>(), "pellet", 5);
        command(use: true);
        player.transform.position = new Vector3(1, 1);
        player.transform.rotation = Quaternion.AngleAxis(90, Vector3.forward);
        Host.frame();
        // One frame later the held gun matches its holder's position and rotation, and its
        // collider and network transform are off while it is held.
        Assert.True(g.transform.position == player.transform.position && g.transform.rotation == player.transform.rotation);
        Assert.False(g.GetComponent<BoxCollider2D>().enabled || g.GetComponent<NetworkTransform>().enabled);

        // Fires with authority at the player layer; each pellet starts at the muzzle with speed
        // 100 rather than the helper's 60, is credited to the player and points within 5 degrees
        // of the gun.
        gn.shoot(true, 1 << Game.playerLayer);
        BulletNew[] pellets = Object.FindObjectsOfType<BulletNew>();
        Assert.Equal(5, pellets.Length);
        Assert.All(pellets, p => Assert.True((Vector2)p.transform.position == gn.getMuzzle() && p.damage == 40 && p.speed == 100
            && p.hasAuthority && p.damageMask == 1 << Game.playerLayer && p.shooter == player
            && Mathf.Abs(Mathf.DeltaAngle(p.transform.rotation.eulerAngles.z, gn.getAngle())) <= 5));
        // More than one distinct angle shows the pellets do not all share one direction.
        Assert.True(pellets.Select(p => p.transform.rotation.eulerAngles.z).Distinct().Count() > 1);
        // The gun's first particle system, its muzzle flash, plays.
        Assert.True(g.GetComponentsInChildren<ParticleSystem>()[0].isPlaying);

        // hasCoolDown is false right after the shot and true once 0.1 s has passed.
        Assert.False(gn.hasCoolDown());
        Host.frame(0.1f);
        Assert.True(gn.hasCoolDown());
        // With one bullet left, a shot with an empty mask still uses it up.
        gn.bullet = 1;
        Assert.True(gn.hasBullet());
        gn.shoot(true, 0);
        Assert.False(gn.hasBullet());
    }

    [Fact]
    public void gunWithoutMuzzleFieldFlashesAtItsMuzzleChild()
    {
        // Clearing muzzleTransform on the prefab before instantiating makes the clone start
        // without it.
        Host.set(Game.gunPrefab.GetComponent<GunNew>(), "muzzleTransform", null);
        GameObject g = gun(1);
        Host.frame();
        // With the gun at x 1, its muzzle child stands at (2, 0), and after a frame the flash's
        // particle system stands there too.
        Assert.True(g.GetComponent<GunNew>().getMuzzle() == new Vector2(2, 0)
            && g.GetComponentsInChildren<ParticleSystem>()[0].transform.position == new Vector3(2, 0));
    }

    [Fact]
    public void bulletFliesAlongItsRightAxisAndDamagesWhatItHits()
    {
        // Facing -90 from (0, 5), the bullet heads down toward the player at the origin.
        BulletNew b = bullet(new Vector3(0, 5), -90, true, 1 << Game.playerLayer);
        Host.frame();
        // At speed 60 one frame moves it exactly 1 unit.
        Assert.True(b.transform.position == new Vector3(0, 4));
        Host.frames(6);
        // Six more frames would reach y -2; it stops at y 0.5 instead, short of the player at the
        // origin.
        Assert.True(b.transform.position == new Vector3(0, 0.5f));
        // Float entry 5 of the player's copy has fallen from 100 by the bullet's 40 damage.
        Assert.Equal(60, net.sendBuf_snapShot_f[5]);
    }

    [Fact]
    public void offlineRangeFiresEveryGunWithoutAuthorityAsCooldownAllows()
    {
        GunNew[] guns = null;
        Host.build(() => {
            guns = new[] { gun(1), gun(5) }.Select(g => g.GetComponent<GunNew>()).ToArray();
            new GameObject("range").AddComponent<OfflineGunShooter>();
        });
        // 20 frames of 0.05 s make one second of firing.
        Host.frames(20, 0.05f);
        // The range leaves each gun disabled, without a network identity or transform, and with
        // its bullet count still at 20.
        Assert.All(guns, g => Assert.True(!g.enabled && g.bullet == 20
            && g.GetComponent<NetworkIdentity>() == null && g.GetComponent<NetworkTransform>() == null));
        BulletNew[] bullets = Object.FindObjectsOfType<BulletNew>();
        // 20 bullets in that second across both guns, the same as each gun firing once per 0.1 s;
        // none has authority.
        Assert.Equal(20, bullets.Length);
        Assert.All(bullets, b => Assert.False(b.hasAuthority));
    }

    [Fact]
    public void pickupFillsFirstFreeSlotSkipsHeldGunAndDropEmptiesOnlyActiveSlot()
    {
        // A held gun whose script is off keeps its collider on, so the use key finds it again.
        GameObject g1 = gun(1);
        g1.GetComponent<GunNew>().enabled = false;
        command(use: true);
        command();
        command(use: true);
        // The second use finds g1 again but does not also put it into slot 2.
        Assert.Null(net.sendBuf_snapShot_go[2]);
        g1.GetComponent<GunNew>().enabled = true;
        command();

        // g2 lies where g1 was picked up; use puts it into slot 2, the first free slot.
        GameObject g2 = gun(1);
        command(use: true);
        // Drop with slot 1 active empties only slot 1, so g1 leaves the inventory and g2 stays in
        // slot 2.
        command(drop: true);
        Assert.True(net.sendBuf_snapShot_go[1] == null && net.sendBuf_snapShot_go[2] == g2);
        // Use then takes g1 back into the freed slot 1 and leaves slot 3 empty.
        command(use: true);
        Assert.True(net.sendBuf_snapShot_go[1] == g1 && net.sendBuf_snapShot_go[3] == null);
    }

    [Fact]
    public void gunShowsOnlyInItsOwnersActiveSlotAndStaysWhereDropped()
    {
        // g1 goes to slot 1 and g2 to slot 2, and the default command keeps slot 1 active.
        GameObject g1 = gun(1);
        command(use: true);
        command();
        GameObject g2 = gun(1);
        command(use: true);
        Assert.True(shown(g1) && !shown(g2));
        // Switching to slot 2 hides g1 and shows g2.
        command(slot: 2);
        Assert.True(!shown(g1) && shown(g2));

        // Drop with slot 2 active releases g2 where it stands.
        command(slot: 2, drop: true);
        Vector3 dropped = g2.transform.position;
        // Five commands carrying x 3: g1 keeps to the player while g2 stays where it was dropped.
        for (int i = 0; i < 5; i++) { command(x: 3); }
        Assert.True(g2.transform.position == dropped && g1.transform.position == player.transform.position);
        // The dropped gun is visible and its collider is on again, so the use key can find it.
        Assert.True(shown(g2) && g2.GetComponent<BoxCollider2D>().enabled);
    }

    [Fact]
    public void bulletWithoutAuthorityOrOutsideItsMaskOrAtAWallDoesNoDamage()
    {
        // A wall centred at x -3 and 1 wide has its near face at x -3.5.
        Game.wall(new Vector3(-3, 0), new Vector2(1, 4));
        BulletNew atWall = bullet(new Vector3(-5, 0), 0, true, 1 << Game.playerLayer);
        // This bullet has no authority; it flies down onto the player.
        bullet(new Vector3(0, 5), -90, false, 1 << Game.playerLayer);
        // Stops at the player, whose layer only its wall mask holds.
        BulletNew outside = Host.set(bullet(new Vector3(0, -5), 90, true, 1 << Game.gunLayer), "wallMask", (LayerMask)(1 << Game.playerLayer));
        Host.frames(10);
        // From x -5 the first bullet stops at the wall's face, and the last stops at y -0.5, below
        // the player.
        Assert.True(atWall.transform.position == new Vector3(-3.5f, 0) && outside.transform.position == new Vector3(0, -0.5f));
        // Float entry 5 stays at 100: neither bullet that reached the player did damage.
        Assert.Equal(100, net.sendBuf_snapShot_f[5]);
    }
}
