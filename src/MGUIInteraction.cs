/*
 * A plain record for one UI interaction; its handler is called with the record itself.
 */
using System;

public class MGUIInteraction
{
    public enum interactionPhase
    {
        all,
        down,
        up,
    }

    public MGBaseObject parentObj;
    public Action<MGUIInteraction> handler;
    public interactionPhase phase;
    public interactionPhase currentPhase;
    public float hitScale;
    public string stringVal;
}
