// Stand-in for Unity's Debug, PlayerPrefs (kept in a file under Application.persistentDataPath),
// Resources (loads from the game's src/Resources, copied beside the build), JsonUtility (over
// Newtonsoft.Json: public and [SerializeField] fields, no properties) and TextAsset.
// Not Unity's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, prefixed with the log type except for plain logs, and gives
        /// no stack trace, whereas Unity sends messages to its own console and log file.
        /// </summary>
        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarningFormat(string format, params object[] args) { Write(LogType.Warning, string.Format(format, args)); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        static Store store;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store Current
        {
            get
            {
                if (store == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    store = File.Exists(loadedFrom) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(loadedFrom)) : new Store();
                }
                return store;
            }
        }

        /// <summary>Drops what is held in memory: the next call reads the file again.</summary>
        internal static void Unload() { store = null; }

        /// <summary>
        /// Every SetString writes the whole file at once, whereas Unity keeps changes in memory
        /// until PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value) { Current.strings[key] = value; Save(); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { string value; return Current.strings.TryGetValue(key, out value) ? value : defaultValue; }
        public static bool HasKey(string key) { return Current.strings.ContainsKey(key); }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Current, Formatting.Indented));
        }
    }

    public class TextAsset : Object
    {
        readonly string content;

        internal TextAsset(byte[] bytes) { content = System.Text.Encoding.UTF8.GetString(bytes); }

        public string text { get { return content; } }
        public override string ToString() { return content; }
    }

    public static class Resources
    {
        /// <summary>The folder that holds the game's resources: src/Resources, copied beside the build.</summary>
        public static string Root { get; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string FindFile(string path)
        {
            string folder = Path.GetDirectoryName(Path.Combine(Root, path));
            if (!Directory.Exists(folder)) return null;
            string name = Path.GetFileName(path);
            // Unity's Resources.Load takes the path without its extension; here a name that
            // includes its extension also matches, and where several files share a name, the first
            // in sorted order wins.
            return Directory.GetFiles(folder).Where(f => Path.GetFileNameWithoutExtension(f) == name || Path.GetFileName(f) == name).OrderBy(f => f).FirstOrDefault();
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }

        /// <summary>
        /// A JSON file loads as the ScriptableObject it holds (its "$type" field names the type when the caller
        /// asks for no type), any other file as a TextAsset; art and sound the game has no file for load as
        /// blank placeholders of the asked type.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            string key = path + "|" + type.FullName;
            Object cached;
            if (loaded.TryGetValue(key, out cached) && cached) return cached;
            string file = FindFile(path);
            Object result = null;
            if (file != null)
            {
                string text = File.ReadAllText(file);
                bool asset = file.EndsWith(".json") && (typeof(ScriptableObject).IsAssignableFrom(type) || (type == typeof(Object) && text.Contains("\"$type\"")));
                result = asset ? LoadAsset(text, type) : new TextAsset(File.ReadAllBytes(file));
            }
            else if (!type.IsAbstract && type != typeof(Object) && !typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type)
                && !typeof(ScriptableObject).IsAssignableFrom(type) && !typeof(TextAsset).IsAssignableFrom(type))
            {
                // When no file is found, a concrete type that is not a game object, component,
                // ScriptableObject or TextAsset gets a new blank instance, even through a
                // non-public constructor, whereas Unity's Resources.Load returns null for a path
                // it cannot find.
                result = (Object)Activator.CreateInstance(type, true);
            }
            if (result != null)
            {
                result.name = Path.GetFileName(path);
                loaded[key] = result;
            }
            return result;
        }

        static Object LoadAsset(string json, Type type)
        {
            Newtonsoft.Json.Linq.JObject data = Newtonsoft.Json.Linq.JObject.Parse(json);
            string typeName = (string)data["$type"];
            if (typeName != null)
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null) ?? type;
            ScriptableObject asset = ScriptableObject.CreateInstance(type);
            JsonUtility.FromJsonOverwrite(json, asset);
            return asset;
        }


        /// <summary>Forgets the loaded assets: a new start (Engine.Reset) loads them anew, as a new run of the game does.</summary>
        internal static void Reset() { loaded.Clear(); }
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                for (Type t = objectType; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !typeof(Object).IsAssignableFrom(f.FieldType) && !typeof(Delegate).IsAssignableFrom(f.FieldType)));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            FloatFormatHandling = FloatFormatHandling.DefaultValue,
        };

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonConvert.DeserializeObject(json, type, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }
}
