/*
 * Static helpers for finding objects. One runs a depth-first search of a transform hierarchy by
 * name. The others find a GameObject by a given name, or by the component type's name, and return
 * a component on it or its children, or null when the object is not found.
 */
using UnityEngine;

namespace TelvaBex
{
    public class Utility
    {
        /// <summary>
        /// Childからターゲットになる名前のゲームオブジェクトを再帰的に捜索して返す。見つからなかったらnullを返す
        /// </summary>
        public static Transform FindDeepChild(Transform parent, string name, bool includeParent)
        {
            if (includeParent && parent.name == name)
            {
                return parent;
            }

            // Depth-first in child order: each child is checked, then its whole subtree, before
            // the next sibling, so the first match in that order wins.
            foreach (Transform child in parent)
            {
                if (child.name == name)
                {
                    return child;
                }
                var ret = FindDeepChild(child, name, includeParent);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }

        public static T FindComponent<T>(string name) where T : Component
        {
            // GameObject.Find only returns active objects, so an inactive target yields null here.
            var go = GameObject.Find(name);
            if (go == null)
            {
                return default(T);
            }

            return go.GetComponent<T>();
        }
        public static T FindComponent<T>() where T : Component
        {
            // Looks for a GameObject named exactly like the type, e.g. an object called Camera for
            // FindComponent<Camera>().
            var go = GameObject.Find(typeof(T).Name);
            if (go == null)
            {
                return default(T);
            }

            return go.GetComponent<T>();
        }

        public static T FindComponentInChildren<T>(string name, bool includeInactive = false) where T : Component
        {
            var go = GameObject.Find(name);
            if (go == null)
            {
                return default(T);
            }

            return go.GetComponentInChildren<T>(includeInactive);
        }
        public static T FindComponentInChildren<T>(bool includeInactive = false) where T : Component
        {
            var go = GameObject.Find(typeof(T).Name);
            if (go == null)
            {
                return default(T);
            }

            return go.GetComponentInChildren<T>(includeInactive);
        }
    }
}
