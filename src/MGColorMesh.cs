/*
 * Gathers many independently owned triangles into one Unity mesh that is rebuilt on every Update.
 * initMesh must run first: it sizes flat vertex and color arrays at three entries per triangle and
 * creates two triangle arrays. addTriangle and addQuad append to the current array, and Update
 * then expands each stored triangle into three unshared vertices, offset by the triangle's
 * position, with sequential indices. In the lifespan-and-fade mode, Update also ages each
 * triangle, copies the survivors into the other array and swaps the two, so expired triangles drop
 * out. MGQuad moves its two triangles together by writing the same position into both.
 */
using UnityEngine;

/////////////////////////////////////////////////////
public class MGColorMesh : MonoBehaviour
{
    /// <summary>
    /// Update's switch has cases only for triangles_doubleBufferedWithLifespanAndFade and
    /// triangles_singleBufferedWithMovement.
    /// </summary>
    public enum ENUM_ObjectMode
    {
        triangles_doubleBufferedWithLifespanAndFade,
        triangles_singleBufferedWithMovement,
        triangles_static,
        quads_doubleBufferedWithLifespanAndFade,
        quads_singleBufferedWithMovement,
        quads_static,
    }
    public ENUM_ObjectMode objectMode;

    Vector3[] _vertices;
    Color[] _vcolors;
    MeshFilter _mf;
    Mesh _m;
    /// <summary>
    /// Number of filled slots at the front of _triangles_listCurrent; addTriangle and addQuad never
    /// push it past _maxTriangles.
    /// </summary>
    int _tNum = 0;
    /// <summary>
    /// Capacity in triangles, 100 unless initMesh receives an override; the vertex and color arrays
    /// hold three times this many entries.
    /// </summary>
    int _maxTriangles = 100;

    /// <summary>
    /// Backing storage for double buffering; Current and Alternate point at these two arrays and
    /// trade places after each fading Update.
    /// </summary>
    MGDynamicTriangle[] _triangles_listA;
    MGDynamicTriangle[] _triangles_listB;
    MGDynamicTriangle[] _triangles_listCurrent;
    MGDynamicTriangle[] _triangles_listAlternate;

    /// <summary>
    /// Passing -1 keeps the current capacity, so a fresh component holds 100 triangles; an override
    /// of 50 gives 50 triangle slots and 150 vertex and color entries.
    /// </summary>
    public void initMesh(MeshFilter inMeshFilter, int triangleCountOverride = -1)
    {
        if (triangleCountOverride != -1)
        {
            _maxTriangles = triangleCountOverride;
        }
        _mf = inMeshFilter;
        _m = _mf.mesh;
        //----------------------------------------
        _vertices = new Vector3[_maxTriangles * 3];
        //----------------------------------------
        _vcolors = new Color[_maxTriangles * 3];
        //----------------------------------------
        _triangles_listA = new MGDynamicTriangle[_maxTriangles];
        _triangles_listB = new MGDynamicTriangle[_maxTriangles];
        // The first frame fills list A, and the first fading Update moves the survivors into list
        // B.
        _triangles_listCurrent = _triangles_listA;
        _triangles_listAlternate = _triangles_listB;
    }

    /// <summary>
    /// The quad is centred on inPosition and extends inSize in each direction, so inSize (1,2)
    /// gives a 2 by 4 rectangle. It needs two free slots: with capacity 100 and 99 triangles
    /// stored, it returns null, so callers must check for null.
    /// </summary>
    public MGQuad addQuad(Vector3 inPosition, Vector2 inSize, Color inColor, float inFadeBy = 0)
    {
        if (_tNum >= _maxTriangles - 1)
        {
            Debug.LogWarning("### Ran out of triangles in MGColorMesh");
            return null;
        }

        // t1 covers top-left, top-right and bottom-left, and t2 covers bottom-left, top-right and
        // bottom-right; both start at lifespan 1, and an inFadeBy of 0 means they never fade.
        MGDynamicTriangle t1 = new MGDynamicTriangle(inPosition + new Vector3(-inSize.x, inSize.y, 0), inPosition + new Vector3(inSize.x, inSize.y, 0), inPosition + new Vector3(-inSize.x, -inSize.y, 0), inColor, inColor, inColor, 1f, inFadeBy);
        MGDynamicTriangle t2 = new MGDynamicTriangle(inPosition + new Vector3(-inSize.x, -inSize.y, 0), inPosition + new Vector3(inSize.x, inSize.y, 0), inPosition + new Vector3(inSize.x, -inSize.y, 0), inColor, inColor, inColor, 1f, inFadeBy);

        addTriangle(t1);
        addTriangle(t2);

        // The quad refers to the same triangle objects that sit in the list, so moving it changes
        // what the next Update draws.
        MGQuad quad = new MGQuad();
        quad.triangle_A = t1;
        quad.triangle_B = t2;
        return quad;
    }

