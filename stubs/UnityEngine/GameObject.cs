// Stand-in for the Unity engine: objects, components, the hierarchy and the lifecycle as Unity's player runs them.
// Written from the game's calls, not from Unity's sources; only what Jewel Block uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        /// <summary>Set by Destroy: a destroyed object compares equal to null, as in Unity.</summary>
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            // Unlike Unity, which copies every component with its serialized field values, the
            // clone gets fresh components of the same types, so fields set on the original, such
            // as an Image's sprite or a Text's text, start at their defaults.
            GameObject clone = Clone(original, original.name + "(Clone)");
            clone.transform.SetParent(parent);
            clone.SetActive(original.activeSelf);
            return clone;
        }

        // Built inactive so that no Awake runs before the whole tree is there.
        private static GameObject Clone(GameObject src, string name)
        {
            var go = new GameObject(name);
            go.activeSelf = false;
            go.transform.CopyFrom(src.transform);
            foreach (Component c in src.components)
            {
                if (!(c is Transform)) go.AddComponent(c.GetType());
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject childClone = Clone(child.gameObject, child.name);
                childClone.transform.SetParent(go.transform);
                childClone.activeSelf = child.gameObject.activeSelf;
            }
            return go;
        }

        /// <summary>
        /// Anything that is not a GameObject, such as a component, is ignored here, while Unity
        /// destroys it. Unity also puts destruction off until the end of the frame and sends
        /// OnDestroy; here the object is cut from its parent and reads as null at once, and
        /// OnDestroy is never sent.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                go.SetActive(false);
                go.transform.SetParent(null);
                go.MarkDestroyed();
            }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => o != null;

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            activeSelf = true;
            AttachComponent(new RectTransform());
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf { get; internal set; }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            activeSelf = value;
            RefreshActiveState();
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            AttachComponent(c);
            if (c is MonoBehaviour b) b.RefreshState(activeInHierarchy);
            return c;
        }

        private void AttachComponent(Component c)
        {
            c.gameObject = this;
            c.name = name;
            components.Add(c);
        }

        // Awake and OnEnable for what became active in the hierarchy, OnDisable for what stopped being so, children after parents.
        internal void RefreshActiveState()
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b) b.RefreshState(activeInHierarchy);
            }
            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.RefreshActiveState();
            }
        }

        internal void MarkDestroyed()
        {
            destroyed = true;
            foreach (Component c in components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour b) MonoBehaviour.all.Remove(b);
            }
            foreach (Transform child in transform.children) child.gameObject.MarkDestroyed();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float resumeTime;
        internal int resumeFrame;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Every awakened, not destroyed behaviour, in the order they woke.</summary>
        internal static readonly List<MonoBehaviour> all = new List<MonoBehaviour>();

        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        private bool awoken;
        internal bool isEnabled;
        private bool started;
        private readonly List<Coroutine> coroutines = new List<Coroutine>();
        private readonly List<(string name, float due, float rate)> invokes = new List<(string, float, float)>();

        internal void RefreshState(bool active)
        {
            if (active && !awoken)
            {
                awoken = true;
                all.Add(this);
                Send("Awake");
            }
            if (active && !isEnabled && gameObject.activeInHierarchy)
            {
                isEnabled = true;
                Send("OnEnable");
            }
            else if (!active && isEnabled)
            {
                isEnabled = false;
                coroutines.Clear();
                Send("OnDisable");
            }
        }

        // Calls a message such as Update, or an Invoke target, by name, public or not, as Unity does.
        private void Send(string methodName)
        {
            Type type = GetType();
            if (!methods.TryGetValue((type, methodName), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                methods[(type, methodName)] = method;
            }
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        private void Advance(Coroutine coroutine)
        {
            if (!coroutine.routine.MoveNext())
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeFrame = Time.frameCount + 1;
            // Any yielded value other than WaitForSeconds, including a nested IEnumerator or
            // Coroutine, waits only one frame. In Unity, yielding another coroutine waits until
            // that coroutine has finished.
            coroutine.resumeTime = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }

        public void Invoke(string methodName, float time) => invokes.Add((methodName, Time.time + time, 0));

        public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((methodName, Time.time + time, repeatRate));

        // One frame of Unity's player loop: Start, Update, coroutines, then Invoke.
        internal static void RunFrame()
        {
            MonoBehaviour[] behaviours = all.ToArray();
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.isEnabled && !b.started)
                {
                    b.started = true;
                    b.Send("Start");
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.isEnabled) b.Send("Update");
            }
            foreach (MonoBehaviour b in behaviours)
            {
                foreach (Coroutine c in b.coroutines.ToArray())
                {
                    if (b.isEnabled && b.coroutines.Contains(c) && Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime) b.Advance(c);
                }
            }
            foreach (MonoBehaviour b in behaviours)
            {
                for (int i = 0; b.isEnabled && i < b.invokes.Count; i++)
                {
                    var (methodName, due, rate) = b.invokes[i];
                    if (Time.time < due) continue;
                    if (rate > 0) b.invokes[i] = (methodName, Time.time + rate, rate);
                    else b.invokes.RemoveAt(i--);
                    b.Send(methodName);
                }
            }
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        public static int frameCount { get; private set; }

        /// <summary>Not Unity's: the host's frame step. Advances the clock by deltaTime and runs one frame.</summary>
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            time += deltaTime;
            frameCount++;
            MonoBehaviour.RunFrame();
        }
    }
}
