// Stand-in for the Unity engine: assets (sprites, textures, clips, atlases), Resources, PlayerPrefs and the
// sound device. The host registers the assets Unity would have built into Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width { get; }

        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Stands in for the sound device: the clip's name goes to standard output.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            Console.WriteLine("♪ " + (clip == null ? "(no clip)" : clip.name) + (volumeScale == 1 ? "" : " x" + volumeScale));
        }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Not Unity's: the host registers what a build would hold under Resources/path.</summary>
        public static void Add(string path, Object asset) => assets[path] = asset;

        public static Object Load(string path) => assets.TryGetValue(path, out Object asset) ? asset : null;
    }

    /// <summary>
    /// Kept in a text file, a line a key. Its path is the setting PLAYERPREFS_PATH, else where Unity keeps a
    /// player's on Linux: ~/.config/unity3d/(product)/PlayerPrefs.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> prefs;

        private static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", Assembly.GetEntryAssembly()?.GetName().Name ?? "Unity", "PlayerPrefs");

        private static Dictionary<string, string> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int split = line.IndexOf('=');
                        if (split > 0) prefs[line.Substring(0, split)] = line.Substring(split + 1);
                    }
                }
                return prefs;
            }
        }

        public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out string value) ? value : defaultValue;

        public static void SetString(string key, string value) => Prefs[key] = value;

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            var lines = new List<string>();
            foreach (var pair in Prefs) lines.Add(pair.Key + "=" + pair.Value);
            File.WriteAllLines(FilePath, lines);
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private readonly List<Sprite> sprites;

        public SpriteAtlas(IEnumerable<Sprite> sprites)
        {
            this.sprites = new List<Sprite>(sprites);
        }

        public Sprite GetSprite(string name) => sprites.Find(s => s.name == name);
    }
}
