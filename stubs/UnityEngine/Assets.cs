// Stand-in for the Unity engine (UnityEngine): assets read from plain folders -- Resources
// (dataPath/Resources), AssetBundle (a bundle is a folder), TextAsset, and WWW for file URLs.
// By file extension: .prefab = GameObject template (JSON, see Prefab.cs), .anim = AnimationClip
// (JSON), .wav = AudioClip (length from the header), anything else = TextAsset.
// Loaded assets are cached per folder; templates are not in the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    /// <summary>One folder of asset files, looked up by name, loaded by extension and cached.</summary>
    internal sealed class AssetFolder
    {
        readonly Dictionary<string, Object> m_Cache = new Dictionary<string, Object>();
        internal readonly string m_Dir;

        internal AssetFolder(string dir)
        {
            m_Dir = dir;
        }

        /// <summary>The file "name" or "name.*" (exact case first, then ignoring case; also in sub folders).</summary>
        internal string Find(string name)
        {
            string direct = Path.Combine(m_Dir, name);
            if (File.Exists(direct)) return direct;
            string dir = Path.GetDirectoryName(direct), stem = Path.GetFileName(direct);
            string[] files = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            string[] all = Directory.GetFiles(m_Dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            foreach (StringComparison cmp in new[] { StringComparison.Ordinal, StringComparison.OrdinalIgnoreCase })
            {
                foreach (string[] set in new[] { files, all })
                {
                    string hit = set.FirstOrDefault(f => !f.EndsWith(".meta", StringComparison.Ordinal)
                        && (string.Equals(Path.GetFileNameWithoutExtension(f), stem, cmp) || string.Equals(Path.GetFileName(f), stem, cmp)));
                    if (hit != null) return hit;
                }
            }
            return null;
        }

        internal Object Load(string name, Type type)
        {
            string file = Directory.Exists(m_Dir) ? Find(name) : null;
            if (file == null) return null;
            Object asset = LoadFile(Path.GetFullPath(file));
            if (type == null || type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        Object LoadFile(string path)
        {
            if (m_Cache.TryGetValue(path, out Object cached) && cached) return cached;
            byte[] bytes = File.ReadAllBytes(path);
            string ext = Path.GetExtension(path).ToLowerInvariant();
            string stem = Path.GetFileNameWithoutExtension(path);
            Object asset;
            if (ext == ".prefab") asset = Prefab.Load(TextAsset.Decode(bytes), stem, this);
            else if (ext == ".anim") asset = Prefab.LoadClip(TextAsset.Decode(bytes), this);
            else if (ext == ".wav") asset = new AudioClip { length = WavLength(bytes) };
            else asset = new TextAsset(bytes);
            if (ext != ".prefab") asset.name = stem;
            m_Cache[path] = asset;
            return asset;
        }

        /// <summary>Seconds of sound in a RIFF/WAVE file: data chunk size / byte rate (0 when unreadable).</summary>
        static float WavLength(byte[] b)
        {
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return 0;
            int byteRate = 0;
            long data = 0;
            for (int pos = 12; pos + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, pos, 4);
                long size = BitConverter.ToUInt32(b, pos + 4);
                if (id == "fmt " && pos + 20 <= b.Length) byteRate = BitConverter.ToInt32(b, pos + 16);
                if (id == "data") data = Math.Min(size, b.Length - pos - 8);
                pos += 8 + (int)Math.Min(size + (size & 1), int.MaxValue - pos - 8);
            }
            return byteRate > 0 ? (float)(data / (double)byteRate) : 0;
        }

        internal void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects)
            {
                foreach (Object o in m_Cache.Values) Engine.DestroyNow(o, true);
            }
            m_Cache.Clear();
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes => m_Bytes;
        public string text => Decode(m_Bytes);

        /// <summary>UTF-8 without a leading byte-order mark.</summary>
        internal static string Decode(byte[] b)
        {
            int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(b, skip, b.Length - skip);
        }
    }

    public static class Resources
    {
        static AssetFolder s_Folder;

        static AssetFolder Folder
        {
            get
            {
                string dir = Application.dataPath + "/Resources";
                if (s_Folder == null || s_Folder.m_Dir != dir) s_Folder = new AssetFolder(dir);
                return s_Folder;
            }
        }

        /// <summary>The file dataPath/Resources/&lt;path&gt;.* (null when missing).</summary>
        public static Object Load(string path) => Folder.Load(path, null);
        public static Object Load(string path, Type systemTypeInstance) => Folder.Load(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => (T)Folder.Load(path, typeof(T));

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { m_Progress = 1, m_IsDone = true };

        internal static void Forget() => s_Folder = null;
    }

    /// <summary>A bundle is a folder of asset files; the bundle's name is the folder's name.</summary>
    public sealed class AssetBundle : Object
    {
        static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        readonly AssetFolder m_Folder;

        AssetBundle(string dir)
        {
            m_Folder = new AssetFolder(dir);
            name = Path.GetFileName(dir);
        }

        /// <summary>Null (and an error logged) when the folder is missing or already loaded as a bundle.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string dir = string.IsNullOrEmpty(path) ? null : Path.GetFullPath(path).TrimEnd('/', '\\');
            if (dir == null || !Directory.Exists(dir))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            lock (s_Loaded)
            {
                if (s_Loaded.Any(b => b.m_Folder.m_Dir == dir))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                var bundle = new AssetBundle(dir);
                s_Loaded.Add(bundle);
                return bundle;
            }
        }

        public static AssetBundle CreateFromFile(string path) => LoadFromFile(path);

        public Object LoadAsset(string name) => LoadAsset(name, null);
        public Object LoadAsset(string name, Type type) => m_Destroyed ? null : m_Folder.Load(name, type);
        public T LoadAsset<T>(string name) where T : Object => (T)LoadAsset(name, typeof(T));

        /// <summary>The bundle can be loaded again; with true its loaded assets are destroyed too.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Folder.Unload(unloadAllLoadedObjects);
            lock (s_Loaded) s_Loaded.Remove(this);
            m_Destroyed = true;
        }

        internal static void ForgetAll()
        {
            lock (s_Loaded)
            {
                foreach (AssetBundle b in s_Loaded) b.m_Destroyed = true;
                s_Loaded.Clear();
            }
            Resources.Forget();
        }
    }

    /// <summary>
    /// Reads file:// URLs and plain paths at construction (isDone is true at once). "\" reads as
    /// "/"; "file:///abs", "file:////abs" and "file:/abs" are absolute, "file://rel" and plain
    /// relative paths resolve against the working directory, "file:///C:/x" keeps the drive.
    /// Other schemes, missing files and folders give an error.
    /// </summary>
    public sealed class WWW : IDisposable
    {
        public WWW(string url)
        {
            this.url = url;
            string path = ToPath(url);
            try
            {
                if (path == null) error = "Unsupported URL: " + url;
                else bytes = File.ReadAllBytes(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                error = "Couldn't open file " + path;
            }
            bytes = bytes ?? new byte[0];
        }

        public string url { get; }
        public byte[] bytes { get; }
        public string text => TextAsset.Decode(bytes);
        public string error { get; }
        public bool isDone => true;
        public float progress => 1;

        public void Dispose()
        {
        }

        static string ToPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            string u = url.Replace('\\', '/');
            if (!u.StartsWith("file:", StringComparison.OrdinalIgnoreCase)) return u.Contains("://") || u.StartsWith("jar:", StringComparison.Ordinal) ? null : u;
            string rest = u.Substring(5);
            int slashes = rest.Length - rest.TrimStart('/').Length;
            rest = Uri.UnescapeDataString(rest.TrimStart('/'));
            bool drive = rest.Length >= 2 && rest[1] == ':' && char.IsLetter(rest[0]);
            return drive || slashes == 0 || slashes == 2 ? rest : "/" + rest;
        }
    }
}
