/*
 * Tests MGColorMesh, which rebuilds a MeshFilter's mesh from added quads on each host step. It
 * covers both the fading double-buffered mode and the single-buffered mode whose quads can be
 * moved or recoloured, plus the triangle budget and optimizeMesh. The assembly attribute turns off
 * parallel runs for every test class, which the others need because they share static singletons
 * and Console.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MGColorMeshTests
{
    /// <summary>
    /// triangles is the capacity passed to initMesh. Each quad uses two triangles.
    /// </summary>
    static MGColorMesh newMesh(MGColorMesh.ENUM_ObjectMode mode, int triangles)
    {
        GameObject go = new GameObject("colorMesh");
        MeshFilter mf = go.AddComponent<MeshFilter>();
        MGColorMesh cm = go.AddComponent<MGColorMesh>();
        cm.objectMode = mode;
        cm.initMesh(mf, triangles);
        return cm;
    }

    [Fact]
    public void QuadsFillTheMeshEachFrame()
    {
        MGColorMesh cm = newMesh(MGColorMesh.ENUM_ObjectMode.triangles_doubleBufferedWithLifespanAndFade, 10);
        // Size is a half-extent: a quad at (10,0,0) with size (1,2) spans x 9 to 11 and y -2 to 2,
        // giving vertex 0 at (9,2,0) and vertex 5 at (11,-2,0). Six vertices per quad put the
        // second quad's colours from vertex 6.
        cm.addQuad(new Vector3(10, 0, 0), new Vector2(1, 2), Color.red);
        cm.addQuad(Vector3.zero, new Vector2(1, 1), Color.white, 0.25F);
        Host.Step(0.02F);

        Mesh m = cm.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, m.triangles);
        Assert.Equal(new Vector3(9, 2, 0), m.vertices[0]);
        Assert.Equal(new Vector3(11, -2, 0), m.vertices[5]);
        Assert.Equal(Color.red, m.colors[3]);
        Assert.Equal(Color.white, m.colors[6]);
    }

    [Fact]
    public void FadingTrianglesDimAllChannelsAndLeaveWhenSpent()
    {
        MGColorMesh cm = newMesh(MGColorMesh.ENUM_ObjectMode.triangles_doubleBufferedWithLifespanAndFade, 10);
        cm.addQuad(Vector3.zero, new Vector2(1, 1), Color.white, 0.5F);
        cm.addQuad(Vector3.zero, new Vector2(1, 1), Color.red);
        Mesh m = cm.GetComponent<MeshFilter>().mesh;

        // After two 0.02 s steps, the white quad given 0.5 is drawn at half value in every
        // channel, alpha included. By the third step it no longer leads the vertex list, and after
        // the fourth only one quad is left.
        Host.Step(0.02F);
        Host.Step(0.02F);
        Assert.Equal(12, m.triangles.Length);
        Assert.Equal(new Color(0.5F, 0.5F, 0.5F, 0.5F), m.colors[0]);

        Host.Step(0.02F);
        Assert.Equal(Color.red, m.colors[0]);
        Host.Step(0.02F);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, m.triangles);
    }

    [Fact]
    public void MovingAQuadMovesBothTriangles()
    {
        MGColorMesh cm = newMesh(MGColorMesh.ENUM_ObjectMode.triangles_singleBufferedWithMovement, 10);
        MGQuad q = cm.addQuad(Vector3.zero, new Vector2(1, 1), Color.white);
        // Moving the quad to (5,-3) shifts all six vertices, so the corners become (4,-2) and
        // (6,-4).
        q.x = 5;
        q.y = -3;
        Host.Step(0.02F);
        Vector3[] v = cm.GetComponent<MeshFilter>().mesh.vertices;
        Assert.Equal(new Vector3(4, -2, 0), v[0]);
        Assert.Equal(new Vector3(6, -4, 0), v[5]);

        // The z of 7 carries into every vertex. setColor(0,1) recolours only triangle 0 (vertices
        // 0 to 2), leaving vertex 3 white. setVertices(1,1) replaces triangle 1's points relative
        // to the quad, so Vector3.up lands at (0,1,7) as vertex 4.
        q.position = new Vector3(0, 0, 7);
        cm.setColor(0, 1, Color.red);
        cm.setVertices(1, 1, new[] { Vector3.zero, Vector3.up, Vector3.right });
        Host.Step(0.02F);
        Mesh m = cm.GetComponent<MeshFilter>().mesh;
        Assert.Equal(new Vector3(-1, 1, 7), m.vertices[0]);
        Assert.Equal(new Vector3(0, 1, 7), m.vertices[4]);
        Assert.Equal(Color.red, m.colors[2]);
        Assert.Equal(Color.white, m.colors[3]);
    }

    [Fact]
    public void BudgetRefusesAQuadAndOptimizeComputesBoundsAndNormals()
    {
        // A budget of 3 triangles fits one quad. The second quad would need 2 more, so addQuad
        // returns null.
        MGColorMesh cm = newMesh(MGColorMesh.ENUM_ObjectMode.triangles_singleBufferedWithMovement, 3);
        Assert.NotNull(cm.addQuad(Vector3.zero, new Vector2(2, 1), Color.white));
        Assert.Null(cm.addQuad(Vector3.zero, new Vector2(1, 1), Color.white));

        // The single quad of half size (2,1) gives bounds of 4 by 2, and its normals face -z.
        cm.optimizeMesh();
        Mesh m = cm.GetComponent<MeshFilter>().mesh;
        Assert.Equal(6, m.triangles.Length);
        Assert.Equal(new Vector3(4, 2, 0), m.bounds.size);
        Assert.Equal(new Vector3(0, 0, -1), m.normals[0]);
    }
}
