/*
 * Helpers that set a named layer on a whole hierarchy, inactive parts included, and draw a random
 * list element, removing it if asked.
 */
using System.Collections.Generic;
using UnityEngine;

public class MGTools
{
    public static void recursiveLayerChange(Transform inTransform, string inLayerName)
    {
        foreach (Transform t in inTransform.GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = LayerMask.NameToLayer(inLayerName);
        }
    }

    public static T getRandomElementFromList<T>(List<T> inList, bool inRemove)
    {
        // The upper bound is exclusive, as in Unity's int Range.
        int tIndex = Random.Range(0, inList.Count);
        T tElement = inList[tIndex];
        if (inRemove)
        {
            inList.RemoveAt(tIndex);
        }
        return tElement;
    }
}
