// Stand-in for the Unity engine (UnityEngine): objects, components, game objects and transforms,
// with the part of Unity's player that the game's scripts rely on: Awake, OnEnable, OnDisable as
// objects are added, shown or hidden; Destroy at the end of the frame; destroyed objects equal to
// null; Instantiate copying a hierarchy. Not Unity's code: written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        public static implicit operator bool(Object o) { return Alive(o); }

        public static bool operator ==(Object a, Object b)
        {
            if (!Alive(a) || !Alive(b)) return !Alive(a) && !Alive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !Alive(this); }

        public override int GetHashCode() { return base.GetHashCode(); }

        /// <summary>
        /// Unity adds the type in parentheses after the name, as in "Crate
        /// (UnityEngine.GameObject)"; this stub gives the name alone.
        /// </summary>
        public override string ToString() { return Alive(this) ? name : "null"; }

        public static Object Instantiate(Object original)
        {
            return Host.Clone(original);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = (GameObject)Host.Clone(original);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Host.destroyQueue.Add(obj);
        }

        /// <summary>
        /// Does nothing in this stub, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        public static T FindObjectOfType<T>() where T : Component
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>The active objects' components of a type, in the order the objects were made.</summary>
        public static T[] FindObjectsOfType<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Host.objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T) found.Add((T)c);
                }
            }
            return found.ToArray();
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider2D collider2D { get { return GetComponent<Collider2D>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        public T GetComponent<T>() where T : Component { return owner.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken, started;
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool active = true;
        [NonSerialized] private Transform ownTransform;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Host.objects.Add(this);
            Attach(Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform());
            foreach (Type t in components)
            {
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
            }
        }

        public Transform transform { get { return ownTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (ownTransform.parentTransform == null || ownTransform.parentTransform.gameObject.activeInHierarchy); }
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            if (c is Transform) ownTransform = (Transform)c;
            components.Add(c);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) Host.Activate(this, !was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (activeInHierarchy && c is MonoBehaviour) Host.Enable((MonoBehaviour)c);
            return c;
        }

        public T GetComponent<T>() where T : Component
        {
            foreach (Component c in components)
            {
                if (c is T) return (T)c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() where T : Component
        {
            T found = GetComponent<T>();
            // Inactive children are searched too here, while Unity's GetComponentInChildren
            // without includeInactive skips inactive objects.
            foreach (Transform child in ownTransform.children)
            {
                if (found) break;
                found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public static GameObject Find(string name)
        {
            // A name containing "/" is matched here as a whole name, where Unity reads it as a
            // path from a root object down through its children.
            return Host.objects.Find(go => go.name == name && go.activeInHierarchy);
        }
    }

    /// <summary>A position in its parent's space; the stand-in has no scale and does not rotate points.</summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Transform parent { get { return parentTransform; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            bool was = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays) position = world;
            if (was != gameObject.activeInHierarchy) Host.Activate(gameObject, !was);
        }

        public Vector3 InverseTransformPoint(Vector3 point) { return point - position; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 anchoredPosition;
        /// <summary>
        /// Plain fields here: setting offsetMin, offsetMax or anchoredPosition moves nothing and
        /// leaves rect unchanged, while in Unity they move the rectangle's edges and change its
        /// size.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        private Vector2 size;

        /// <summary>
        /// The rectangle starts at 0, 0 here; Unity starts it at minus the pivot's share of the
        /// size, so with the default centre pivot x is minus half the width.
        /// </summary>
        public Rect rect { get { return new Rect(0, 0, size.x, size.y); } }

        public void SetSizeWithCurrentAnchors(Axis axis, float value)
        {
            if (axis == Axis.Horizontal) size.x = value; else size.y = value;
        }
    }

    /// <summary>
    /// Not a Unity API: the player's side that runs the scripts, called by the program that plays
    /// Unity's part (a frame at a time, pause, quit).
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool quitRequested;
        static readonly Dictionary<string, System.Reflection.MethodInfo> messages = new Dictionary<string, System.Reflection.MethodInfo>();

        /// <summary>True once the game asked to quit (Application.Quit).</summary>
        public static bool QuitRequested { get { return quitRequested; } }

        /// <summary>Runs one frame: the touches and keys of this frame, OnMouseDown, Start, Update, then the frame's Destroys.</summary>
        public static void Frame(float deltaTime, Touch[] touches, params KeyCode[] keys)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.touches = touches;
            Input.keys = keys;
            foreach (Touch t in touches)
            {
                if (t.phase == TouchPhase.Began) MouseDown(Camera.main.ScreenToWorldPoint(t.position));
            }
            List<MonoBehaviour> live = Behaviours();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.started && b.gameObject.activeInHierarchy) Send(b, "Update");
            }
            FlushDestroyed();
            Input.touches = new Touch[0];
            Input.keys = new KeyCode[0];
        }

        /// <summary>The app goes to the background (true), where its PlayerPrefs are written, or comes back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours()) Send(b, "OnApplicationPause", paused);
            if (paused) PlayerPrefs.Save();
        }

        /// <summary>Ends the game as Unity does at quit: every object is disabled, then PlayerPrefs are written.</summary>
        public static void Quit()
        {
            // Sends no OnApplicationQuit and no OnDestroy, whereas Unity sends OnApplicationQuit
            // before the OnDisable calls and OnDestroy after them.
            foreach (GameObject go in objects.ToArray())
            {
                if (go.activeInHierarchy && go.transform.parent == null) Activate(go, false);
            }
            PlayerPrefs.Save();
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> live = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour) live.Add((MonoBehaviour)c);
                }
            }
            return live;
        }

        /// <summary>OnMouseDown goes to the topmost active collider under the point.</summary>
        static void MouseDown(Vector2 point)
        {
            Collider2D top = null;
            foreach (GameObject go in objects.ToArray())
            {
                Collider2D c = go.GetComponent<Collider2D>();
                if (c && c.OverlapPoint(point) && (!top || Order(c) > Order(top))) top = c;
            }
            if (!top) return;
            foreach (Component c in top.gameObject.components.ToArray())
            {
                if (c is MonoBehaviour) Send((MonoBehaviour)c, "OnMouseDown");
            }
        }

        static int Order(Component c)
        {
            Renderer r = c.GetComponent<Renderer>();
            return r ? r.sortingOrder : int.MinValue;
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        /// <summary>Sends OnEnable (Awake the first time) or OnDisable through a hierarchy that was shown or hidden.</summary>
        internal static void Activate(GameObject go, bool on)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour)) continue;
                if (on) Enable((MonoBehaviour)c); else Send((MonoBehaviour)c, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Activate(child.gameObject, on);
            }
        }

        static void FlushDestroyed()
        {
            while (destroyQueue.Count > 0)
            {
                Object obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                GameObject go = obj as GameObject;
                // Only game objects are destroyed: Destroy on a component leaves it attached here,
                // and no OnDestroy is sent, while Unity removes a destroyed component and calls
                // OnDestroy on destroyed scripts.
                if (!go || go.destroyed) continue;
                if (go.activeInHierarchy) Activate(go, false);
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                MarkDestroyed(go);
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>Calls a message the way Unity does: the most derived method of that name, private ones too; an exception is logged and the game goes on.</summary>
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            string key = b.GetType().FullName + "." + message;
            System.Reflection.MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                }
                messages[key] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(b, method.GetParameters().Length == 0 ? null : args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Copies a game object with all its children and components, pointing references inside the copy at the copies.</summary>
        internal static Object Clone(Object original)
        {
            // Only a game object can be copied here; a component fails this cast, while Unity
            // copies the component's game object and returns the copied component.
            GameObject source = (GameObject)original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            if (copy.activeInHierarchy) Activate(copy, true);
            return copy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.active = source.active;
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>Unity copies what it serializes: the public fields of the game's scripts and the engine's own state.</summary>
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // A private field marked with SerializeField is skipped here, although Unity
                    // copies it.
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || !(f.IsPublic || t.Assembly == typeof(Object).Assembly)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) return map.ContainsKey(o) ? map[o] : o;
            if (value is UnityEvent) return ((UnityEvent)value).Copy(map);
            Type type = value == null ? null : value.GetType();
            if (value is Array && typeof(Object).IsAssignableFrom(type.GetElementType()))
            {
                Array array = (Array)((Array)value).Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                return array;
            }
            if (value is IList && type.IsGenericType && typeof(Object).IsAssignableFrom(type.GetGenericArguments()[0]))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(Remap(item, map));
                return list;
            }
            // Other values are shared, not copied: a public list of numbers or an instance of a
            // serializable class ends up as the same object in both, where Unity gives the copy
            // its own, and a public Dictionary is shared too, which Unity does not copy at all.
            return value;
        }
    }
}
