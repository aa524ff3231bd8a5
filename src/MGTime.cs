using UnityEngine;

public class MGTime
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    // The frame's share of a step tuned at 25 frames a second.
    public static float delta25
    {
        get { return Time.deltaTime * 25.0F; }
    }
}
