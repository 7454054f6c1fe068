// Stand-in for the Unity engine (UnityEngine): time, input, screen, camera, application, log,
// PlayerPrefs and Resources, each set or served by the program that plays Unity's part. Not
// Unity's code: written from the game's calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { A, D, R, S, Escape }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static KeyCode[] keys = new KeyCode[0];

        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) { return touches[index]; }

        public static bool GetKeyDown(KeyCode key) { return Array.IndexOf(keys, key) >= 0; }
    }

    public static class Screen
    {
        public static int width = 1536;
        public static int height = 2048;
        public static float dpi = 326;
    }

    /// <summary>An orthographic camera: the screen's height spans twice orthographicSize world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main { get { return FindObjectOfType<Camera>(); } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            return transform.position + new Vector3((p.x - Screen.width / 2f) * unit, (p.y - Screen.height / 2f) * unit);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 d = p - transform.position;
            return new Vector3(d.x / unit + Screen.width / 2f, d.y / unit + Screen.height / 2f);
        }
    }

    public enum RuntimePlatform { Android }

    public static class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>Asks to quit; the host ends the game after the frame (Host.Quit).</summary>
        public static void Quit() { Host.quitRequested = true; }
    }

    /// <summary>Writes the log to standard error.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>One plain-text file in the working directory, a key and its value a line, read at the first use and written on Save and at quit.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = new Dictionary<string, string>();
                    if (File.Exists(path))
                    {
                        foreach (string line in File.ReadAllLines(path))
                        {
                            int tab = line.IndexOf('\t');
                            if (tab > 0) prefs[line.Substring(0, tab)] = line.Substring(tab + 1);
                        }
                    }
                }
                return prefs;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Prefs.ContainsKey(key) && int.TryParse(Prefs[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            float value;
            return Prefs.ContainsKey(key) && float.TryParse(Prefs[key], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Prefs.ContainsKey(key) ? Prefs[key] : defaultValue;
        }

        public static void SetInt(string key, int value) { Prefs[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Prefs[key] = value.ToString("R", CultureInfo.InvariantCulture); }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static void DeleteAll() { Prefs.Clear(); }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Prefs) lines.Add(pair.Key + "\t" + pair.Value);
            File.WriteAllLines(path, lines);
        }
    }

    /// <summary>
    /// Serves the prefabs that the host registered and the text files of the build's Resources
    /// folder; any other sprite, audio clip or prefab is a blank placeholder.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        static GameObject store;

        /// <summary>Not a Unity API: the host makes the prefab at a path, held inactive like an asset, for it to fill.</summary>
        public static GameObject Register(string path, params Type[] components)
        {
            GameObject prefab = new GameObject(Path.GetFileName(path));
            prefab.transform.SetParent(Store());
            foreach (Type t in components) prefab.AddComponent(t);
            assets[typeof(GameObject).Name + ":" + path] = prefab;
            return prefab;
        }

        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).Name + ":" + path;
            if (!assets.ContainsKey(key)) assets[key] = Placeholder(path, typeof(T));
            return assets[key] as T;
        }

        static Transform Store()
        {
            if (store == null)
            {
                store = new GameObject("Resources");
                store.SetActive(false);
            }
            return store.transform;
        }

        static Object Placeholder(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Sprite)) return new Sprite { name = name };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(TextAsset))
            {
                string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
                string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*") : new string[0];
                return files.Length == 0 ? null : new TextAsset { name = name, text = File.ReadAllText(files[0]) };
            }
            GameObject prefab = new GameObject(name);
            prefab.transform.SetParent(Store());
            prefab.AddComponent<SpriteRenderer>().sprite = Load<Sprite>(path);
            prefab.AddComponent<BoxCollider2D>();
            return prefab;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds) { }
    }
}
