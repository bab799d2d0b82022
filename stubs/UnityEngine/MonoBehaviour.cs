// Stand-in for Unity's UnityEngine.MonoBehaviour: lifecycle messages found by reflection, and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// A scripted component. The engine calls its private Awake, OnEnable, Start, Update, LateUpdate, OnGUI,
    /// OnDisable, OnDestroy, OnApplicationPause(bool) and OnApplicationQuit in Unity's order.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool EnableCalled;
        internal bool Started;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        internal LifecycleMethods Methods
        {
            get { return LifecycleMethods.For(GetType()); }
        }

        internal override void OnEnabledChanged()
        {
            EngineHost.RefreshBehaviour(this);
        }

        /// <summary>Runs the routine to its first yield now, then resumes it each frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (IsDestroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Coroutines.Add(coroutine);
            EngineHost.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in Coroutines.ToArray())
            {
                coroutine.Stop();
            }
        }
    }

    /// <summary>The lifecycle methods a MonoBehaviour type declares (any visibility, base types included), cached per type.</summary>
    internal sealed class LifecycleMethods
    {
        private static readonly Dictionary<Type, LifecycleMethods> Cache = new Dictionary<Type, LifecycleMethods>();

        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit;

        public static LifecycleMethods For(Type type)
        {
            LifecycleMethods methods;
            if (!Cache.TryGetValue(type, out methods))
            {
                methods = new LifecycleMethods
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnGUI = Find(type, "OnGUI"),
                    OnDisable = Find(type, "OnDisable"),
                    OnDestroy = Find(type, "OnDestroy"),
                    OnApplicationPause = Find(type, "OnApplicationPause", typeof(bool)),
                    OnApplicationQuit = Find(type, "OnApplicationQuit"),
                };
                Cache[type] = methods;
            }
            return methods;
        }

        private static MethodInfo Find(Type type, string name, params Type[] parameters)
        {
            const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
            {
                var method = current.GetMethod(name, Flags, null, parameters, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>Calls a message; an exception is logged, as Unity does, and the engine goes on.</summary>
        public static object Call(MonoBehaviour target, MethodInfo method, params object[] arguments)
        {
            if (method == null)
            {
                return null;
            }
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException ?? exception);
                return null;
            }
        }
    }
}
