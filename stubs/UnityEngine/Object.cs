// Stand-in for Unity's UnityEngine.Object: names, instance ids, Unity's "destroyed equals null", Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null, as in Unity.
    /// </summary>
    public class Object
    {
        private static int lastInstanceId;
        private readonly int instanceId = --lastInstanceId;
        private string objectName = "";

        /// <summary>True once the object has been destroyed.</summary>
        internal bool IsDestroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName()
        {
            return objectName;
        }

        internal virtual void SetName(string value)
        {
            objectName = value ?? "";
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return IsDestroyed ? "null" : name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            var otherObject = other as Object;
            if (other != null && otherObject == null)
            {
                return false;
            }
            return this == otherObject;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        private static bool IsNull(Object target)
        {
            return ReferenceEquals(target, null) || target.IsDestroyed;
        }

        public static bool operator ==(Object left, Object right)
        {
            bool leftNull = IsNull(left);
            bool rightNull = IsNull(right);
            if (leftNull || rightNull)
            {
                return leftNull && rightNull;
            }
            return ReferenceEquals(left, right);
        }

        public static bool operator !=(Object left, Object right)
        {
            return !(left == right);
        }

        public static implicit operator bool(Object target)
        {
            return !IsNull(target);
        }

        /// <summary>Destroys the object at the end of the frame, or after delay seconds of scaled time.</summary>
        public static void Destroy(Object target, float delay = 0f)
        {
            if (!IsNull(target))
            {
                EngineHost.ScheduleDestroy(target, delay);
            }
        }

        /// <summary>
        /// allowDestroyingAssets is ignored in this stub; Unity refuses to destroy an asset unless
        /// it is true.
        /// </summary>
        public static void DestroyImmediate(Object target, bool allowDestroyingAssets = false)
        {
            if (!IsNull(target))
            {
                EngineHost.DestroyNow(target);
            }
        }

        /// <summary>Moves the root of the target's hierarchy into the scene that survives scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (gameObject != null)
            {
                SceneManagement.SceneManager.MoveToDontDestroyOnLoad(gameObject.transform.root.gameObject);
            }
        }

        public static Object FindObjectOfType(Type type)
        {
            return FindObjectsOfType(type).FirstOrDefault();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>Finds the objects of a type on active GameObjects in the loaded scenes.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var gameObject in EngineHost.GameObjects.ToArray())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(gameObject))
                {
                    found.Add(gameObject);
                }
                foreach (var component in gameObject.Components)
                {
                    if (type.IsInstanceOfType(component) && !component.IsDestroyed)
                    {
                        found.Add(component);
                    }
                }
            }
            return found.ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, false, null, null);
        }
    }
}
