// Engine stand-in (plain): Time, Debug, Application, Screen, Cursor, PlayerPrefs and the inspector
// attributes. Properties store what is set; Time advances with EngineLoop.Tick.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; internal set; } = 1f / 60;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            // Time advances by the raw step here, ignoring timeScale; in Unity, Time.time and
            // Time.deltaTime are scaled by timeScale.
            time += dt;
            frameCount++;
            AudioSettings.dspTime += dt;
        }

        internal static void ResetClock()
        {
            time = 0;
            frameCount = 0;
            AudioSettings.dspTime = 0;
        }
    }

    public static class AudioSettings
    {
        public static double dspTime { get; internal set; }
    }

    public static class Debug
    {
        /// <summary>Errors and exceptions logged since the last Reset (stand-in only).</summary>
        public static readonly List<string> Errors = new();

        static Debug()
        {
            EngineLoop.OnReset += () => Errors.Clear();
        }

        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message)
        {
            Errors.Add(message?.ToString());
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception e) => LogError(e.ToString());
    }

    public enum SystemLanguage
    {
        Chinese, English, Japanese, Korean, ChineseSimplified, ChineseTraditional, Unknown
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        public static bool isEditor => false;
        public static string version { get; set; } = "0.0.1";
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>Follows the machine's UI culture; English where it is not one of the game's languages.</summary>
        public static SystemLanguage systemLanguage { get; set; } = FromCulture(CultureInfo.CurrentUICulture);

        /// <summary>A folder under the system temp folder; the host may point it elsewhere.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath ??= Path.Combine(Path.GetTempPath(), "MomottoCrash");
            set => _persistentDataPath = value;
        }

        /// <summary>The last address opened (stand-in only).</summary>
        public static string LastOpenedUrl { get; private set; }

        public static void OpenURL(string url) => LastOpenedUrl = url;

        public static event Action quitting;

        /// <summary>True once Quit was called (stand-in only).</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>
        /// Quit here only sets QuitRequested and raises quitting, and the process keeps running; a
        /// Unity player shuts down.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
            quitting?.Invoke();
        }

        static Application()
        {
            EngineLoop.OnReset += () =>
            {
                QuitRequested = false;
                LastOpenedUrl = null;
            };
        }

        /// <summary>
        /// Any language other than Chinese, Japanese or Korean is reported as English here, while
        /// Unity reports the machine's own language where its enum has one.
        /// </summary>
        private static SystemLanguage FromCulture(CultureInfo culture)
        {
            return culture.Name switch
            {
                "zh-CN" or "zh-Hans" or "zh-SG" => SystemLanguage.ChineseSimplified,
                "zh-TW" or "zh-Hant" or "zh-HK" => SystemLanguage.ChineseTraditional,
                _ => culture.TwoLetterISOLanguageName switch
                {
                    "ja" => SystemLanguage.Japanese,
                    "ko" => SystemLanguage.Korean,
                    _ => SystemLanguage.English,
                },
            };
        }
    }

    public enum FullScreenMode
    {
        ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    /// <summary>Records what was set; the monitor's resolution is settable by the host.</summary>
    public static class Screen
    {
        public static Resolution currentResolution { get; set; } = new() { width = 1920, height = 1080 };
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            // Width, height and mode change at once here; Unity applies a resolution change only
            // when the current frame has finished.
            width = w;
            height = h;
            fullScreenMode = mode;
        }
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    /// <summary>Kept in memory for the process.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new();

        static PlayerPrefs()
        {
            EngineLoop.OnReset += () => _values.Clear();
        }

        public static int GetInt(string key, int defaultValue = 0) =>
            _values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;

        public static void SetInt(string key, int value) => _values[key] = value;
        public static void DeleteAll() => _values.Clear();

        /// <summary>
        /// Save does nothing in this stub, so values last only for the process; Unity writes the
        /// preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : Attribute
    {
        public MultilineAttribute(int lines = 3)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines = 3, int maxLines = 3)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type m_Type0;

        public RequireComponent(Type type)
        {
            m_Type0 = type;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public DefaultExecutionOrder(int order)
        {
            this.order = order;
        }

        public int order { get; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    public class PropertyAttribute : Attribute
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
