// Part of the plain stand-in for the Unity engine: asset bundles as folders or single files, the manifest, and blank asset placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A folder of asset files, or one file: a zip of such a folder's files, unpacked to a temporary folder while it
    /// is loaded. Asset name = file name without its last extension.
    /// </summary>
    public class AssetBundle : Object
    {
        static List<AssetBundle> s_Loaded = new List<AssetBundle>();
        string m_Source;
        string m_Path;
        Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (!Directory.Exists(full) && !File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (s_Loaded.Exists(b => b.m_Source == full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            AssetBundle bundle = new AssetBundle { m_Source = full, m_Path = full, m_Name = Path.GetFileName(full) };
            if (File.Exists(full))
            {
                bundle.m_Path = Path.Combine(Path.GetTempPath(), "bundle-" + Guid.NewGuid().ToString("N"));
                ZipFile.ExtractToDirectory(full, bundle.m_Path);
            }
            foreach (string scene in Directory.GetFiles(bundle.m_Path, "*.unity"))
            {
                SceneManagement.SceneManager.s_BundleScenes[Path.GetFileNameWithoutExtension(scene)] = scene;
            }
            s_Loaded.Add(bundle);
            return bundle;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }

        public Object LoadAsset(string name, Type type)
        {
            foreach (string file in Directory.GetFiles(m_Path))
            {
                if (string.Equals(Path.GetFileNameWithoutExtension(file), name, StringComparison.OrdinalIgnoreCase))
                {
                    Object asset = Get(file);
                    if (asset != null && type.IsInstanceOfType(asset)) return asset;
                }
            }
            return null;
        }

        public Object[] LoadAllAssets()
        {
            return Directory.GetFiles(m_Path).Select(Get).Where(a => a != null).ToArray();
        }

        Object Get(string file)
        {
            if (!m_Assets.TryGetValue(file, out Object asset))
            {
                string name = Path.GetFileNameWithoutExtension(file);
                // Only prefab files, the listed text extensions and the manifest become assets;
                // any other file yields null here, while Unity loads every asset type a bundle
                // holds.
                switch (Path.GetExtension(file).ToLowerInvariant())
                {
                    case ".prefab": asset = PrefabLoader.Load(file, false)[0]; break;
                    case ".csv": case ".xml": case ".txt": case ".bytes": case ".json": asset = new TextAsset(File.ReadAllBytes(file)); break;
                }
                if (name == "AssetBundleManifest")
                {
                    asset = new AssetBundleManifest(XElement.Load(file));
                }
                if (asset != null)
                {
                    asset.m_Name = name;
                }
                m_Assets[file] = asset;
            }
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            s_Loaded.Remove(this);
            foreach (string scene in Directory.GetFiles(m_Path, "*.unity"))
            {
                SceneManagement.SceneManager.s_BundleScenes.Remove(Path.GetFileNameWithoutExtension(scene));
            }
            if (unloadAllLoadedObjects)
            {
                foreach (Object asset in m_Assets.Values)
                {
                    if (asset != null) DestroyImmediate(asset);
                }
            }
            if (m_Path != m_Source)
            {
                Directory.Delete(m_Path, true);
            }
            m_Destroyed = true;
        }

        internal static void UnloadAll()
        {
            foreach (AssetBundle b in s_Loaded.ToArray()) b.Unload(true);
        }
    }

    /// <summary>Read from AssetBundleManifest.xml: &lt;manifest&gt;&lt;bundle name hash&gt;&lt;dep name/&gt;...</summary>
    public class AssetBundleManifest : Object
    {
        XElement m_Root;

        internal AssetBundleManifest(XElement root) { m_Root = root; }

        XElement Bundle(string name) { return m_Root.Elements("bundle").FirstOrDefault(b => (string)b.Attribute("name") == name); }

        public string[] GetAllAssetBundles() { return m_Root.Elements("bundle").Select(b => (string)b.Attribute("name")).ToArray(); }

        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            Queue<string> todo = new Queue<string>(new[] { assetBundleName });
            while (todo.Count > 0)
            {
                XElement b = Bundle(todo.Dequeue());
                foreach (string dep in b == null ? new string[0] : b.Elements("dep").Select(d => (string)d.Attribute("name")))
                {
                    if (!result.Contains(dep) && dep != assetBundleName)
                    {
                        result.Add(dep);
                        todo.Enqueue(dep);
                    }
                }
            }
            return result.ToArray();
        }

        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            return Hash128.Parse((string)Bundle(assetBundleName)?.Attribute("hash") ?? "");
        }
    }

    public struct Hash128
    {
        string m_Hex;

        public static Hash128 Parse(string hashString) { return new Hash128 { m_Hex = hashString.ToLowerInvariant() }; }
        public override string ToString() { return m_Hex ?? ""; }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;

        public TextAsset() : this(new byte[0]) { }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

        public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    /// <summary>A blank image: pixels are kept but nothing draws into them.</summary>
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>
        /// Both do nothing here, while Unity's ReadPixels copies from the active render target and
        /// Apply uploads the pixels, so a capture encoded later stays blank.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        // A valid PNG of the blank (transparent) image.
        public byte[] EncodeToPNG()
        {
            MemoryStream raw = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[width * 4 + 1];
                for (int y = 0; y < height; y++) z.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            BigEndian(ihdr, 0, width);
            BigEndian(ihdr, 4, height);
            ihdr[8] = 8;
            ihdr[9] = 6;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void BigEndian(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            BigEndian(head, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in head.Skip(4).Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            byte[] tail = new byte[4];
            BigEndian(tail, 0, (int)~crc);
            s.Write(head, 0, 8);
            s.Write(data, 0, data.Length);
            s.Write(tail, 0, 4);
        }
    }

    public class Sprite : Object
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing and is done at once here; Unity's version unloads unreferenced assets,
        /// which can take several frames to finish.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1 }; }
    }
}
