// Stand-in for Unity's runtime services: Time, Input, Screen, Application, SystemInfo, Debug,
// PlayerPrefs (kept in a JSON file), Resources (JSON assets beside the program), JsonUtility,
// WWW (a real HTTP request) and the attributes the project's scripts carry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// These values change only when code in this assembly sets them, unlike Unity, where the
        /// engine advances them every frame.
        /// </summary>
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Reset()
        {
            time = deltaTime = realtimeSinceStartup = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        /// <summary>
        /// This stays an empty array unless code in this assembly assigns it, unlike Unity, which
        /// reads touches from the device every frame.
        /// </summary>
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static Vector3 mousePosition { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Screen size and dpi are fixed defaults here that any code may assign, unlike Unity,
        /// where they come from the device and are read-only.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 420f;
    }

    public enum SystemLanguage
    {
        /// <summary>
        /// Only English exists in this stub, while Unity's enum lists many languages.
        /// </summary>
        English
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        /// <summary>
        /// This logs the link and records it in Host.OpenedUrls without opening it, unlike Unity,
        /// which hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
            Host.OpenedUrls.Add(url);
        }
    }

    public static class SystemInfo
    {
        /// <summary>The device's system as Unity reports it on Android.</summary>
        public static string operatingSystem { get; set; } = "Android OS 8.1.0 / API-27";
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public sealed class Logger
    {
        public bool logEnabled = true;
        public LogType filterLogType = LogType.Log;

        internal void Write(LogType type, object message)
        {
            if (logEnabled && (type == LogType.Exception || type <= filterLogType))
            {
                Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            }
        }
    }

    public static class Debug
    {
        public static readonly Logger unityLogger = new Logger();

        public static void Log(object message) { unityLogger.Write(LogType.Log, message); }
        public static void LogWarning(object message) { unityLogger.Write(LogType.Warning, message); }
        public static void LogError(object message) { unityLogger.Write(LogType.Error, message); }
        public static void LogException(Exception exception) { unityLogger.Write(LogType.Exception, exception); }
    }

    /// <summary>Int, float and string values by key; Save writes them to a JSON file that the next run reads.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        private static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH");
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "playerprefs.json")
                    : path;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        foreach (var pair in JObject.Parse(File.ReadAllText(FilePath)))
                        {
                            values[pair.Key] = pair.Value.Type == JTokenType.Integer ? (object)pair.Value.Value<int>()
                                : pair.Value.Type == JTokenType.Float ? (object)pair.Value.Value<float>()
                                : pair.Value.Value<string>();
                        }
                    }
                }
                return values;
            }
        }

        internal static void Forget()
        {
            values = null;
        }

        private static T Get<T>(string key, T defaultValue)
        {
            return Values.TryGetValue(key, out object value) && value is T typed ? typed : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Values[key] = value; }
        public static void SetFloat(string key, float value) { Values[key] = value; }
        public static void SetString(string key, string value) { Values[key] = value ?? string.Empty; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }

        public static void Save()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            Directory.CreateDirectory(directory);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
        }
    }

    /// <summary>Loads Resources/&lt;path&gt;.json beside the program: m_Script names the ScriptableObject class.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset) && asset != null)
            {
                return asset;
            }
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
            if (!File.Exists(file))
            {
                return null;
            }
            string json = File.ReadAllText(file);
            string script = JObject.Parse(json).Value<string>("m_Script");
            Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(script)).FirstOrDefault(t => t != null);
            ScriptableObject instance = ScriptableObject.CreateInstance(type);
            instance.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(json, instance);
            loaded[path] = instance;
            return instance;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Host.AllObjects(true).OfType<T>().ToArray();
        }

        internal static void Clear()
        {
            loaded.Clear();
        }
    }

    /// <summary>Unity's serialization rules on Json.NET: serialized fields only, enums by name.</summary>
    public static class JsonUtility
    {
        private sealed class FieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return Object.SerializedFields(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }

        /// <summary>
        /// Enums are written by name here through StringEnumConverter, unlike Unity's JsonUtility,
        /// which writes their numeric value.
        /// </summary>
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsResolver(),
            Converters = { new StringEnumConverter() },
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonConvert.PopulateObject(json, objectToOverwrite, settings);
        }
    }

    /// <summary>A real HTTP request: GET without data, POST with it. A yield waits until it is done.</summary>
    public class WWW : CustomYieldInstruction
    {
        private readonly Task task;

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        private readonly string url;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, byte[] postData)
        {
            this.url = url;
            task = Send(postData);
        }

        private async Task Send(byte[] postData)
        {
            try
            {
                HttpMessageHandler handler = Host.HttpHandler;
                using var client = new HttpClient(handler ?? new HttpClientHandler(), handler == null) { Timeout = TimeSpan.FromSeconds(10) };
                HttpResponseMessage response = postData == null
                    ? await client.GetAsync(url).ConfigureAwait(false)
                    : await client.PostAsync(url, new ByteArrayContent(postData)).ConfigureAwait(false);
                bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class HelpURLAttribute : Attribute
    {
        /// <summary>
        /// The link is dropped here, unlike Unity, which keeps it in the URL property.
        /// </summary>
        public HelpURLAttribute(string url)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        /// <summary>
        /// The old name is dropped here, unlike Unity, which keeps it in oldName.
        /// </summary>
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
