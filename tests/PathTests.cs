/*
 * Tests node generation round terrain colliders, node linking, gizmo drawing and path finding.
 * generate sets up the game, gives a Node_Generator its node prefab and terrain mask, optionally
 * adds an L-shaped polygon on the terrain layer, and builds the nodes in one call;
 * connectNodesInWorkSpace then links them. at finds the one node within 0.01 of a point, or null.
 * Nodes stand out from convex corners along the corner's diagonal, with none at concave corners or
 * inside terrain.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PathTests : HostTest
{
    /// <summary>
    /// A 0.1 step along a 45 degree diagonal moves 0.1 × cos 45° ≈ 0.0707 on each axis; c places a
    /// node off a corner at 1.
    /// </summary>
    const float g = 0.0707f, c = 1 + g; // nodes stand 0.1 out from a corner, along its diagonal

    static Node_Generator generate(Vector2[] outline = null)
    {
        Game.setUp();
        Node_Generator generator = Host.set(new GameObject("generator").AddComponent<Node_Generator>(),
            "prefabNode", Game.nodePrefab, "terrainMask", (LayerMask)(1 << Game.terrainLayer));
        if (outline != null)
        {
            GameObject go = new GameObject("L") { layer = Game.terrainLayer };
            go.AddComponent<PolygonCollider2D>().SetPath(0, outline);
        }
        generator.generateNodesInFrame();
        return generator;
    }

    static Node at(float x, float y)
    {
        // SingleOrDefault throws if two nodes stand within 0.01 of the point.
        return Object.FindObjectsOfType<Node>().SingleOrDefault(n => Vector2.Distance(n.transform.position, new Vector2(x, y)) < 0.01f);
    }

    // Counter-clockwise, with a concave corner at (1, 1).
    static readonly Vector2[] lShape = { new(0, 0), new(2, 0), new(2, 1), new(1, 1), new(1, 2), new(0, 2) };

    [Fact]
    public void generatorLinksCornerNodesBothWaysAndCleansThem()
    {
        // A 2 by 2 box at the origin has its corners at ±1, so its nodes stand at ±c.
        Game.wall(Vector3.zero, new Vector2(2, 2));
        Node_Generator generator = generate();
        generator.connectNodesInWorkSpace();
        Node tr = at(c, c), tl = at(-c, c);
        Assert.Equal(4, new[] { tr, tl, at(-c, -c), at(c, -c) }.Distinct().Count(n => n != null));
        Assert.DoesNotContain(at(-c, -c), tr.neighboor); // the box blocks the diagonal

        Host.drawGizmos();
        // Each of the four nodes links to its two side neighbours, drawn in green: 8 lines.
        Assert.Equal(8, Host.gizmoLines.Count(l => l.color == Color.green));
        // A white line reaches √2 further out along the diagonal from the top-right node: 1.0707 +
        // 1.414 ≈ 2.485.
        Assert.Contains(Host.lines, l => l.color == Color.white && Vector3.Distance(l.end, new Vector3(2.485f, 2.485f)) < 0.01f);
        // A blue line ends 2 units left of the top-right node, at x c - 2.
        Assert.Contains(Host.lines, l => l.color == Color.blue && Vector3.Distance(l.end, new Vector3(c - 2, c)) < 0.01f);
        // With one direction of the top link removed, the red line that results ends at tl, the
        // node that no longer lists tr.
        tl.neighboor.Remove(tr);
        Host.gizmoLines.Clear();
        Host.drawGizmos();
        Assert.Equal(tl.transform.position, Host.gizmoLines.Single(l => l.color == Color.red).end);

        // Cleaning removes every node.
        generator.cleanNodesInWorkSpace();
        Assert.Empty(Object.FindObjectsOfType<Node>());
    }

    [Fact]
    public void concaveCornerAndCornerInsideTerrainGetNoNode()
    {
        Game.wall(new Vector3(-5, 0), new Vector2(2, 2));
        Game.wall(new Vector3(-4, 1), new Vector2(2, 2)); // its corner (-5, 0) lies in the first
        GameObject circle = new GameObject("circle") { layer = Game.terrainLayer };
        circle.AddComponent<CircleCollider2D>().radius = 1;
        circle.transform.position = new Vector3(9.5f, 0);
        generate(lShape);
        Node[] nodes = Object.FindObjectsOfType<Node>();
        // 5 L corners (none off (1, 1)), 3 of each box, 5 of the 8 round the circle (radius 1.1):
        // 3 fall past the frame's edge at x 10
        Assert.Equal(16, nodes.Length);
        // A node off the concave corner would fall inside the L at (1 - g, 1 - g); none is there.
        Assert.Null(at(1 - g, 1 - g));
        // The second box's corner at (-5, 0) lies inside the first box, so it gets no node at (-5
        // - g, -g).
        Assert.Null(at(-5 - g, -g));
        // Circle nodes stand 1 + 0.1 from its centre.
        Assert.Equal(5, nodes.Count(n => Mathf.Abs(Vector2.Distance(n.transform.position, circle.transform.position) - 1.1f) < 0.01f));
        // convex corners draw their two sides before the terrain check; the concave one draws none
        Assert.Equal(2 * (5 + 4 + 4 + 5), Host.lines.Count);
    }

    [Fact]
    public void cornerNodesStandRoundCollidersOffsetFromTheirTransforms()
    {
        // The collider's offset lifts the box by 2, so its nodes surround (-5, 2) rather than its
        // transform.
        Game.wall(new Vector3(-5, 0), new Vector2(2, 2)).offset = new Vector2(0, 2);
        GameObject round = new GameObject("circle") { layer = Game.terrainLayer };
        round.transform.position = new Vector3(5, 0);
        CircleCollider2D circle = round.AddComponent<CircleCollider2D>();
        circle.radius = 1;
        circle.offset = new Vector2(0, 2);
        PolygonCollider2D l = new GameObject("L") { layer = Game.terrainLayer }.AddComponent<PolygonCollider2D>();
        l.SetPath(0, lShape);
        l.offset = new Vector2(0, -4);
        generate();
        Assert.Equal(4, new[] { at(-5 + c, 2 + c), at(-5 - c, 2 + c), at(-5 - c, 2 - c), at(-5 + c, 2 - c) }.Count(n => n != null));
        // All eight ring nodes surround the circle's offset centre (5, 2), all inside the frame
        // here.
        Assert.Equal(8, Object.FindObjectsOfType<Node>().Count(n => Mathf.Abs(Vector2.Distance(n.transform.position, new Vector2(5, 2)) - 1.1f) < 0.01f));
        // The L's corner (2, 0), shifted by (0, -4), gets its node at (2 + g, -4 - g).
        Assert.NotNull(at(2 + g, -4 - g));
    }

    [Fact]
    public void agentGetsShortestPathAndFollowsItToToPos()
    {
        new GameObject("path finder").AddComponent<PathFind>();
        generate(lShape).connectNodesInWorkSpace();
        AIController agent = new GameObject("agent").AddComponent<AIController>();
        agent.toPos = new Vector2(-1, 3);
        Host.frame();
        agent.fromPos = new Vector2(3, -1); // a changed end point queues the agent again
        Host.frame();
        // round the notch: 3 hops, shorter than the 2 by the corner at (0, 0)
        Node[] path = { at(2 + g, -g), at(2 + g, c), at(c, 2 + g), at(-g, 2 + g) };
        Assert.Equal(path, agent.nodePath);

        // Standing by the first node, the agent is sent on to the second.
        agent.transform.position = new Vector3(2, -0.2f);
        Assert.Equal((Vector2)path[1].transform.position, agent.getMoveToPosFromPath());
        // Reaching each later node in turn moves the agent along the path.
        foreach (Node node in path.Skip(1))
        {
            agent.transform.position = node.transform.position;
            agent.getMoveToPosFromPath();
        }
        // Past the last node the agent is sent to toPos itself.
        Assert.Equal(new Vector2(-1, 3), agent.getMoveToPosFromPath());
    }

    [Fact]
    public void pathFindServesQuotaPerFrameAndUnlinkedNodesGiveEmptyPath()
    {
        // At most two agents are served per frame.
        Host.set(new GameObject("path finder").AddComponent<PathFind>(), "processQuota", 2);
        // Two nodes with no links between them.
        new GameObject("a").AddComponent<Node>();
        new GameObject("b").AddComponent<Node>().transform.position = new Vector3(5, 0);
        AIController[] agents = Enumerable.Range(0, 3).Select(i => new GameObject("agent").AddComponent<AIController>()).ToArray();
        foreach (AIController agent in agents)
        {
            agent.toPos = new Vector2(5, 0);
            agent.nodePath = null; // only a served agent gets a path list
        }
        Host.frame();
        // The first frame serves two agents and leaves the third still waiting.
        Assert.Equal(new[] { false, false, true }, agents.Select(a => a.needNav));
        Host.frame();
        // Each agent ends with an empty path, as no link joins the nodes.
        Assert.All(agents, a => Assert.Empty(a.nodePath));
    }
}
