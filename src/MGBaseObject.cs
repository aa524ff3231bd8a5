/*
 * A base component that exposes the transform as plain numbers: position per axis, a uniform scale
 * s, and a size equal to the base width and height times that scale, with half sizes for centring.
 * Subclasses can override w, h and Update.
 */
using UnityEngine;

public class MGBaseObject : MonoBehaviour
{
    internal float _w = 1.0F;
    internal float _h = 1.0F;

    public float x
    {
        get { return transform.position.x; }
        set { Vector3 p = transform.position; p.x = value; transform.position = p; }
    }

    public float y
    {
        get { return transform.position.y; }
        set { Vector3 p = transform.position; p.y = value; transform.position = p; }
    }

    public float z
    {
        get { return transform.position.z; }
        set { Vector3 p = transform.position; p.z = value; transform.position = p; }
    }

    public float s
    {
        get { return transform.localScale.x; }
        set { transform.localScale = new Vector3(value, value, value); }
    }

    /// <summary>
    /// With _w 1 and s 2, w is 2 and w2 is 1, the distance from the centre to an edge.
    /// </summary>
    public virtual float w { get { return _w * s; } }
    public virtual float h { get { return _h * s; } }
    public float w2 { get { return w * 0.5F; } }
    public float h2 { get { return h * 0.5F; } }

    public bool visible
    {
        set { gameObject.SetActive(value); }
    }

    public void destruct()
    {
        Destroy(gameObject);
    }

    public void LPZ()
    {
        transform.localPosition = Vector3.zero;
    }

    public virtual void Update()
    {
    }
}
