/*
 * Gives other code, through the static instance, the current run's car and its distance.
 */
using UnityEngine;

public class GE_GameEngine : MonoBehaviour
{
    public static GE_GameEngine instance;
    public GE_PlayerCar playerCar;

    void Awake()
    {
        instance = this;
    }

    public float getPlayerDist()
    {
        return playerCar.distance;
    }
}
