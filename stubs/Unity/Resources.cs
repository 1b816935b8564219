// Stand-in for Resources and JsonUtility. Assets are read from Assets/Resources under the working
// directory by the same paths the code uses, by their file type as the engine imports them:
// .prefab (JSON: name, tag, active, position/rotation/scale, components with field values,
// children), .asset (JSON: "$type" and the ScriptableObject's fields), .mat (JSON material),
// .png/.jpg (Texture2D or Sprite), .wav (AudioClip), anything else a TextAsset. A child
// {"prefab": "path", ...} is a copy of another prefab (nested prefab).
// A field value {"ref": "child/path"} points at an object (or one of its components) inside the
// same prefab, {"asset": "path"} at another asset (a component type gives the component on a
// prefab's root, as Resources.Load<T> does), {"$type": "Class", ...} is a [SerializeReference]
// value; an event field takes its persistent calls as [{"ref", "component", "method", "arg"}].
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        public static string Root => Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path) => Load(path, typeof(Object));

        public static Object Load(string path, Type type)
        {
            RefuseInConstructor();
            string full = Path.Combine(Root, path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => Path.GetFileNameWithoutExtension(f) == stem && !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, type)).FirstOrDefault(o => o != null);
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        /// <summary>Every asset of the type in the folder and its subfolders.</summary>
        public static Object[] LoadAll(string path, Type type)
        {
            RefuseInConstructor();
            string dir = Path.Combine(Root, path.Replace('\\', '/'));
            if (!Directory.Exists(dir))
            {
                Object single = Load(path, type);
                return single == null ? new Object[0] : new[] { single };
            }
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".meta"))
                .OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => LoadFile(f, type)).Where(o => o != null).ToArray();
        }

        /// <summary>As the engine, loading is refused from a MonoBehaviour's constructor or field initializers.</summary>
        private static void RefuseInConstructor()
        {
            if (new System.Diagnostics.StackTrace().GetFrames().Any(f => f.GetMethod() is ConstructorInfo c && !c.IsStatic && typeof(MonoBehaviour).IsAssignableFrom(c.DeclaringType)))
                throw new UnityException("Load is not allowed to be called from a MonoBehaviour constructor (or instance field initializer), call it in Awake or Start instead.");
        }

        public static T GetBuiltinResource<T>(string path) where T : Object => (T)GetBuiltinResource(typeof(T), path);

        /// <summary>
        /// A Font is a new empty object named after the path; any other type is looked up under
        /// Assets/Resources, not among Unity's built-in resources.
        /// </summary>
        public static Object GetBuiltinResource(Type type, string path)
            => type == typeof(Font) ? new Font { name = Path.GetFileNameWithoutExtension(path) } : Load(path, type);

        /// <summary>
        /// The operation completes at once and frees nothing, and UnloadAsset ignores its argument,
        /// so loaded assets stay in the cache; Unity unloads them.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object asset) { }

        private static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string key = file + "|" + (type == typeof(Sprite) ? "sprite" : "");
            if (!cache.TryGetValue(key, out Object asset) || !asset)
            {
                asset = Read(file, ext, type);
                if (asset == null) return null;
                asset.name = Path.GetFileNameWithoutExtension(file);
                cache[key] = asset;
            }
            // A component type asked of a prefab gives the component on its root.
            if (asset is GameObject prefab && typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
            return type.IsInstanceOfType(asset) ? asset : null;
        }

        private static Object Read(string file, string ext, Type type)
        {
            switch (ext)
            {
                case ".prefab":
                    return PrefabReader.Read(JObject.Parse(File.ReadAllText(file)), Path.GetFileNameWithoutExtension(file));
                case ".asset":
                case ".mat":
                    JObject data = JObject.Parse(File.ReadAllText(file));
                    Type t = data["$type"] != null ? PrefabReader.FindType((string)data["$type"]) : ext == ".mat" ? typeof(Material) : type;
                    Object o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
                    PrefabReader.SetFields(o, data, null);
                    return o;
                case ".png":
                case ".jpg":
                    var tex = new Texture2D(1, 1);
                    tex.LoadImage(File.ReadAllBytes(file));
                    // Any PNG loads as a Sprite when one is asked for, centred at 100 pixels per
                    // unit, while Unity gives a Sprite only for textures imported as sprites;
                    // textures here are also always readable.
                    if (type == typeof(Sprite)) return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    return tex;
                case ".wav":
                    return AudioClip.FromWav(File.ReadAllBytes(file), Path.GetFileNameWithoutExtension(file));
                default:
                    // Any other extension becomes a TextAsset, including ones Unity imports as
                    // other asset types or does not load at all.
                    return new TextAsset(File.ReadAllText(file)) { bytes = File.ReadAllBytes(file) };
            }
        }
    }

    /// <summary>Builds a prefab asset (outside the scene) from its JSON description.</summary>
    internal static class PrefabReader
    {
        private static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type t)) return t;
            t = Search(name);
            if (t == null)
            {
                // Assemblies load lazily: bring in every one the loaded assemblies reference, then look again.
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies().ToList())
                foreach (AssemblyName r in a.GetReferencedAssemblies())
                {
                    try { Assembly.Load(r); }
                    catch (Exception) { }
                }
                t = Search(name) ?? throw new ArgumentException($"No type named {name}");
            }
            return types[name] = t;
        }

        private static Type Search(string name)
        {
            IEnumerable<Type> all = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
            {
                try { return a.GetTypes(); }
                catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); }
            });
            return all.FirstOrDefault(x => x.FullName == name) ?? all.FirstOrDefault(x => x.Name == name);
        }

        public static GameObject Read(JObject data, string name)
        {
            var pending = new List<(Object target, JObject fields)>();
            GameObject root = Build(data, name, pending);
            foreach (var (target, fields) in pending) SetFields(target, fields, root);
            return root;
        }

        private static GameObject Build(JObject data, string name, List<(Object, JObject)> pending)
        {
            // A nested prefab: a copy of another prefab asset, optionally renamed and placed.
            GameObject go = data["prefab"] != null
                ? Object.CopyHierarchy(Resources.Load<GameObject>((string)data["prefab"])
                                       ?? throw new ArgumentException($"No prefab {data["prefab"]}"), new Dictionary<object, object>(ReferenceEqualityComparer.Instance))
                : new GameObject(name, false);
            go.name = (string)data["name"] ?? go.name;
            if (data["tag"] != null) go.tag = (string)data["tag"];
            if (data["layer"] != null) go.layer = (int)data["layer"];
            if (data["active"] != null) go.SetActiveFlag((bool)data["active"]);
            Transform tr = go.transform;
            if (data["position"] is JArray p) tr.localPosition = new Vector3((float)p[0], (float)p[1], (float)p[2]);
            if (data["rotation"] is JArray r) tr.localRotation = Quaternion.Euler((float)r[0], (float)r[1], (float)r[2]);
            if (data["scale"] is JArray s) tr.localScale = new Vector3((float)s[0], (float)s[1], (float)s[2]);
            if (data["rect"] is JObject rect) pending.Add((tr, rect));
            foreach (JToken c in data["components"] ?? new JArray())
            {
                JObject cd = c as JObject;
                Type type = FindType(cd == null ? (string)c : (string)cd["type"]);
                Component comp = go.AddComponent(type);
                if (cd?["enabled"] != null && comp is Behaviour b) b.SetEnabledFlag((bool)cd["enabled"]);
                if (cd?["fields"] is JObject f) pending.Add((comp, f));
            }
            foreach (JObject child in (data["children"] ?? new JArray()).OfType<JObject>())
                Build(child, "GameObject", pending).transform.SetParentRaw(tr);
            return go;
        }

        /// <summary>Sets fields (or properties) of an object from JSON values.</summary>
        public static void SetFields(object target, JObject fields, GameObject root)
        {
            foreach (var prop in fields.Properties())
            {
                if (prop.Name.StartsWith("$")) continue;
                MemberInfo m = Member(target.GetType(), prop.Name)
                               ?? throw new ArgumentException($"{target.GetType().Name} has no field {prop.Name}");
                Type mt = m is FieldInfo fi ? fi.FieldType : ((PropertyInfo)m).PropertyType;
                object value = Convert(prop.Value, mt, root);
                if (m is FieldInfo f) f.SetValue(target, value);
                else ((PropertyInfo)m).SetValue(target, value);
            }
        }

        private static MemberInfo Member(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                MemberInfo m = (MemberInfo)t.GetField(name, flags) ?? t.GetProperty(name, flags);
                if (m is PropertyInfo p && !p.CanWrite) m = null;
                if (m != null) return m;
            }
            return null;
        }

        private static object Convert(JToken value, Type type, GameObject root)
        {
            if (value.Type == JTokenType.Null) return null;
            if (value is JObject o && o["ref"] != null)
            {
                string path = (string)o["ref"];
                Transform t = path.Length == 0 ? root.transform : root.transform.Find(path)
                              ?? throw new ArgumentException($"Prefab {root.name} has no child {path}");
                if (type == typeof(GameObject)) return t.gameObject;
                return o["component"] != null ? t.gameObject.GetComponent(FindType((string)o["component"])) : t.gameObject.GetComponent(type);
            }
            if (value is JObject a && a["asset"] != null) return Resources.Load((string)a["asset"], type);
            // A [SerializeReference] value names its class; the object is made without a constructor.
            if (value is JObject sr && sr["$type"] != null)
            {
                object made = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(FindType((string)sr["$type"]));
                SetFields(made, sr, root);
                return made;
            }
            // An event's persistent calls: [{"ref": "child/path", "component": "Type", "method": "Name", "arg": value}].
            if (typeof(Events.UnityEventBase).IsAssignableFrom(type) && value is JArray calls)
            {
                var ev = (Events.UnityEventBase)Activator.CreateInstance(type);
                foreach (JObject c in calls.OfType<JObject>())
                    ev.persistent.Add(((Object)Convert(c, c["component"] != null ? typeof(Component) : typeof(GameObject), root),
                        (string)c["method"], c["arg"] is JValue arg ? new[] { arg.Value } : null));
                return ev;
            }
            if (type.IsArray && value is JArray arr)
            {
                Type et = type.GetElementType();
                Array result = Array.CreateInstance(et, arr.Count);
                for (int i = 0; i < arr.Count; i++) result.SetValue(Convert(arr[i], et, root), i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) && value is JArray list)
            {
                var result = (System.Collections.IList)Activator.CreateInstance(type);
                foreach (JToken item in list) result.Add(Convert(item, type.GetGenericArguments()[0], root));
                return result;
            }
            if ((type == typeof(Vector3) || type == typeof(Vector2) || type == typeof(Quaternion) || type == typeof(Color)) && value is JArray v)
            {
                float F(int i) => i < v.Count ? (float)v[i] : type == typeof(Color) && i == 3 ? 1 : 0;
                if (type == typeof(Vector3)) return new Vector3(F(0), F(1), F(2));
                if (type == typeof(Vector2)) return new Vector2(F(0), F(1));
                if (type == typeof(Color)) return new Color(F(0), F(1), F(2), F(3));
                return Quaternion.Euler(F(0), F(1), F(2));
            }
            return value.ToObject(type, JsonUtility.Serializer);
        }
    }

    /// <summary>Stand-in for JsonUtility: public and [SerializeField] fields of [Serializable] types,
    /// arrays and lists, nested objects; no properties, no dictionaries.</summary>
    public static class JsonUtility
    {
        private class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsNotSerialized || f.IsDefined(typeof(EngineStateAttribute))) continue;
                        // Field types are not checked for [Serializable], so the fields of nested
                        // plain classes are written too, which Unity's JsonUtility skips.
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField))) members.Insert(0, f);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract c = base.CreateObjectContract(objectType);
                c.DefaultCreator = () => Activator.CreateInstance(objectType, true);
                return c;
            }
        }

        internal static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings());

        private static JsonSerializerSettings Settings() => new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
        };

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
            => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings());
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Newtonsoft reads arrays and plain values at the top level here, where Unity's
        /// JsonUtility.FromJson accepts only a JSON object.
        /// </summary>
        public static object FromJson(string json, Type type)
            => string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, type, Settings());
        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, Settings());
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public byte[] bytes { get; internal set; }
        public override string ToString() => text;
    }
}
