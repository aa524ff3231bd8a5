using System;
using UnityEngine;

public class GE_Timer : MonoBehaviour
{
    public static GE_Timer instance;

    void Awake()
    {
        instance = this;
    }

    // False once the device clock is turned back from the latest time it was seen at.
    public bool statusOk()
    {
        long tNow = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        if (tNow < long.Parse(MGLocalStorage.getString("timeLastSeen", "0")))
        {
            return false;
        }
        MGLocalStorage.setString("timeLastSeen", tNow.ToString());
        return true;
    }
}
