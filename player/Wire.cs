using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PandaInu.Player
{
    /// <summary>
    /// The engine's part of loading a scene or prefab: makes objects and sets serialized fields by name.
    /// Fill gives every serialized reference that a builder left empty what a scene would hold for it: a
    /// child object named after the field with the field's component, a data asset from Resources, or a
    /// blank placeholder asset; strings, arrays, lists and serializable classes are never null, as Unity
    /// deserializes them.
    /// </summary>
    public static class Wire
    {
        private const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>The roots made since the last BeginScene, searched for the scene's own behaviours.</summary>
        private static readonly List<GameObject> sceneRoots = new List<GameObject>();

        /// <summary>Starts a new scene or prefab: references to game behaviours are looked up among its objects only.</summary>
        public static void BeginScene()
        {
            sceneRoots.Clear();
        }

        /// <summary>A new object with a RectTransform under parent (a root of the current scene when parent is null).</summary>
        public static GameObject Make(string name, Transform parent = null, params Type[] components)
        {
            var gameObject = new GameObject(name, typeof(RectTransform));
            if (parent != null)
            {
                gameObject.transform.SetParent(parent, false);
            }
            else
            {
                sceneRoots.Add(gameObject);
            }
            foreach (var type in components)
            {
                gameObject.AddComponent(type);
            }
            return gameObject;
        }

        /// <summary>A new object named name with component T under parent; returns the component.</summary>
        public static T Make<T>(string name, Transform parent = null) where T : Component
        {
            var gameObject = Make(name, parent);
            return gameObject.GetComponent<T>() ?? gameObject.AddComponent<T>();
        }

        /// <summary>count children of parent named prefix1..prefixN, each with component T.</summary>
        public static T[] Many<T>(string prefix, Transform parent, int count) where T : Component
        {
            return Enumerable.Range(1, count).Select(index => Make<T>(prefix + index, parent)).ToArray();
        }

        /// <summary>Sets the serialized field name of target (searched through the base classes).</summary>
        public static T Set<T>(T target, string name, object value)
        {
            FieldInfo field = FindField(target.GetType(), name);
            if (field == null)
            {
                throw new ArgumentException(target.GetType().Name + " has no field " + name);
            }
            field.SetValue(target, value);
            return target;
        }

        /// <summary>Sets several fields: name, value, name, value...</summary>
        public static T Set<T>(T target, params object[] namesAndValues)
        {
            for (int index = 0; index + 1 < namesAndValues.Length; index += 2)
            {
                Set(target, (string)namesAndValues[index], namesAndValues[index + 1]);
            }
            return target;
        }

        /// <summary>Reads a field by name (searched through the base classes).</summary>
        public static object Get(object target, string name)
        {
            return FindField(target.GetType(), name)?.GetValue(target);
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (; type != null; type = type.BaseType)
            {
                var field = type.GetField(name, InstanceFields);
                if (field != null)
                {
                    return field;
                }
            }
            return null;
        }

        /// <summary>Fills the empty serialized fields of every component under each root (and of what that adds).</summary>
        public static void Fill(params GameObject[] roots)
        {
            var done = new HashSet<Component>();
            bool added = true;
            while (added)
            {
                added = false;
                foreach (var root in roots)
                {
                    foreach (var component in root.GetComponentsInChildren<Component>(true))
                    {
                        if (done.Add(component))
                        {
                            FillComponent(component);
                            added = true;
                        }
                    }
                }
            }
        }

        /// <summary>Fills the current scene's roots.</summary>
        public static void FillScene()
        {
            Fill(sceneRoots.ToArray());
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
            {
                foreach (var field in type.GetFields(InstanceFields))
                {
                    bool serialized = field.IsPublic ? field.GetCustomAttribute<NonSerializedAttribute>() == null : field.GetCustomAttribute<SerializeField>() != null;
                    if (serialized && !field.IsInitOnly && !field.IsLiteral)
                    {
                        yield return field;
                    }
                }
            }
        }

        private static void FillComponent(Component component)
        {
            FillFields(component, component, 0);
        }

        /// <summary>Fills the empty serialized fields of target (a component, or a serializable object it holds).</summary>
        private static void FillFields(Component owner, object target, int depth)
        {
            foreach (var field in SerializedFields(target.GetType()))
            {
                object current = field.GetValue(target);
                if (current == null || (current is Object unityObject && !unityObject))
                {
                    current = ValueFor(owner, field);
                    if (current != null)
                    {
                        field.SetValue(target, current);
                    }
                }
                if (current != null && depth < 3 && !(current is Object) && !(current is IEnumerable) && current.GetType().IsClass
                    && current.GetType().GetCustomAttribute<SerializableAttribute>() != null)
                {
                    FillFields(owner, current, depth + 1);
                }
            }
        }

        private static object ValueFor(Component owner, FieldInfo field)
        {
            Type type = field.FieldType;
            if (type == typeof(string))
            {
                return string.Empty;
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(GameObject))
            {
                return Make(field.Name, owner.transform);
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (field.Name == "animationTarget")
                {
                    return owner.transform;
                }
                return Make(field.Name, owner.transform).transform;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == typeof(TelvaBex.GameStarter).Assembly && type.Name != "ExpansionButton")
                {
                    var existing = sceneRoots.Where(root => root).Select(root => root.GetComponentInChildren(type, true)).FirstOrDefault(found => found != null);
                    if (existing != null)
                    {
                        return existing;
                    }
                }
                Type concrete = type == typeof(TMP_Text) ? typeof(TextMeshProUGUI) : type == typeof(Graphic) ? typeof(Image) : type == typeof(Collider2D) ? typeof(BoxCollider2D) : type;
                var child = Make(field.Name, owner.transform);
                return child.GetComponent(concrete) ?? child.AddComponent(concrete);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string path = type.Name == "GameDataStorage" ? "GameData/GameDataStorage" : "Data/" + type.Name;
                return Resources.Load(path, type);
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                var asset = (Object)Activator.CreateInstance(type);
                asset.name = field.Name;
                return asset;
            }
            if (type.IsClass && type.GetCustomAttribute<SerializableAttribute>() != null)
            {
                return type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(AnimationCurve))
            {
                return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            }
            return null;
        }
    }
}
