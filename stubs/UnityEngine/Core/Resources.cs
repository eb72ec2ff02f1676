// Stand-in for UnityEngine.Resources (engine host, not rebuilt): a file in the build's Resources
// folder loads as a TextAsset; anything else is missing art and loads as a blank placeholder of the
// asked type (a prefab is a blank object outside the scene), the same object for the same path.
using System;
using System.Collections.Generic;
using System.IO;
using Stubs;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        static Resources() { Engine.OnReset += cache.Clear; }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object Load(string path, Type type)
        {
            string key = type.Name + ":" + path;
            Object asset;
            if (cache.TryGetValue(key, out asset) && asset != null)
                return asset;
            string name = Path.GetFileName(path);
            string file = Find(path);
            if (file != null && type.IsAssignableFrom(typeof(TextAsset)))
                asset = new TextAsset(File.ReadAllText(file)) { name = name };
            else if (type == typeof(Object) || type == typeof(GameObject))
                asset = Engine.BlankAsset(name);
            else if (!type.IsAbstract && typeof(Object).IsAssignableFrom(type))
            {
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            cache[key] = asset;
            return asset;
        }

        static string Find(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(folder))
                return null;
            string[] files = Directory.GetFiles(folder, Path.GetFileName(path) + ".*");
            return files.Length > 0 ? files[0] : null;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }

        public TextAsset(string text) { this.text = text; }

        public string text { get; private set; }
    }
}
