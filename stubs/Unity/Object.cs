// Stand-in for UnityEngine.Object: names, destroyed-state semantics (== null and !obj after
// Destroy), Instantiate as a deep copy of a hierarchy, deferred Destroy, DontDestroyOnLoad, finds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideAndDontSave = 61, DontSave = 52 }

    public class Object
    {
        private static int _nextId;
        private readonly int _id = ++_nextId;
        private string _name = "";
        internal bool destroyed;
        internal bool destroyPending;

        public HideFlags hideFlags;

        public virtual string name
        {
            // Reading the name of a destroyed object still works here; Unity throws.
            get => _name;
            set => _name = value;
        }

        public int GetInstanceID() => _id;

        /// <summary>
        /// Only the short type name is used here; Unity shows the namespace-qualified one, as in
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => _id;

        private static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool la = Alive(a), lb = Alive(b);
            if (!la && !lb) return true;
            return la && lb && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        // --- Destroy -------------------------------------------------------------------------

        /// <summary>Destroys the object at the end of the current frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t = 0)
        {
            if (!Alive(obj)) return;
            if (t > 0)
            {
                Engine.Schedule(Time.time + t, () => Destroy(obj));
                return;
            }
            if (obj.destroyPending) return;
            obj.destroyPending = true;
            Engine.pendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            // allowDestroyingAssets is ignored; Unity refuses to destroy an asset unless it is
            // true.
            if (!Alive(obj)) return;
            obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // --- Instantiate ---------------------------------------------------------------------

        public static T Instantiate<T>(T original) where T : Object => (T)CloneObject(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)CloneObject(original, parent, worldPositionStays, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)CloneObject(original, null, true, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)CloneObject(original, parent, true, position, rotation);
        public static Object Instantiate(Object original) => CloneObject(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => CloneObject(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => CloneObject(original, null, true, position, rotation);

        private static Object CloneObject(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
        {
            if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // The engine copies an asset through its serialized data: plain [Serializable] values,
                // and lists and arrays of them, become the copy's own.
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CopyHierarchy(source, map);
            clone.name = source.name + "(Clone)";

            Transform t = clone.transform;
            if (pos.HasValue)
            {
                t.localPosition = pos.Value;
                t.localRotation = rot.Value;
                if (parent != null) t.SetParent(parent, true);
            }
            else if (parent != null)
            {
                t.SetParent(parent, worldStays);
            }

            clone.AttachToScene(source.IsInScene ? source.transform.root.gameObject.dontDestroyOnLoad : false);
            return original is GameObject ? clone : (Object)map[original];
        }

        /// <summary>A copy of the hierarchy outside the scene, its references pointing into the copy.</summary>
        internal static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject clone = CloneHierarchy(source, map);
            foreach (var pair in map.ToList())
            {
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)pair.Value, map);
            }
            return clone;
        }

        private static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            GameObject dst = new GameObject(src.name, false);
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.SetActiveFlag(src.activeSelf);
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            CopyFields(src.transform, dst.transform, null, typeof(Transform));
            foreach (Component c in src.components)
            {
                if (c is Transform) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = nc;
                dst.AddExisting(nc);
                if (c is Behaviour b) ((Behaviour)nc).SetEnabledFlag(b.enabled);
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cc = CloneHierarchy(child.gameObject, map);
                cc.transform.SetParentRaw(dst.transform);
            }
            return dst;
        }

        private static readonly HashSet<Type> EngineBases = new HashSet<Type>
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

        /// <summary>Copies the fields the engine copies (see Copied) declared below the engine's base
        /// classes, pointing references into the copied hierarchy where the map has them.</summary>
        internal static void CopyFields(object from, object to, Dictionary<object, object> map, Type stopAt = null)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                if (EngineBases.Contains(t) && t != stopAt) continue;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(EngineStateAttribute)) || !Copied(f)) continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
                if (t == stopAt) break;
            }
        }

        private static readonly HashSet<string> StandIns = new HashSet<string> { "UnityEngine", "Photon", "TextMeshPro", "LeanTween", "Agora" };

        /// <summary>A game script is copied through what the engine serializes: its public or [SerializeField]
        /// fields (not [NonSerialized] nor readonly) of a serializable type (not dictionaries, sets, queues,
        /// interfaces, delegates, classes without [Serializable]); the others keep the value a new object starts
        /// with. The stand-ins' own classes copy every field.</summary>
        private static bool Copied(FieldInfo f)
        {
            if (StandIns.Contains(f.DeclaringType.Assembly.GetName().Name)) return true;
            if (f.IsNotSerialized || f.IsInitOnly) return false;
            if (f.IsDefined(typeof(SerializeReference))) return true;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
            Type ft = f.FieldType;
            return ft.IsValueType || ft == typeof(string) || ft.IsArray || typeof(Object).IsAssignableFrom(ft)
                   || typeof(Events.UnityEventBase).IsAssignableFrom(ft) || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)
                   || ft.IsDefined(typeof(SerializableAttribute), false) && !(ft.Namespace ?? "").StartsWith("System");
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            if (map != null && map.TryGetValue(value, out object mapped)) return mapped;
            if (value is Events.UnityEventBase ev) return ev.CloneEvent(map);
            if (map == null) return value;
            if (value is Array arr)
            {
                if (arr.GetType().GetElementType().IsPrimitive) return arr.Clone();
                Array copy = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object o in list) copy.Add(Remap(o, map));
                return copy;
            }
            // A dictionary is the copy's own too, not shared with its original (the prefab asset).
            if (value is IDictionary dict && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) copy.Add(Remap(e.Key, map), Remap(e.Value, map));
                return copy;
            }
            Type vt = value.GetType();
            if (!vt.IsValueType && !(value is Object) && vt.IsDefined(typeof(SerializableAttribute), false) && !(vt.Namespace ?? "").StartsWith("System"))
            {
                // The engine copies a script's [Serializable] objects by value.
                object copy = vt.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(vt, true)
                    : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }


        // --- Find ----------------------------------------------------------------------------

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => FindObjectsOfType(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static Object[] FindObjectsOfType(Type type) => FindObjectsOfType(type, false);

        public static Object[] FindObjectsOfType(Type type, bool includeInactive)
        {
            var found = new List<Object>();
            foreach (GameObject go in Engine.AllSceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components)
                {
                    if (!type.IsInstanceOfType(c)) continue;
                    if (!includeInactive && c is Behaviour b && !b.enabled) continue;
                    found.Add(c);
                }
            }
            // As in the engine, the array is of the requested type, so `as T[]` works.
            var result = (Object[])Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
            found.CopyTo(result);
            return result;
        }
    }

    /// <summary>Marks a field of the stand-in that holds engine state, not serialized data: copies skip it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class EngineStateAttribute : Attribute { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Engine.Invoke(so, "Awake");
            Engine.Invoke(so, "OnEnable");
            return so;
        }
    }
}
