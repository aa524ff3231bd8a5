/*
 * An empty marker component that buildCar adds to every car template.
 */
using UnityEngine;

public class GE_InvisCollider : MonoBehaviour
{
}
