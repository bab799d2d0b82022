// Stand-in for Unity's UnityEngine.GameObject: components, activation, hierarchy search, scene membership.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// An object in a scene: a Transform plus components. Creation puts it in the active scene (or the
    /// scene being built); Awake/OnEnable of its behaviours run when it is active.
    /// </summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        private bool activeSelfValue = true;

        /// <summary>The scene the object belongs to (the root's scene); null for a registered prefab.</summary>
        internal SceneData Scene;

        /// <summary>True while Awake/OnEnable are held back (scene or prefab being built, clone being copied).</summary>
        internal bool Held;

        /// <summary>True for a registered prefab: it never runs and no search finds it.</summary>
        internal bool IsAsset;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            var transformComponent = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transformComponent.Attach(this);
            Components.Add(transformComponent);
            EngineHost.RegisterGameObject(this);
            foreach (var type in components)
            {
                if (!typeof(Transform).IsAssignableFrom(type))
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform
        {
            get { return (Transform)Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return new Scene(Scene); }
        }

        /// <summary>
        /// Any string is accepted here. Unity throws when the tag is not defined in the project's
        /// tag list, both on set and in CompareTag.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is accepted here. Unity allows only layers 0 to 31 and reports an error for
        /// other values.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                var parent = transform.parent;
                return activeSelfValue && (parent == null || parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || IsDestroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            if (wasActive != activeInHierarchy)
            {
                EngineHost.RefreshHierarchy(this);
            }
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a component; [RequireComponent] types are added first (RectTransform replaces the Transform).
        /// </summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) == null)
                {
                    AddComponent(require.m_Type0);
                }
            }
            if (type == typeof(RectTransform))
            {
                if (!(transform is RectTransform))
                {
                    var rectTransform = new RectTransform();
                    rectTransform.Attach(this);
                    rectTransform.TakeOver(transform);
                    Components[0] = rectTransform;
                }
                return transform;
            }
            // Unity refuses a second Transform: it logs an error and returns null. Here
            // AddComponent(typeof(Transform)) creates another Transform and attaches it after the
            // first.
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            Components.Add(component);
            EngineHost.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var component in Components)
            {
                if (!component.IsDestroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return Components.Where(component => !component.IsDestroyed && component is T).Cast<T>().ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            return Components.Where(component => !component.IsDestroyed && type.IsInstanceOfType(component)).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            return GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        /// <summary>Depth first, this object first; inactive objects are skipped unless includeInactive.</summary>
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var found = new List<Component>();
            CollectInChildren(type, includeInactive, found);
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            found.AddRange(GetComponents(type));
            foreach (var child in transform.Children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        /// <summary>Finds an active object by name, or by a path of names separated by '/'.</summary>
        public static GameObject Find(string name)
        {
            string[] parts = name.Trim('/').Split('/');
            foreach (var gameObject in EngineHost.GameObjects.ToArray())
            {
                if (gameObject.name != parts[parts.Length - 1] || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                var current = gameObject.transform;
                bool matches = true;
                for (int i = parts.Length - 2; i >= 0 && matches; i--)
                {
                    current = current.parent;
                    matches = current != null && current.name == parts[i];
                }
                if (matches && (!name.StartsWith("/") || current.parent == null))
                {
                    return gameObject;
                }
            }
            return null;
        }
    }
}
