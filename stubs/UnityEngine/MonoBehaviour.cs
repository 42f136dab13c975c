// Stand-in for UnityEngine.MonoBehaviour (Unity's engine is not available here): the message
// methods are found by name by reflection on the component's own type, as Unity does; coroutines
// run on the frame loop that Engine drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        bool onEnableCalled;

        // Game classes that override these on a plain MonoBehaviour need them declared here; the
        // engine calls the game's own method, never these empty ones.
        public virtual void Awake()
        {
        }

        public virtual void Start()
        {
        }

        public virtual void Update()
        {
        }

        public virtual void OnEnable()
        {
        }

        public virtual void Main()
        {
        }

        public virtual void Reset()
        {
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        internal void AwakeAndEnable()
        {
            if (!awoken)
            {
                awoken = true;
                Messages.Call(this, "Awake");
            }
            if (enabledFlag && !destroyed && go.activeInHierarchy)
            {
                Enabled();
            }
        }

        internal void Enabled()
        {
            if (!onEnableCalled)
            {
                onEnableCalled = true;
                Messages.Call(this, "OnEnable");
            }
        }

        internal void Disabled()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                Messages.Call(this, "OnDisable");
            }
        }

        internal void CallStart()
        {
            started = true;
            object result = Messages.Call(this, "Start");
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
        }

        internal override void Destroyed()
        {
            if (awoken && !destroyed)
            {
                Messages.Call(this, "OnDestroy");
            }
            Engine.StopCoroutines(this);
            base.Destroyed();
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Engine.StartCoroutine(this, routine);
        }

    }

    // Finds and calls message methods by name, on the component's own type and its game base
    // classes (the empty virtual ones above are not receivers).
    static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        // argCount 1: a one-parameter method is preferred, else a parameterless one; 0: parameterless.
        public static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            MethodInfo found;
            if (cache.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                MethodInfo[] methods = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToArray();
                found = methods.FirstOrDefault(m => m.GetParameters().Length == argCount)
                    ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0)
                    ?? methods.FirstOrDefault();
                if (found != null)
                {
                    break;
                }
            }
            cache[key] = found;
            return found;
        }

        public static object Call(MonoBehaviour target, string name)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            if (method == null)
            {
                return null;
            }
            return Invoke(target, method, null, false);
        }

        // Delivers a message to every MonoBehaviour on the object; true when one had the method.
        // A receiver that returns an IEnumerator is started as a coroutine, as Unity does.
        public static bool Send(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.destroyed)
                {
                    continue;
                }
                MethodInfo method = Find(mb.GetType(), name, 1);
                if (method == null)
                {
                    continue;
                }
                received = true;
                IEnumerator routine = Invoke(mb, method, value, true) as IEnumerator;
                if (routine != null)
                {
                    mb.StartCoroutine(routine);
                }
            }
            return received;
        }

        static object Invoke(MonoBehaviour target, MethodInfo method, object value, bool withValue)
        {
            object[] args = null;
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length == 1)
            {
                Type p = parameters[0].ParameterType;
                if (value == null && p.IsValueType)
                {
                    if (!withValue)
                    {
                        // Lifecycle messages with one parameter (OnLevelWasLoaded) get the default.
                        value = Activator.CreateInstance(p);
                    }
                    else
                    {
                        Debug.LogError("Failed to call function " + method.Name + " of class " + target.GetType().Name
                            + "\nCalling function " + method.Name + " with no parameters but the function requires 1.");
                        return null;
                    }
                }
                if (value != null && !p.IsInstanceOfType(value))
                {
                    try
                    {
                        value = Convert.ChangeType(value, p);
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Failed to call function " + method.Name + " of class " + target.GetType().Name
                            + "\nCalling function " + method.Name + " with the wrong type of parameter.");
                        return null;
                    }
                }
                args = new object[] { value };
            }
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        public static void CallWith(MonoBehaviour target, string name, object value)
        {
            MethodInfo method = Find(target.GetType(), name, 1);
            if (method != null)
            {
                Invoke(target, method, value, false);
            }
        }
    }
}
