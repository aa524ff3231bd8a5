/*
 * Starts the game: Start adds the other managers to this object, sets up game services,
 * notifications and the store, then opens car select. GE_Assets is added first, so the car
 * templates exist before any screen opens. startLevel closes the open screen and drives a clone of
 * the selected car under a new engine object.
 */
using UnityEngine;

public class GE_Main : MonoBehaviour
{
    public static GE_Main instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        gameObject.AddComponent<GE_Assets>();
        gameObject.AddComponent<GE_Timer>();
        gameObject.AddComponent<MGSoundManager>();
        gameObject.AddComponent<MGMenuSystem>();

        MGGameServices.Initialize(new string[] { Data.leaderboard.distance.androidID });
        if (MGNotifications.isNotificationsAllowed)
        {
            MGNotifications.Initialize();
        }
        MGIAP.init();

        MGMenuSystem.instance.openUIScreen<UI_Screen_CarSelect>();
    }

    public void startLevel(LEVEL_TYPE inType)
    {
        Debug.Log("startLevel " + inType + " with " + GE_GameSettings.selectedCar);
        MGMenuSystem.instance.closeUIScreen();
        if (inType == LEVEL_TYPE.tutorial)
        {
            GE_GameSettings.hasPlayedTutorial = true;
        }

        // Throws KeyNotFoundException if selectedCar names no loaded car, as with the empty
        // default. The clone has no parent, so unlike its template it is active and starts
        // updating.
        GE_PlayerCar tCar = Instantiate(GE_Assets.instance.loadedCars[GE_GameSettings.selectedCar]);
        new GameObject("GE_GameEngine").AddComponent<GE_GameEngine>().playerCar = tCar;
    }
}
