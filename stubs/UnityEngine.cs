// Stand-in for the Unity engine: only what the game's scripts call of it, so that they run without the engine.
using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Base of the game's scripts; the start (example/) sends them Awake and Start as the engine does.
    /// </summary>
    public class MonoBehaviour
    {
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Time
    {
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        // Seconds the tests move the clock forward by, in place of waiting.
        internal static float skipped;

        /// <summary>
        /// Seconds since the game started.
        /// </summary>
        public static float time => (float)_clock.Elapsed.TotalSeconds + skipped;
    }

    public static class Application
    {
        /// <summary>
        /// Where the game saves: the current directory.
        /// </summary>
        public static string persistentDataPath => Directory.GetCurrentDirectory();

        /// <summary>
        /// The shipped data, copied beside the built assembly.
        /// </summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
    }

    public static class JsonUtility
    {
        // The engine serialises public fields.
        private static readonly JsonSerializerOptions _options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), _options);

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }
}
