// Stand-in for Unity's API: Application, Debug, PlayerPrefs and Screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, there is no Assert member, so the value 1 is unused.
    /// </summary>
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                // Unity picks a per-user folder from the platform; here the
                // GAME_PERSISTENT_DATA_PATH variable or a PersistentData folder under the working
                // directory is used, and the folder is created on every read.
                string path = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.CurrentDirectory, "PersistentData");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler == null)
            {
                return;
            }
            try
            {
                handler(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("[Exception] logMessageReceived handler failed: " + e.Message);
            }
        }
    }

    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, "");
        /// <summary>
        /// The context object is ignored; Unity uses it to point the editor at that object.
        /// </summary>
        public static void LogError(object message, Object context) => Write(LogType.Error, message, "");

        public static void LogException(Exception exception, Object context)
        {
            Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            string prefix = type switch
            {
                LogType.Log => "[Log] ",
                LogType.Warning => "[Warning] ",
                LogType.Exception => "[Exception] ",
                _ => "[Error] ",
            };
            lock (_lock)
            {
                Console.Out.WriteLine(prefix + text);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }

    public static class PlayerPrefs
    {
        private sealed class Entry
        {
            [JsonPropertyName("type")]
            public string Type { get; set; }

            [JsonPropertyName("value")]
            public JsonElement Value { get; set; }
        }

        private static readonly object _lock = new object();
        private static Dictionary<string, object> _values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        internal static void DropCache()
        {
            lock (_lock)
            {
                _values = null;
            }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    string path = FilePath;
                    if (File.Exists(path))
                    {
                        Dictionary<string, Entry> entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path));
                        foreach (KeyValuePair<string, Entry> pair in entries ?? new Dictionary<string, Entry>())
                        {
                            object v = pair.Value.Type switch
                            {
                                "int" => pair.Value.Value.GetInt32(),
                                "float" => pair.Value.Value.GetSingle(),
                                _ => pair.Value.Value.GetString(),
                            };
                            _values[pair.Key] = v;
                        }
                    }
                }
                return _values;
            }
        }

        private static void Write()
        {
            Dictionary<string, object> output = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> pair in Values)
            {
                string type = pair.Value is int ? "int" : pair.Value is float ? "float" : "string";
                output[pair.Key] = new Dictionary<string, object> { ["type"] = type, ["value"] = pair.Value };
            }
            File.WriteAllText(FilePath, JsonSerializer.Serialize(output, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void Set(string key, object value)
        {
            lock (_lock)
            {
                Values[key] = value;
                // Every change is written to PlayerPrefs.json at once, whereas Unity keeps changes
                // in memory until PlayerPrefs.Save is called or the application quits.
                Write();
            }
        }

        public static bool HasKey(string key)
        {
            lock (_lock)
            {
                return Values.ContainsKey(key);
            }
        }

        public static void SetInt(string key, int value) => Set(key, value);

        public static void DeleteKey(string key)
        {
            lock (_lock)
            {
                if (Values.Remove(key))
                {
                    Write();
                }
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080; Unity reports the real window or display size.
        /// </summary>
        private static int _width = 1920;
        private static int _height = 1080;

        public static int width => _width;

        public static int height => _height;
    }
}
