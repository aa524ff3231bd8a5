using System.Collections.Generic;
using UnityEngine;

// The game's sounds by name; the engine's stand-in plays no audio, so the names playing are kept and logged.
public class MGSoundManager : MonoBehaviour
{
    public static MGSoundManager instance;
    public List<string> playing = new List<string>();

    void Awake()
    {
        instance = this;
    }

    public void playSoundByName(string inName, float inVolume, float inPitch)
    {
        playing.Add(inName);
        Debug.Log("Sound: " + inName);
    }

    public void stopSoundByName(string inName)
    {
        playing.Remove(inName);
    }
}