    /// <summary>
    /// When the list is full the triangle is dropped without a warning.
    /// </summary>
    public void addTriangle(MGDynamicTriangle dTriangle)
    {
        if (_tNum >= _maxTriangles)
        {
            return;
        }
        _triangles_listCurrent[_tNum] = dTriangle;
        _tNum++;
    }

    public void optimizeMesh()
    {
        if (_m != null)
        {
            // Update runs first so the mesh holds current data before optimizing; in fading mode
            // this call also advances every fade by one step.
            Update();
            _m.Optimize();
            _m.RecalculateNormals();
            _m.RecalculateBounds();
            _mf.mesh = _m;
        }
        else
        {
            Debug.LogWarning("### Mesh is null: " + name);
        }
    }

    //Note: NO color3 per vertice like Flash....
    public void setColor(int triangleIndex, int triangleCount, Color inColor)
    {
        // triangleIndex counts slots in the current list. In fading mode Update compacts the list,
        // so a given index can refer to a different triangle after expired ones are removed. Only
        // tColors changes, not tColorsBase, so the next fade step rewrites the colors from the
        // base color.
        for (int i = 0; i < triangleCount; ++i)
        {
            _triangles_listCurrent[triangleIndex + i].setColor(inColor);
        }
    }

    public void setVertices(int triangleIndex, int triangleCount, Vector3[] inVertices)
    {
        for (int i = 0; i < triangleCount; ++i)
        {
            // Every triangle in the range receives the same first three corners of inVertices.
            _triangles_listCurrent[triangleIndex + i].setVertices(inVertices);
        }
    }


    public void Update()
    {
        int _tNum_new = 0;
        int index = 0;
        // The index array is sized from the count before this frame's removals.
        int[] indices = new int[_tNum * 3];
        switch (objectMode)
        {
            //---------------------------------------------------
            case ENUM_ObjectMode.triangles_doubleBufferedWithLifespanAndFade:
                {
                    for (int tIndx = 0; tIndx < _tNum; ++tIndx)
                    {
                        // Triangles with lifespan at or below zero are neither drawn nor copied
                        // forward, which is how they leave the mesh.
                        if (_triangles_listCurrent[tIndx].lifespan > 0f)
                        {
                            _vertices[index] = _triangles_listCurrent[tIndx].triangle[0] + _triangles_listCurrent[tIndx].position;
                            _vertices[index + 1] = _triangles_listCurrent[tIndx].triangle[1] + _triangles_listCurrent[tIndx].position;
                            _vertices[index + 2] = _triangles_listCurrent[tIndx].triangle[2] + _triangles_listCurrent[tIndx].position;

                            indices[index] = index;
                            indices[index + 1] = index + 1;
                            indices[index + 2] = index + 2;

                            _vcolors[index] = _triangles_listCurrent[tIndx].tColors[0];
                            _vcolors[index + 1] = _triangles_listCurrent[tIndx].tColors[1];
                            _vcolors[index + 2] = _triangles_listCurrent[tIndx].tColors[2];

                            // Colors are written to the buffer before the decrement, so with
                            // fadeBy 0.25 a triangle draws at 1, 0.75, 0.5 and 0.25 of its base
                            // color and is dropped on the fifth Update. Multiplying a Color by a
                            // float scales alpha as well.
                            if (_triangles_listCurrent[tIndx].fadeBy != 0f)
                            {
                                _triangles_listCurrent[tIndx].lifespan -= _triangles_listCurrent[tIndx].fadeBy;
                                _triangles_listCurrent[tIndx].tColors[0] = _triangles_listCurrent[tIndx].tColorsBase[0] * _triangles_listCurrent[tIndx].lifespan;
                                _triangles_listCurrent[tIndx].tColors[1] = _triangles_listCurrent[tIndx].tColorsBase[1] * _triangles_listCurrent[tIndx].lifespan;
                                _triangles_listCurrent[tIndx].tColors[2] = _triangles_listCurrent[tIndx].tColorsBase[2] * _triangles_listCurrent[tIndx].lifespan;
                            }

                            index = index + 3;
                            // Survivors are packed from slot 0 of the alternate list in their
                            // original order.
                            _triangles_listAlternate[_tNum_new] = _triangles_listCurrent[tIndx];
                            _tNum_new++;
                        }
                    }

                    // After the swap the compacted list becomes current, and the old list is
                    // reused as the target on the next frame.
                    MGDynamicTriangle[] _tmp = _triangles_listCurrent;
                    _triangles_listCurrent = _triangles_listAlternate;
                    _triangles_listAlternate = _tmp;

                    _tNum = _tNum_new;
                }
                break;

            //---------------------------------------------------
            case ENUM_ObjectMode.triangles_singleBufferedWithMovement:
                {
                    // Every stored triangle is drawn and none is aged or removed; movement comes
                    // only from changes to each triangle's position between frames.
                    for (int tIndx = 0; tIndx < _tNum; ++tIndx)
                    {
                        _vertices[index] = _triangles_listCurrent[tIndx].triangle[0] + _triangles_listCurrent[tIndx].position;
                        _vertices[index + 1] = _triangles_listCurrent[tIndx].triangle[1] + _triangles_listCurrent[tIndx].position;
                        _vertices[index + 2] = _triangles_listCurrent[tIndx].triangle[2] + _triangles_listCurrent[tIndx].position;

                        _vcolors[index] = _triangles_listCurrent[tIndx].tColors[0];
                        _vcolors[index + 1] = _triangles_listCurrent[tIndx].tColors[1];
                        _vcolors[index + 2] = _triangles_listCurrent[tIndx].tColors[2];

                        indices[index] = index;
                        indices[index + 1] = index + 1;
                        indices[index + 2] = index + 2;

                        index = index + 3;
                    }
                }
                break;
        }

        //Update All Vertices
        _m.vertices = _vertices;
        _m.colors = _vcolors;
        // The triangles are assigned after the vertices, so every index already refers to a vertex
        // that exists in the mesh.
        _m.triangles = indices;
    }
}

