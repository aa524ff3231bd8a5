/*
 * Overwrites the vertex colours of one object's mesh, or of every mesh beneath it, optionally
 * keeping each vertex's alpha.
 */
using UnityEngine;

public class MGMeshUtil
{
    public static void setMeshColor(MGBaseObject inObj, Color inColor, bool inIncludeChildren, bool inKeepAlpha)
    {
        MeshFilter[] tFilters = inIncludeChildren ? inObj.GetComponentsInChildren<MeshFilter>() : new MeshFilter[] { inObj.GetComponent<MeshFilter>() };
        foreach (MeshFilter tFilter in tFilters)
        {
            if (tFilter == null)
            {
                continue;
            }
            // Reading mesh gives this filter its own copy, so other objects sharing the mesh keep
            // their colours; a mesh with no vertex colours stays unchanged.
            Color[] tColors = tFilter.mesh.colors;
            for (int i = 0; i < tColors.Length; ++i)
            {
                tColors[i] = inKeepAlpha ? new Color(inColor.r, inColor.g, inColor.b, tColors[i].a) : inColor;
            }
            tFilter.mesh.colors = tColors;
        }
    }
}
