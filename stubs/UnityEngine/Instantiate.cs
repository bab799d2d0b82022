// Stand-in for Unity's Object.Instantiate: deep clone of a GameObject hierarchy with Unity's serialized-field rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Clones objects as Unity does: every GameObject and component of the hierarchy, the serialized fields
    /// (public or [SerializeField], not static, readonly or [NonSerialized]; nested [Serializable] objects, arrays
    /// and lists deep-copied). References to objects inside the cloned hierarchy point to their clones, others are
    /// kept. Engine and stand-in components (types of this assembly) copy all their fields, as their whole state is
    /// serialized in Unity; delegates and non-serializable objects are never copied.
    /// </summary>
    internal static class Cloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceObject = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceObject == null)
            {
                var copy = (Object)Create(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            return EngineHost.Hold(() =>
            {
                var map = new Dictionary<Object, Object>();
                GameObject clone = CloneHierarchy(sourceObject, map);
                clone.name = sourceObject.name + "(Clone)";
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component component && !(component is Transform))
                    {
                        CopyFields(component, pair.Value, map);
                        if (component is Behaviour behaviour)
                        {
                            ((Behaviour)pair.Value).enabled = behaviour.enabled;
                        }
                    }
                }
                if (parent != null)
                {
                    clone.transform.SetParent(parent, worldPositionStays);
                }
                if (position.HasValue)
                {
                    clone.transform.position = position.Value;
                    clone.transform.rotation = rotation.Value;
                }
                return map[original];
            });
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            clone.tag = source.tag;
            clone.layer = source.layer;
            map[source] = clone;
            map[source.transform] = clone.transform;
            CopyTransform(source.transform, clone.transform);
            foreach (var component in source.Components.Skip(1))
            {
                var copy = (Component)Create(component.GetType());
                copy.Attach(clone);
                clone.Components.Add(copy);
                if (copy is MonoBehaviour behaviour)
                {
                    EngineHost.Behaviours.Add(behaviour);
                }
                map[component] = copy;
            }
            foreach (var child in source.transform.Children)
            {
                var childClone = CloneHierarchy(child.gameObject, map);
                childClone.transform.SetParent(clone.transform, false);
            }
            if (!source.activeSelf)
            {
                clone.SetActive(false);
            }
            return clone;
        }

        private static void CopyTransform(Transform source, Transform target)
        {
            if (source is RectTransform sourceRect && target is RectTransform targetRect)
            {
                targetRect.anchorMin = sourceRect.anchorMin;
                targetRect.anchorMax = sourceRect.anchorMax;
                targetRect.pivot = sourceRect.pivot;
                targetRect.sizeDelta = sourceRect.sizeDelta;
                targetRect.anchoredPosition3D = sourceRect.anchoredPosition3D;
            }
            else
            {
                target.localPosition = source.localPosition;
            }
            target.localRotation = source.localRotation;
            target.localScale = source.localScale;
        }

        private static object Create(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>The fields of type and its bases (down to the engine's base classes) that a clone copies.</summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            FieldInfo[] fields;
            if (FieldCache.TryGetValue(type, out fields))
            {
                return fields;
            }
            var list = new List<FieldInfo>();
            for (var current = type; current != null && current != typeof(object) && current != typeof(Object)
                && current != typeof(Component) && current != typeof(Behaviour) && current != typeof(MonoBehaviour)
                && current != typeof(ScriptableObject); current = current.BaseType)
            {
                bool engineType = current.Assembly == typeof(Object).Assembly;
                foreach (var field in current.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool visible = engineType || field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                    if (visible && !field.IsDefined(typeof(NonSerializedAttribute), false) && (engineType || !field.IsInitOnly) && IsSerializable(field.FieldType))
                    {
                        list.Add(field);
                    }
                }
            }
            fields = list.ToArray();
            FieldCache[type] = fields;
            return fields;
        }

        /// <summary>
        /// The kinds of values Unity serializes: primitives, strings, enums, engine objects and structs, [Serializable]
        /// types outside the .NET library (so not object, DateTime or BigInteger), arrays and lists of them.
        /// </summary>
        internal static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                return type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0]);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract
                || type.Namespace == "System" || (type.Namespace ?? "").StartsWith("System."))
            {
                return false;
            }
            return type.IsDefined(typeof(SerializableAttribute), false) || (type.IsValueType && type.Namespace == "UnityEngine");
        }

        private static void CopyFields(object source, object target, Dictionary<Object, Object> map)
        {
            foreach (var field in SerializedFields(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null string, array, list or [Serializable] object stays null in the clone here.
            // Unity's Instantiate goes through its serializer, which turns such fields into an
            // empty string, an empty array or list, or a default object.
            if (value == null)
            {
                return null;
            }
            if (value is Object engineObject)
            {
                Object mapped;
                return map.TryGetValue(engineObject, out mapped) ? mapped : engineObject;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || value is decimal || (type.IsValueType && type.Namespace == "UnityEngine"))
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            var result = type.IsValueType ? value : Create(type);
            CopyFields(value, result, map);
            return result;
        }
    }
}
