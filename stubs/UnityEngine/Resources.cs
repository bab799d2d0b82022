// Stand-in for Unity's UnityEngine.Resources: registered prefabs, JSON data assets, text assets and blank placeholders from Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Resources.LoadAsync's request; the asset is loaded at once, so it is done when returned.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>
    /// Loads from the prefabs the host registered (EngineHost.RegisterPrefab) and from EngineHost.ResourcesRoot:
    /// &lt;path&gt;.json into a ScriptableObject type (JsonUtility's field rules; see Json.Overwrite for object fields),
    /// &lt;path&gt;.txt or .json as a TextAsset, and an empty &lt;path&gt;.placeholder as a blank asset of the asked type
    /// (sprites, textures, sounds...; an untyped load makes an AudioClip unless the file's first line names another
    /// UnityEngine type), named after the path's last part. A missing resource is null. Loaded assets are shared.
    /// </summary>
    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

        internal static void ClearCache()
        {
            cache.Clear();
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type type)
        {
            GameObject prefab;
            if (Prefabs.TryGetValue(path, out prefab))
            {
                return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : type.IsInstanceOfType(prefab) ? prefab : null;
            }
            string key = type.FullName + ":" + path;
            Object cached;
            if (cache.TryGetValue(key, out cached) && cached)
            {
                return cached;
            }
            Object loaded = LoadFile(path, type);
            if (loaded != null)
            {
                cache[key] = loaded;
            }
            return loaded;
        }

        private static Object LoadFile(string path, Type type)
        {
            string file = Path.Combine(EngineHost.ResourcesRoot, path);
            string name = Path.GetFileName(path);
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
            {
                var asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                Json.Overwrite(File.ReadAllText(file + ".json"), asset, true);
                return asset;
            }
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                foreach (var extension in new[] { ".txt", ".json" })
                {
                    if (File.Exists(file + extension))
                    {
                        return new TextAsset(File.ReadAllText(file + extension)) { name = name };
                    }
                }
            }
            if (File.Exists(file + ".placeholder") && !typeof(GameObject).IsAssignableFrom(type)
                && !typeof(Component).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type))
            {
                Type placeholderType = type;
                if (type == typeof(Object))
                {
                    string named = File.ReadLines(file + ".placeholder").FirstOrDefault()?.Trim();
                    placeholderType = (string.IsNullOrEmpty(named) ? null : typeof(Object).Assembly.GetType("UnityEngine." + named)) ?? typeof(AudioClip);
                }
                return Placeholder(placeholderType, name);
            }
            return null;
        }

        /// <summary>A blank asset of the type with the name (art and sound stand-ins hold no data).</summary>
        internal static Object Placeholder(Type type, string name)
        {
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>An object field of a data asset: "" is null; a path for prefabs, components and data; else a placeholder name.</summary>
        internal static Object Resolve(string value, Type type)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return Load(value, type);
            }
            return Placeholder(type == typeof(Object) ? typeof(AudioClip) : type, value);
        }

        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest { asset = Load(path) };
            request.Complete();
            return request;
        }

        /// <summary>Forgets the asset, so the next load reads it again.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (var key in cache.Where(pair => pair.Value == assetToUnload).Select(pair => pair.Key).ToArray())
            {
                cache.Remove(key);
            }
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
