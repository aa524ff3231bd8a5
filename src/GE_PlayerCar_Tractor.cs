/*
 * This player car adds nothing to the inherited GE_PlayerCar behaviour.
 */
using UnityEngine;

public class GE_PlayerCar_Tractor : GE_PlayerCar
{
}
