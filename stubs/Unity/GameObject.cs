// Stand-in for GameObject and Component: hierarchy membership, tags, active state, components
// added and looked up by type, base type or interface, messages to scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        [EngineState] internal readonly List<Component> components = new List<Component>();
        [EngineState] private bool _activeSelf = true;
        [EngineState] internal bool inScene;
        [EngineState] internal bool dontDestroyOnLoad;

        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>Creates the object; a scene object is registered in the scene at once, an asset is not.</summary>
        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            // Every object here gets a RectTransform as its first component, even one outside any
            // UI, while Unity gives a plain object a Transform; transform and every lookup for
            // Transform find this one.
            AddExisting(new RectTransform());
            this.inScene = inScene;
            if (inScene) Engine.RegisterRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal bool IsInScene => inScene;
        public bool isStatic { get; set; }

        internal void SetActiveFlag(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (!inScene) return;
            if (!wasActive && activeInHierarchy) Engine.Activate(this);
            else if (wasActive && !activeInHierarchy) Engine.Deactivate(this);
        }

        /// <summary>
        /// A tag that is not defined gives false here, unlike Unity, which reports an error for an
        /// undefined tag.
        /// </summary>
        public bool CompareTag(string t) => tag == t;

        /// <summary>Puts a copied or loaded hierarchy into the scene and wakes its scripts.</summary>
        internal void AttachToScene(bool keep)
        {
            foreach (Transform t in transform.SelfAndDescendants()) t.gameObject.inScene = true;
            if (transform.parent == null)
            {
                dontDestroyOnLoad = keep;
                Engine.RegisterRoot(this);
            }
            if (activeInHierarchy) Engine.Activate(this);
        }

        internal void AddExisting(Component c)
        {
            c.gameObjectRef = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            var c = (Component)Activator.CreateInstance(type, true);
            AddExisting(c);
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            }
            if (inScene && activeInHierarchy) Engine.Wake(c);
            return c;
        }

        internal IEnumerable<Component> Live => components.Where(c => !c.destroyed);

        public T GetComponent<T>() => Live.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => Live.FirstOrDefault(type.IsInstanceOfType);
        public Component GetComponent(string type) => Live.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => Live.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
            => transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .Select(t => t.gameObject.GetComponent(type)).FirstOrDefault(c => c != null);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
            => transform.SelfAndDescendants().Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.Live.OfType<T>()).ToArray();

        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            for (Transform t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) found.AddRange(t.gameObject.Live.OfType<T>());
            return found.ToArray();
        }

        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            object[] args = value == null ? Array.Empty<object>() : new[] { value };
            List<MonoBehaviour> receivers = Live.OfType<MonoBehaviour>().Where(mb => Engine.Method(mb.GetType(), method, args.Length) != null).ToList();
            if (receivers.Count == 0 && options == SendMessageOptions.RequireReceiver) Debug.LogError($"SendMessage {method} has no receiver!");
            foreach (MonoBehaviour mb in receivers) Engine.Invoke(mb, method, args);
        }

        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in transform.SelfAndDescendants().ToList()) t.gameObject.SendMessage(method, value, options);
        }

        /// <summary>The one-argument overload (as a control's persistent call names it): this object, then its parents.</summary>
        public void SendMessageUpwards(string method)
        {
            bool received = false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                received |= t.gameObject.Live.OfType<MonoBehaviour>().Any(mb => Engine.Method(mb.GetType(), method, 0) != null);
                t.gameObject.SendMessage(method, null, SendMessageOptions.DontRequireReceiver);
            }
            if (!received) Debug.LogError($"SendMessage {method} has no receiver!");
        }

        // --- Finding objects -----------------------------------------------------------------

        /// <summary>Finds an active object by name, or by a path "a/b/c" from a root ("/a/b" too).</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string path = name.TrimStart('/');
                string first = path.Split('/')[0];
                string rest = path.Substring(first.Length).TrimStart('/');
                foreach (GameObject root in Engine.Roots().Where(r => r.name == first && r.activeInHierarchy))
                {
                    Transform t = rest.Length == 0 ? root.transform : root.transform.Find(rest);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                if (name.StartsWith("/")) return null;
                // A relative path may start at any object.
                return Engine.AllSceneObjects().Where(g => g.name == first && g.activeInHierarchy)
                    .Select(g => rest.Length == 0 ? g.transform : g.transform.Find(rest))
                    .FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
            }
            return Engine.AllSceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);
        public static GameObject FindWithTag(string tag) => Engine.AllSceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllSceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>A unit primitive with a mesh, a renderer and a box (or sphere) collider.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = type.ToString() };
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            // Every primitive but the sphere gets a BoxCollider and an empty named mesh here,
            // while Unity gives the capsule and cylinder a CapsuleCollider, the plane and quad a
            // MeshCollider, and every primitive real mesh data.
            if (type == PrimitiveType.Sphere) go.AddComponent<SphereCollider>();
            else go.AddComponent<BoxCollider>();
            return go;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (inScene && activeInHierarchy) Engine.Deactivate(this);
            foreach (Transform child in transform.children.ToList()) child.gameObject.DestroyNow();
            foreach (Component c in components.ToList())
            {
                if (c is MonoBehaviour mb && mb.awoken) Engine.Invoke(mb, "OnDestroy");
                c.destroyed = true;
            }
            transform.SetParentRaw(null);
            Engine.UnregisterRoot(this);
            destroyed = true;
        }
    }

    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type t) { m_Type0 = t; }
        public RequireComponent(Type t, Type t1) { m_Type0 = t; m_Type1 = t1; }
        public RequireComponent(Type t, Type t1, Type t2) { m_Type0 = t; m_Type1 = t1; m_Type2 = t2; }
    }

    public class Component : Object
    {
        [EngineState] internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public override string name
        {
            get => gameObjectRef != null ? gameObjectRef.name : base.name;
            set { if (gameObjectRef != null) gameObjectRef.name = value; else base.name = value; }
        }

        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public Component GetComponent(string type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObject.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(method, value, options);
        public void BroadcastMessage(string method, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.BroadcastMessage(method, value, options);

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying the Transform here destroys the whole object, unlike Unity, which refuses
            // to destroy a Transform and reports an error.
            if (this is Transform) { gameObject.DestroyNow(); return; }
            if (this is Behaviour b && b.enabled && gameObject.inScene && gameObject.activeInHierarchy && b is MonoBehaviour mb && mb.awoken)
            {
                Engine.Invoke(mb, "OnDisable");
            }
            if (this is MonoBehaviour m && m.awoken) Engine.Invoke(m, "OnDestroy");
            if (this is MonoBehaviour m2) m2.StopAllCoroutines();
            destroyed = true;
            gameObject.components.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        [EngineState] private bool _enabled = true;

        internal void SetEnabledFlag(bool value) => _enabled = value;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!(this is MonoBehaviour mb) || !mb.awoken || !gameObject.activeInHierarchy) return;
                if (value) Engine.Invoke(mb, "OnEnable");
                else
                {
                    Engine.Invoke(mb, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }
}
