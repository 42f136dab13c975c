// Stand-in for UnityEngine.Resources (Unity's engine is not available here): Load finds a file under
// Resources/ beside the game by its path without extension, null where there is none. Text files
// load as TextAsset; a .prefab text file lists the components its GameObject carries, one per line,
// with child paths and values where it needs them (PrefabReader.cs); other art is an empty
// placeholder that loads as a blank object of its kind. What Load gives is an asset: Destroy leaves it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly Dictionary<string, Type> kinds = new Dictionary<string, Type>
        {
            { ".txt", typeof(TextAsset) }, { ".xml", typeof(TextAsset) }, { ".csv", typeof(TextAsset) },
            { ".bytes", typeof(TextAsset) }, { ".json", typeof(TextAsset) },
            { ".prefab", typeof(GameObject) }, { ".mesh", typeof(Mesh) }, { ".mat", typeof(Material) },
            { ".png", typeof(Texture2D) }, { ".wav", typeof(AudioClip) }
        };

        static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        internal static void Reset()
        {
            loaded.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? string.Empty);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            string baseName = Path.GetFileName(path);
            foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
            {
                Type kind;
                if (Path.GetFileNameWithoutExtension(file) != baseName || !kinds.TryGetValue(Path.GetExtension(file), out kind)
                    || !systemTypeInstance.IsAssignableFrom(kind))
                {
                    continue;
                }
                Object asset;
                if (!loaded.TryGetValue(file, out asset))
                {
                    asset = Create(file, kind);
                    asset.name = baseName;
                    asset.isAsset = true;
                    loaded[file] = asset;
                }
                return asset;
            }
            return null;
        }

        static Object Create(string file, Type kind)
        {
            if (kind == typeof(TextAsset))
            {
                return new TextAsset(File.ReadAllText(file), File.ReadAllBytes(file));
            }
            if (kind == typeof(GameObject))
            {
                return PrefabReader.Read(file);
            }
            return (Object)Activator.CreateInstance(kind);
        }

        // Every loaded object of the type, inactive ones and loaded assets included.
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            return Engine.Typed(Engine.LiveObjects(type, true).Concat(loaded.Values.Where(type.IsInstanceOfType)).ToList(), type);
        }

    }

    public class TextAsset : Object
    {
        public TextAsset()
        {
            text = string.Empty;
            bytes = new byte[0];
        }

        public TextAsset(string text)
        {
            this.text = text;
            bytes = System.Text.Encoding.UTF8.GetBytes(text);
        }

        internal TextAsset(string text, byte[] bytes)
        {
            this.text = text;
            this.bytes = bytes;
        }

        public string text { get; private set; }
        public byte[] bytes { get; private set; }

        public override string ToString()
        {
            return text;
        }
    }
}
