// Stand-in for the engine's PlayerPrefs (a JSON file under persistentDataPath), Resources (host-registered assets) and JsonUtility (field rules over Newtonsoft.Json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static string _loadedFrom;

        /// <summary>
        /// Unity keeps these values in a platform store, such as the registry on Windows or a plist
        /// on macOS, and not in a JSON file under persistentDataPath.
        /// </summary>
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        /// <summary>The values, reloaded from the file when persistentDataPath changed or the host was reset.</summary>
        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null || _loadedFrom != Application.persistentDataPath)
                {
                    _loadedFrom = Application.persistentDataPath;
                    _values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, object>();
                }
                return _values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out object v) && (v is long || v is int) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;

        /// <summary>Writes the values to the file.</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(() => _values = null);
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

        /// <summary>The host makes an asset loadable under a path (no extension, as Load takes it). Cleared when the host resets.</summary>
        public static void Register(string path, Object asset) => Assets[path] = asset;

        public static Object Load(string path) => Assets.TryGetValue(path, out Object asset) ? asset : null;
        public static T Load<T>(string path) where T : Object => Load(path) as T;
        /// <summary>
        /// The body is empty, so nothing is freed, whereas Unity unloads the asset from memory and
        /// reloads it on the next access.
        /// </summary>
        public static void UnloadAsset(Object asset)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // The returned operation is already finished and nothing is freed, whereas Unity runs
            // this in the background and unloads assets that nothing references.
            var done = new AsyncOperation();
            done.Finish();
            return done;
        }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Hook() => Host.OnReset(Assets.Clear);
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj, bool prettyPrint = false)
        {
            if (obj == null) return "";
            var text = new StringWriter();
            using (var writer = new JsonTextWriter(text) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 })
            {
                JsonSerializer.Create(Settings).Serialize(writer, obj);
            }
            return text.ToString();
        }

        /// <summary>
        /// There is no check for target types derived from UnityEngine.Object, which Unity's
        /// FromJson refuses by throwing.
        /// </summary>
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        /// <summary>The engine's rules: public and [SerializeField] fields of serializable types, never properties; engine objects by instance id only.</summary>
        private class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                var fields = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object) && !(typeof(Object).IsAssignableFrom(t) && t.Namespace == "UnityEngine"); t = t.BaseType)
                {
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType)));
                }
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                if (typeof(Object).IsAssignableFrom(property.PropertyType)) property.Converter = new ReferenceConverter();
                else if (!property.PropertyType.IsValueType) property.ValueProvider = new NeverNull(property.ValueProvider, property.PropertyType);
                return property;
            }

            protected override JsonArrayContract CreateArrayContract(Type objectType)
            {
                JsonArrayContract contract = base.CreateArrayContract(objectType);
                if (typeof(Object).IsAssignableFrom(contract.CollectionItemType)) contract.ItemConverter = new ReferenceConverter();
                return contract;
            }

            private static bool Serializable(Type type)
            {
                if (type.IsArray) return type.GetArrayRank() == 1 && Serializable(type.GetElementType());
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0]);
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                    || (!type.IsAbstract && !type.IsGenericType && !typeof(Delegate).IsAssignableFrom(type)
                        && (type.IsSerializable || type.Namespace == "UnityEngine"));
            }
        }

        /// <summary>A null string, list, array or serializable class field is written as an empty or default one.</summary>
        private class NeverNull : IValueProvider
        {
            private readonly IValueProvider _inner;
            private readonly Type _type;

            public NeverNull(IValueProvider inner, Type type)
            {
                _inner = inner;
                _type = type;
            }

            public void SetValue(object target, object value) => _inner.SetValue(target, value);

            public object GetValue(object target) => _inner.GetValue(target) ?? (_type == typeof(string) ? ""
                : _type.IsArray ? Array.CreateInstance(_type.GetElementType(), 0) : Activator.CreateInstance(_type, true));
        }

        /// <summary>An engine object is written as its instance id and not read back.</summary>
        private class ReferenceConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => typeof(Object).IsAssignableFrom(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o != null ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                reader.Skip();
                return existingValue;
            }
        }
    }
}
