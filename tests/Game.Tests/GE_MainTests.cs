/*
 * Provides start, which the other test classes use to boot the game. It also checks that booting
 * opens the car select screen, signs in and lays out the first carousel cars in a fixed order.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GE_MainTests
{
    // Starts the game as the host loads it, after clearing the last game away.
    public static void start(bool inNewPlayer)
    {
        if (GE_Main.instance)
        {
            // The old GE_Main is destroyed, and a frame is stepped before a new one is built, so
            // two never exist at once.
            Object.Destroy(GE_Main.instance.gameObject);
            Host.Step(1.0F / 60.0F);
        }
        // inNewPlayer wipes the saved prefs for a first-run player. False keeps what earlier steps
        // saved.
        if (inNewPlayer)
        {
            PlayerPrefs.DeleteAll();
        }
        new GameObject("Main").AddComponent<GE_Main>();
        // One frame lets the new GE_Main run its startup and open the first screen.
        Host.Step(1.0F / 60.0F);
    }

    [Fact]
    public void StartOpensTheCarSelectWithItsCarousel()
    {
        start(true);
        UI_Screen_CarSelect tScreen = UI_Screen_CarSelect.instance;
        Assert.Same(tScreen, MGMenuSystem.instance.currentScreen);
        Assert.True(GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED);

        start(false);
        string[] tCars = UI_Screen_CarSelect.instance.GetComponentsInChildren<GE_PlayerCar>().Select(c => c.carDataID).ToArray();
        Assert.Equal(new[] { "herbie", "tractor", "tank", "piggybank" }, tCars.Take(4));
    }
}
