/*
 * Base class that gives each subclass one shared instance that survives scene loads. The first
 * object to run Awake becomes the instance, and any later one destroys its own GameObject.
 * Instance searches the scene when no instance has been set yet.
 */
using UnityEngine;

namespace TelvaBex
{
    public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        #region  static
        static public T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)FindObjectOfType(typeof(T));
                }

                return instance;
            }
        }

        static public bool IsNullInstance
        {
            get
            {
                return instance == null;
            }
        }

        #region
        /// <summary>
        /// Static per closed generic type, so each subclass T keeps its own instance.
        /// </summary>
        protected static T instance;
        #endregion
        #endregion

        protected virtual void Awake()
        {
            // 他のGameObjectにアタッチされているか調べる
            // アタッチされている場合は破棄する。

            if (instance != null)
            {
                T temp = this as T;

                if (instance != temp)
                {
                    Destroy(this.gameObject);
                    return;
                }
            }
            instance = this as T;
            DontDestroyOnLoad(gameObject);
        }
    }

}
