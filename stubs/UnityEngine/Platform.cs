// Stand-in for the Unity engine (not rebuilt): logging, the application's folders and platform,
// PlayerPrefs, Resources, asset bundles and XR settings, as the project's files call them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message, Object context = null) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message, Object context = null) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message, Object context = null) => Console.WriteLine("[Error] " + message);
        public static void LogException(Exception exception, Object context = null) => Console.WriteLine("[Exception] " + exception);
    }

    public enum RuntimePlatform
    {
        Android,
        IPhonePlayer,
        WindowsPlayer,
        WindowsEditor,
        OSXPlayer,
        OSXEditor,
        LinuxPlayer,
        LinuxEditor
    }

    public static class Application
    {
        private static string persistent = folder(Path.Combine(Path.GetTempPath(), "unity-stub", "persistent"));
        private static string cache = folder(Path.Combine(Path.GetTempPath(), "unity-stub", "cache"));

        /// <summary>
        /// Unlike Unity's read-only property, this one can be set here, and any path set is created
        /// as a folder at once.
        /// </summary>
        public static string persistentDataPath { get => persistent; set => persistent = folder(value); }
        public static string temporaryCachePath { get => cache; set => cache = folder(value); }
        /// <summary>
        /// Unlike Unity, which reports the platform actually running and allows no setting, this
        /// value can be set and starts as Android.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        private static string folder(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    // Kept in a file under persistentDataPath, so a choice lasts to the next launch.
    public static class PlayerPrefs
    {
        private static string file => Path.Combine(Application.persistentDataPath, "playerprefs");

        private static Dictionary<string, string> read()
        {
            return File.Exists(file)
                ? File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        public static string GetString(string key, string defaultValue)
        {
            return read().TryGetValue(key, out string value) ? value : defaultValue;
        }

        /// <summary>
        /// Writes the file on every call, where Unity keeps changes in memory until
        /// PlayerPrefs.Save is called or the application quits.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Dictionary<string, string> prefs = read();
            prefs[key] = value;
            File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            this.bytes = bytes;
        }
    }

    public static class Resources
    {
        // Reads the Resources folder that ships beside the program, the extension left out of the path.
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            // Only a TextAsset can come back, so any other T gives null, unlike Unity, which loads
            // assets of any type.
            return file == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file)) as T;
        }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            return Engine.findAll<T>();
        }
    }

    // A bundle is a zip archive whose entries are its assets, each loaded as a TextAsset.
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>();

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        using (Stream stream = entry.Open())
                        using (MemoryStream content = new MemoryStream())
                        {
                            stream.CopyTo(content);
                            bundle.assets[entry.FullName] = content.ToArray();
                        }
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle = LoadFromMemory(File.ReadAllBytes(path));
            if (bundle != null)
            {
                bundle.name = Path.GetFileName(path);
            }
            return bundle;
        }

        public bool Contains(string name) => assets.ContainsKey(name);

        public Object LoadAsset(string name) => Contains(name) ? new TextAsset(name, assets[name]) : null;

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;

        public T[] LoadAllAssets<T>() where T : Object => assets.Keys.Select(LoadAsset).OfType<T>().ToArray();

        /// <summary>
        /// Ignores its argument and only drops the stored entries.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) => assets.Clear();
    }

    public class HideInInspector : Attribute { }

    public class AndroidJavaProxy
    {
        public AndroidJavaProxy(string javaInterface) { }
    }
}

namespace UnityEngine.XR
{
    public static class XRSettings
    {
        public static bool enabled { get; set; }
        public static string loadedDeviceName { get; private set; } = "";
        /// <summary>
        /// Sets the name at once and leaves enabled untouched, where Unity loads the device at the
        /// end of the frame.
        /// </summary>
        public static void LoadDeviceByName(string deviceName) => loadedDeviceName = deviceName;
    }
}

// Namespaces that the project's files import without calling a member of them.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
