// Stand-in for the engine's static services: Time, Input, Screen, Application, AsyncOperation,
// Resources, PlayerPrefs, Debug, Gizmos and GUI, and the enums they use. Input, the screen and
// the device orientation are set by the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

    public enum SystemLanguage { Belarusian, English, French, German, Russian, Spanish, Ukrainian, Unknown }

    public static class Time
    {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
    }

    public static class Input
    {
        // Set by the host: the state of mouse button 0 (a touch) and where it is.
        public static bool buttonHeld;
        public static Vector3 mousePosition;
        public static DeviceOrientation deviceOrientation = DeviceOrientation.Portrait;
        private static bool heldLastFrame;
        private static bool heldThisFrame;

        internal static void BeginFrame()
        {
            heldThisFrame = buttonHeld;
        }

        internal static void EndFrame()
        {
            heldLastFrame = heldThisFrame;
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 exists here, so any other index gives false, unlike Unity, which
            // reports the other mouse buttons too.
            return button == 0 && heldThisFrame;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && heldThisFrame && !heldLastFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !heldThisFrame && heldLastFrame;
        }
    }

    public static class Screen
    {
        public static int width = 768;
        public static int height = 1280;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToLandscapeLeft = true;
        public static bool autorotateToLandscapeRight = true;
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown = true;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone;
        internal string levelName;
    }

    public static class Application
    {
        public static int loadedLevel;
        public static string loadedLevelName = "";

        // Read from the machine's language (LANG, LC_ALL or LC_MESSAGES).
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang))
                {
                    lang = Environment.GetEnvironmentVariable("LC_MESSAGES");
                }
                if (string.IsNullOrEmpty(lang))
                {
                    lang = Environment.GetEnvironmentVariable("LANG");
                }
                if (string.IsNullOrEmpty(lang) || lang.Length < 2)
                {
                    return SystemLanguage.English;
                }
                switch (lang.Substring(0, 2))
                {
                    case "ru":
                        return SystemLanguage.Russian;
                    case "be":
                        return SystemLanguage.Belarusian;
                    case "uk":
                        return SystemLanguage.Ukrainian;
                    case "de":
                        return SystemLanguage.German;
                    case "fr":
                        return SystemLanguage.French;
                    case "es":
                        return SystemLanguage.Spanish;
                    default:
                        return SystemLanguage.English;
                }
            }
        }

        // Takes effect at the end of the frame.
        public static void LoadLevel(string name)
        {
            StandIns.Host.QueueLevel(name);
        }

        public static void LoadLevel(int index)
        {
            StandIns.Host.QueueLevel(StandIns.Host.LevelName(index));
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return StandIns.Host.QueueAdditive(name);
        }
    }

    public static class Resources
    {
        private static Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

        // Prefabs are those the host registered; sprites and audio clips are blank placeholders
        // named after their path.
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(GameObject))
            {
                return StandIns.Host.Prefab(path) as T;
            }
            // A path with no asset behind it still gets a placeholder and never null, unlike
            // Unity, whose Resources.Load returns null when nothing is at the path; the same type
            // and path give the same object each time.
            string key = typeof(T).Name + ":" + path;
            Object asset;
            if (!placeholders.TryGetValue(key, out asset))
            {
                asset = Activator.CreateInstance(typeof(T)) as Object;
                asset.name = path;
                placeholders[key] = asset;
            }
            return asset as T;
        }
    }

    // Kept in a plain key=value file that survives restarts; filePath says where.
    public static class PlayerPrefs
    {
        public static string filePath = DefaultPath();
        private static Dictionary<string, string> values;
        private static string loadedFrom;

        private static string DefaultPath()
        {
            string path = Environment.GetEnvironmentVariable("SOLITAIRE_PREFS");
            if (!string.IsNullOrEmpty(path))
            {
                return path;
            }
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".solitaire-prefs");
        }

        private static Dictionary<string, string> Values()
        {
            if (values == null || loadedFrom != filePath)
            {
                values = new Dictionary<string, string>();
                loadedFrom = filePath;
                if (File.Exists(filePath))
                {
                    foreach (string line in File.ReadAllLines(filePath))
                    {
                        int eq = line.IndexOf('=');
                        if (eq > 0)
                        {
                            values[line.Substring(0, eq)] = line.Substring(eq + 1);
                        }
                    }
                }
            }
            return values;
        }

        public static void SetInt(string key, int value)
        {
            Values()[key] = value.ToString(CultureInfo.InvariantCulture);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string s;
            int result;
            if (Values().TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Values()[key] = value.ToString("R", CultureInfo.InvariantCulture);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            string s;
            float result;
            if (Values().TryGetValue(key, out s) && float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return defaultValue;
        }

        public static void SetString(string key, string value)
        {
            // Newlines become spaces so the value fits on one line of the file, unlike Unity,
            // which stores the string as given.
            Values()[key] = value.Replace("\n", " ");
        }

        public static string GetString(string key, string defaultValue)
        {
            string s;
            return Values().TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void Save()
        {
            // Values reach the file only through this call, unlike Unity, which also writes
            // preferences when the application quits.
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values())
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            Directory.CreateDirectory(dir);
            File.WriteAllLines(filePath, lines);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            StandIns.Report.Say("log: " + message);
        }

        public static void LogError(object message)
        {
            StandIns.Report.Say("error: " + message);
        }

        /// <summary>
        /// Does nothing here, whereas Unity pauses the editor.
        /// </summary>
        public static void Break()
        {
        }
    }

    // Editor drawing; nothing is drawn here.
    public static class Gizmos
    {
        public static Color color;

        public static void DrawCube(Vector3 center, Vector3 size)
        {
        }
    }

    // Immediate-mode drawing; the last box's text is kept for the host.
    public static class GUI
    {
        public static string lastBoxText;

        public static void Box(Rect position, string text)
        {
            lastBoxText = text;
        }
    }
}
