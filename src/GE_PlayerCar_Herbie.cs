/*
 * Marks the death to use alternate gibs past 5000 distance, before the base death runs.
 */
using UnityEngine;

public class GE_PlayerCar_Herbie : GE_PlayerCar
{
    public override void die()
    {                
        useAlternateGibs = GE_GameEngine.instance.getPlayerDist() > 5000f;
        base.die();
    }
}
