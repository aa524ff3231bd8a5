/*
 * This class holds only crash force settings and a chest rigidbody for a ragdoll.
 */
using UnityEngine;

public class GE_Ragdoll : MGBaseObject
{
    public float crashForce_forward = 10000f;
    public float crashForce_up = 12000f;
    public float crashForce_torque = 13230f;
    
    public Rigidbody chestRoot;
}
