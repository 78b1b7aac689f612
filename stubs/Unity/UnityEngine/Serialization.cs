// Stand-in for the Unity engine's serialization: which fields Unity serializes (public and
// [SerializeField] fields of [Serializable] types), JsonUtility over Newtonsoft.Json,
// ScriptableObject, and Resources reading the data assets (one JSON file per asset, in one folder).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            if (cache.TryGetValue(type, out FieldInfo[] found)) return found;
            var list = new List<FieldInfo>();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            return cache[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            // decimal counts as serializable here; Unity's serializer does not support decimal
            // fields.
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableElement(t.GetGenericArguments()[0]);
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return IsPlainSerializable(t);
        }

        static bool IsSerializableElement(Type t)
        {
            if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
            return IsSerializable(t);
        }

        internal static bool IsPlainSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t)
                && !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(IDictionary).IsAssignableFrom(t)
                && (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null);
        }

        static bool IsList(Type t) { return t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)); }

        /// <summary>Copies the serialized fields of src into dst; references found in map are redirected.</summary>
        internal static void CopyInto(object src, object dst, Dictionary<Object, Object> map)
        {
            if (src is Transform) return;
            foreach (FieldInfo f in Of(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, 0));
        }

        static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type vt = value.GetType();
            // Past nesting depth 7 a value is shared rather than copied; Unity's serializer stops
            // at a depth limit of 10 levels.
            if (vt.IsPrimitive || vt.IsEnum || value is string || depth > 7) return value;
            if (vt.IsArray)
            {
                var a = (Array)value;
                var copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && vt.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in list) copy.Add(CopyValue(item, vt.GetGenericArguments()[0], map, depth + 1));
                return copy;
            }
            if (vt.Assembly == typeof(Object).Assembly && vt.IsValueType) return value;
            if (!IsPlainSerializable(vt)) return value;
            object clone = Activator.CreateInstance(vt, true);
            foreach (FieldInfo f in Of(vt)) f.SetValue(clone, CopyValue(f.GetValue(value), f.FieldType, map, depth + 1));
            return clone;
        }

        /// <summary>Unity never leaves a serialized class or list field null after loading: it creates an empty one.</summary>
        internal static void FillNulls(object target, int depth)
        {
            if (target == null || depth > 7) return;
            foreach (FieldInfo f in Of(target.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                if (v == null)
                {
                    if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsPlainSerializable(t) && !t.IsValueType) v = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(target, v);
                    if (!IsList(t)) FillNulls(v, depth + 1);
                }
            }
        }

        internal static JsonSerializerSettings Settings(bool assetReferences)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = new UnityContractResolver(assetReferences),
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                NullValueHandling = NullValueHandling.Include,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                FloatParseHandling = FloatParseHandling.Double,
            };
        }

        sealed class UnityContractResolver : DefaultContractResolver
        {
            readonly bool assetReferences;
            public UnityContractResolver(bool assetReferences) { this.assetReferences = assetReferences; }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.Assembly != typeof(Object).Assembly || typeof(Object).IsAssignableFrom(objectType))
                    contract.OnDeserializedCallbacks.Add((o, c) => FillNulls(o, 0));
                contract.DefaultCreatorNonPublic = true;
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                if (objectType.Assembly == typeof(Object).Assembly && objectType.IsValueType)
                    return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
                return Of(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                p.Ignored = false;
                Type t = ((FieldInfo)member).FieldType;
                Type element = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                var converter = new ObjectReferenceConverter(assetReferences);
                if (typeof(Object).IsAssignableFrom(t)) p.Converter = converter;
                else if (element != null && typeof(Object).IsAssignableFrom(element)) p.ItemConverter = converter;
                return p;
            }
        }

        /// <summary>A reference to another asset is written as the asset's name.</summary>
        sealed class ObjectReferenceConverter : JsonConverter
        {
            readonly bool assetReferences;
            public ObjectReferenceConverter(bool assetReferences) { this.assetReferences = assetReferences; }
            public override bool CanConvert(Type objectType) { return typeof(Object).IsAssignableFrom(objectType); }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JToken token = JToken.Load(reader);
                if (token.Type == JTokenType.String && assetReferences) return Resources.LoadAsset(token.Value<string>(), objectType);
                return null;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (!o) writer.WriteNull();
                else if (assetReferences) writer.WriteValue(o.name);
                else { writer.WriteStartObject(); writer.WritePropertyName("instanceID"); writer.WriteValue(o.GetInstanceID()); writer.WriteEndObject(); }
            }
        }
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = SerializedFields.Settings(false);

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var s = JsonSerializer.Create(settings);
            s.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
            var w = new StringWriter();
            s.Serialize(w, obj);
            return w.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + "'.");
            if (string.IsNullOrEmpty(json)) return null;
            try
            {
                JToken token = JToken.Parse(json);
                if (token.Type != JTokenType.Object) throw new ArgumentException("JSON must represent an object type.");
                return token.ToObject(type, JsonSerializer.Create(settings));
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }

        public static ScriptableObject CreateInstance(Type type)
        {
            // No Awake or OnEnable is called on the new instance, whereas Unity's CreateInstance
            // calls both.
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            SerializedFields.FillNulls(so, 0);
            so.name = "";
            return so;
        }
    }

    /// <summary>
    /// Data assets: one JSON file per asset, named after the asset, under one folder (the
    /// UNITY_ASSETS_PATH environment variable, else the Assets folder beside this program). Its
    /// "m_Script" key names the asset's type; a field that refers to another asset holds that
    /// asset's name. Files under the folder's Resources subfolder are what Resources loads.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        static readonly JsonSerializerSettings settings = SerializedFields.Settings(true);

        internal static string Folder => Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH") is string p && p.Length > 0 ? p : Path.Combine(AppContext.BaseDirectory, "Assets");

        static IEnumerable<string> Files(string under)
        {
            string dir = Path.Combine(Folder, under);
            return Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal) : Enumerable.Empty<string>();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Folder, "Resources", path + ".json");
            return File.Exists(file) ? LoadFile(file, type) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Files(Path.Combine("Resources", path)).Select(f => LoadFile(f, typeof(T))).OfType<T>().ToArray();
        }

        /// <summary>An asset by name, anywhere under the assets folder.</summary>
        internal static Object LoadAsset(string name, Type type)
        {
            string file = Files("").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : LoadFile(file, type);
        }

        /// <summary>Stand-in only: an asset by name, anywhere under the assets folder.</summary>
        public static T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>Stand-in only: applies an asset file's fields to an existing object, as a scene applies its saved values.</summary>
        public static void Populate(object target, string name)
        {
            string file = Files("").First(f => Path.GetFileNameWithoutExtension(f) == name);
            JsonConvert.PopulateObject(File.ReadAllText(file), target, settings);
        }

        static Object LoadFile(string file, Type type)
        {
            if (loaded.TryGetValue(file, out Object cached)) return type.IsInstanceOfType(cached) ? cached : null;
            JObject json = JObject.Parse(File.ReadAllText(file));
            Type actual = type;
            string script = (string)json["m_Script"];
            if (script != null) actual = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null);
            if (actual == null || !type.IsAssignableFrom(actual) || !typeof(ScriptableObject).IsAssignableFrom(actual)) return null;
            ScriptableObject asset = ScriptableObject.CreateInstance(actual);
            asset.name = Path.GetFileNameWithoutExtension(file);
            loaded[file] = asset;
            json.Remove("m_Script");
            JsonConvert.PopulateObject(json.ToString(), asset, settings);
            return asset;
        }

        /// <summary>Stand-in only: forgets the loaded assets, so the next load reads the files again.</summary>
        public static void UnloadAll() { loaded.Clear(); }

        /// <summary>
        /// Completes at once and frees nothing, leaving the cache of loaded assets as it was; Unity
        /// unloads the assets that nothing references any more.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}