///////////////////////////////////////////////////
public class MGDynamicTriangle
{
    public bool expired = false;
    public Vector3[] triangle;
    public Color[] tColors;
    public Color[] tColorsBase;//When adding a color we need to reset back to this, otherwise it gets Multipled each time.
    public float lifespan = 1.0f;
    public float fadeBy = 0f;
    /// <summary>
    /// Added to all three corners in Update, so a triangle can move without changing its corner
    /// data.
    /// </summary>
    public Vector3 position = Vector3.zero;

    public MGDynamicTriangle(Vector3 a, Vector3 b, Vector3 c, Color c1, Color c2, Color c3, float inLifespan, float inFadeBy)
    {
        triangle = new Vector3[3];
        triangle[0] = a;
        triangle[1] = b;
        triangle[2] = c;

        tColors = new Color[3];
        tColors[0] = c1;
        tColors[1] = c2;
        tColors[2] = c3;

        tColorsBase = new Color[3];
        tColorsBase[0] = c1;
        tColorsBase[1] = c2;
        tColorsBase[2] = c3;

        lifespan = inLifespan;
        fadeBy = inFadeBy;
    }

    public void setColor(Color inColor)
    {
        tColors[0] = inColor;
        tColors[1] = inColor;
        tColors[2] = inColor;
    }

    //Takes a Vertice array
    public void setVertices(Vector3[] inVertices)
    {
        // Arrays shorter than three leave the corners unchanged, and only the first three entries
        // are read.
        if (inVertices.Length > 2)
        {
            triangle[0] = inVertices[0];
            triangle[1] = inVertices[1];
            triangle[2] = inVertices[2];
        }
    }

    /// <summary>
    /// Scales from the stored base color rather than the current one, so calling this twice with
    /// 0.5 still gives half of the base color, not a quarter.
    /// </summary>
    public void setAlphaFadeWithBaseColor(float inFade)
    {
        tColors[0] = tColorsBase[0] * inFade;
        tColors[1] = tColorsBase[1] * inFade;
        tColors[2] = tColorsBase[2] * inFade;
    }

    public void update(float deltaT)
    {
    }
}

////////////////////////////////////////////////
public class MGQuad
{
    /// <summary>
    /// The getters read only triangle_A, and the setters write both, which keeps the two halves of
    /// the quad at the same offset.
    /// </summary>
    public MGDynamicTriangle triangle_A;
    public MGDynamicTriangle triangle_B;

    public float x
    {
        get
        {
            return triangle_A.position.x;
        }
        set
        {
            triangle_A.position.x = value;
            triangle_B.position.x = value;
        }
    }

    public float y
    {
        get
        {
            return triangle_A.position.y;
        }
        set
        {
            triangle_A.position.y = value;
            triangle_B.position.y = value;
        }
    }

    public Vector3 position
    {
        get
        {
            return triangle_A.position;
        }
        set
        {
            triangle_A.position = value;
            triangle_B.position = value;
        }
    }
}
