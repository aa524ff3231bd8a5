// Stand-in for the Unity engine's scene graph and frame loop: objects, components, transforms, behaviours and coroutines. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._destroyed;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (!a && !b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => ReferenceEquals(this, o);
        public override int GetHashCode() => base.GetHashCode();

        // Destroyed at the end of the frame, as in Unity.
        public static void Destroy(Object o)
        {
            if (o)
            {
                Host._toDestroy.Add(o);
            }
        }

        // Clones the whole hierarchy with its components' field values; references inside it point at the clones.
        public static T Instantiate<T>(T original) where T : Object
        {
            // Unlike Unity, clones keep the source names without a (Clone) suffix, and components
            // are copied field by field, shallowly, so lists and other plain objects stay shared
            // with the original.
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            clone(source.transform, null, map);
            foreach (Object o in map.Values)
            {
                if (o is Component comp && !(o is Transform))
                {
                    for (Type t = comp.GetType(); t != typeof(Component); t = t.BaseType)
                    {
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            object v = f.GetValue(comp);
                            if (v is Object ov && map.ContainsKey(ov))
                            {
                                f.SetValue(comp, map[ov]);
                            }
                            else if (v is Object[] arr)
                            {
                                Array copy = (Array)arr.Clone();
                                for (int i = 0; i < arr.Length; ++i)
                                {
                                    if (arr[i] != null && map.ContainsKey(arr[i]))
                                    {
                                        copy.SetValue(map[arr[i]], i);
                                    }
                                }
                                f.SetValue(comp, copy);
                            }
                        }
                    }
                }
            }
            foreach (Object o in map.Values)
            {
                if (o is MonoBehaviour mb)
                {
                    mb._started = false;
                    MonoBehaviour._all.Add(mb);
                    // Awake runs on each clone even when it is inactive, whereas Unity waits until
                    // the object is first active.
                    mb.message("Awake");
                }
            }
            return (T)map[original];
        }

        static void clone(Transform t, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(t.gameObject.name);
            go.layer = t.gameObject.layer;
            go.activeSelf = t.gameObject.activeSelf;
            go.transform._parent = parent;
            parent?._children.Add(go.transform);
            go.transform.localPosition = t.localPosition;
            go.transform.localRotation = t.localRotation;
            go.transform.localScale = t.localScale;
            map[t.gameObject] = go;
            map[t] = go.transform;
            foreach (Component c in t.gameObject._components)
            {
                if (c != t)
                {
                    Component copy = (Component)c.MemberwiseClone();
                    copy.gameObject = go;
                    go._components.Add(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in t._children)
            {
                clone(child, go.transform, map);
            }
        }

        internal virtual void destroyNow()
        {
            _destroyed = true;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        public Transform transform { get; }
        public int layer;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes; no OnEnable or OnDisable is sent, unlike Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            c.name = name;
            _components.Add(c);
            if (c is MonoBehaviour mb)
            {
                MonoBehaviour._all.Add(mb);
                // Here too Awake runs at once, even on an inactive object.
                mb.message("Awake");
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in _components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        /// <summary>
        /// No OnDestroy is sent, unlike Unity.
        /// </summary>
        internal override void destroyNow()
        {
            base.destroyNow();
            transform.parent?._children.Remove(transform);
            foreach (Transform child in transform._children.ToArray())
            {
                child.gameObject.destroyNow();
            }
            foreach (Component c in _components)
            {
                c._destroyed = true;
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // Itself and its children, leaving out inactive objects unless asked, as Unity does.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            collect(transform, found, includeInactive);
            return found.ToArray();
        }

        static void collect<T>(Transform t, List<T> found, bool includeInactive)
        {
            if (!includeInactive && !t.gameObject.activeSelf)
            {
                return;
            }
            foreach (Component c in t.gameObject._components)
            {
                if (c is T tc)
                {
                    found.Add(tc);
                }
            }
            foreach (Transform child in t._children)
            {
                collect(child, found, includeInactive);
            }
        }

        internal override void destroyNow()
        {
            if (this is Transform)
            {
                // A destroyed Transform takes its whole object down here, whereas Unity refuses to
                // destroy a Transform.
                gameObject.destroyNow();
                return;
            }
            base.destroyNow();
            gameObject._components.Remove(this);
        }
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal List<Transform> _children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        // Keeps the world position, rotation and scale, as Unity does.
        public void SetParent(Transform p)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
            position = pos;
            rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 v = Quaternion.Inverse(_parent.rotation) * (value - _parent.position);
                Vector3 s = _parent.lossyScale;
                localPosition = new Vector3(v.x / s.x, v.y / s.y, v.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 forward => rotation * Vector3.forward;

        public void Rotate(float x, float y, float z)
        {
            localRotation = localRotation * Quaternion.Euler(x, y, z);
        }

        public void Rotate(Vector3 eulers)
        {
            Rotate(eulers.x, eulers.y, eulers.z);
        }

        public void Translate(Vector3 translation)
        {
            position = position + rotation * translation;
        }

        public void LookAt(Vector3 target)
        {
            rotation = Quaternion.LookRotation(target - position);
        }
    }

    public class MonoBehaviour : Component
    {
        internal static List<MonoBehaviour> _all = new List<MonoBehaviour>();
        internal bool _started;

        public void StartCoroutine(IEnumerator routine)
        {
            // Returns nothing and runs no step yet: the first step comes in the coroutine pass of
            // this or the next Step, whereas Unity runs it up to its first yield at once.
            Host._coroutines.Add(new Host.Coroutine { owner = this, routine = routine });
        }

        internal void message(string method)
        {
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // The host's part: what Unity's player does each frame. The example and the tests drive the game through it.
    public static class Host
    {
        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float resumeAt;
        }

        internal static List<Object> _toDestroy = new List<Object>();
        internal static List<Coroutine> _coroutines = new List<Coroutine>();

        public static void SetMouse(bool down, Vector3 position)
        {
            Input._button = down;
            Input.mousePosition = position;
        }

        // One frame: Start before a behaviour's first Update, Update on each active one, coroutines, then the destroys.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            MonoBehaviour._all.RemoveAll(mb => mb._destroyed);
            foreach (MonoBehaviour mb in MonoBehaviour._all.ToArray())
            {
                if (mb && mb.gameObject.activeInHierarchy)
                {
                    // Start comes just before this behaviour's first Update, whereas Unity runs
                    // all new Starts before any Update of the frame; behaviours added during the
                    // pass wait for the next Step.
                    if (!mb._started)
                    {
                        mb._started = true;
                        mb.message("Start");
                    }
                    mb.message("Update");
                }
            }
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    _coroutines.Remove(c);
                }
                else if (Time.time >= c.resumeAt)
                {
                    if (!c.routine.MoveNext())
                    {
                        _coroutines.Remove(c);
                    }
                    else if (c.routine.Current is WaitForSeconds w)
                    {
                        c.resumeAt = Time.time + w.seconds;
                    }
                }
            }
            foreach (Object o in _toDestroy.ToArray())
            {
                o.destroyNow();
            }
            _toDestroy.Clear();
            Input._previous = Input._button;
        }
    }
}
