// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour and coroutines). Unity itself cannot be had here; this plain
// version holds only what the project's scripts call, so that their own code runs. Frames are
// stepped by UnityStandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        private string _name;

        public virtual string name { get { return _name; } set { _name = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other) { return other is Object o ? this == o : other is null && destroyed; }

        public override int GetHashCode() { return base.GetHashCode(); }

        public override string ToString() { return name; }

        public static void Destroy(Object obj)
        {
            // Destruction happens at once here, OnDestroy included, whereas Unity destroys objects
            // at the end of the current frame, so code after Destroy here already sees the object
            // as null.
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
            else if (!(obj is null)) obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of any object's hierarchy, while Unity's DontDestroyOnLoad works only
            // on root objects and warns for others.
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.all.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    if (c is T t) return t;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        private bool _activeSelf = true;

        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            all.Add(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (component is Behaviour behaviour && activeInHierarchy) behaviour.Activate();
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t) return t;
            }
            return default(T);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>(components.OfType<T>());
            foreach (Transform child in transform.children) found.AddRange(child.gameObject.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) return;
            var before = SelfAndDescendants().Where(g => g.activeInHierarchy).ToList();
            _activeSelf = value;
            foreach (GameObject g in SelfAndDescendants())
            {
                bool was = before.Contains(g);
                if (was == g.activeInHierarchy) continue;
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                {
                    if (g.activeInHierarchy) b.Activate();
                    else b.Deactivate();
                }
            }
        }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in transform.children.ToList())
            {
                foreach (GameObject g in child.gameObject.SelfAndDescendants()) yield return g;
            }
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour b in components.OfType<MonoBehaviour>().ToList())
            {
                MethodInfo method = Lifecycle.Find(b.GetType(), methodName, value == null ? 0 : 1);
                // A component with no matching method is passed over silently; Unity's SendMessage
                // logs an error by default when nothing receives it.
                if (method != null) method.Invoke(b, value == null ? null : new[] { value });
            }
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only; Unity's GameObject.Find also takes a path with slashes.
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Behaviour b && activeInHierarchy) Lifecycle.Guard(b.Deactivate);
            if (c is MonoBehaviour m && m.awoken) Lifecycle.Guard(() => Lifecycle.Call(m, "OnDestroy"));
            components.Remove(c);
            c.destroyed = true;
        }

        /// <summary>As in Unity, the whole hierarchy is disabled first, then each behaviour hears OnDestroy.</summary>
        internal void DestroyNow()
        {
            if (destroyed) return;
            List<GameObject> hierarchy = SelfAndDescendants().ToList();
            foreach (GameObject g in hierarchy.Where(g => g.activeInHierarchy))
            {
                foreach (Behaviour b in g.components.OfType<Behaviour>()) Lifecycle.Guard(b.Deactivate);
            }
            foreach (GameObject g in hierarchy)
            {
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().Where(m => m.awoken))
                    Lifecycle.Guard(() => Lifecycle.Call(m, "OnDestroy"));
            }
            transform.SetParent(null);
            foreach (GameObject g in hierarchy)
            {
                foreach (Component c in g.components) c.destroyed = true;
                g.destroyed = true;
                all.Remove(g);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Vector3 up { get { return Vector3.up; } }

        public Vector3 position
        {
            // Adds the parent's position only; the parent rotation and scale that Unity applies
            // are ignored here.
            get { return _parent == null ? localPosition : _parent.position + localPosition; }
            set { localPosition = _parent == null ? value : value - _parent.position; }
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Transform GetChild(int index) { return children[index]; }

        /// <summary>
        /// Looks only at direct children by exact name; Unity's Transform.Find also follows a path
        /// such as a/b.
        /// </summary>
        public Transform Find(string name) { return children.FirstOrDefault(c => c.name == name); }

        /// <summary>
        /// Empty here: nothing moves or turns, unlike Unity's RotateAround.
        /// </summary>
        public void RotateAround(Vector3 point, Vector3 axis, float angle) { }

        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (awoken && gameObject.activeInHierarchy) Lifecycle.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Lifecycle.Call(this, "Awake");
            }
            if (_enabled && gameObject.activeInHierarchy) Lifecycle.Call(this, "OnEnable");
        }

        internal void Deactivate()
        {
            if (_enabled && awoken) Lifecycle.Call(this, "OnDisable");
            if (this is MonoBehaviour m) m.StopAllCoroutines();
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Tick();
            return coroutine;
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = Lifecycle.Find(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine coroutine) { coroutine?.Stop(); }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this).ToList()) c.Stop();
        }
    }

    public class YieldInstruction { }

    /// <summary>Runs a coroutine's iterator, nested iterators first, one step per frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private object waitingOn;
        private float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            Engine.coroutines.Remove(this);
        }

        private bool StillWaiting()
        {
            switch (waitingOn)
            {
                case WaitForSeconds _: return Time.time < resumeAt;
                case CustomYieldInstruction c: return c.keepWaiting;
                case Coroutine c: return !c.done;
                case AsyncOperation op: return !op.isDone;
                default: return false;
            }
        }

        internal void Tick()
        {
            if (done) return;
            if (owner == null) { Stop(); return; }
            if (StillWaiting()) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                if (!StillWaiting()) waitingOn = null;
                return;
            }
            Stop();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    /// <summary>Waits in real time; the wait starts at the first check and restarts after it ends.</summary>
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private float until = -1;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.realtimeSinceStartup + seconds;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() { until = -1; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    /// <summary>Finds and calls lifecycle and message methods by name, private ones included.</summary>
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters)
        {
            if (cache.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
                if (found != null) break;
            }
            return cache[(type, name, parameters)] = found;
        }

        /// <summary>As Unity does, an exception in one behaviour is logged and the frame goes on.</summary>
        internal static void Guard(Action call)
        {
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Calls the message with no parameter or, where it is declared with one, with argument.</summary>
        internal static void Call(Behaviour target, string name, object argument = null)
        {
            MethodInfo method = Find(target.GetType(), name, 0);
            object[] arguments = null;
            if (method == null && argument != null && (method = Find(target.GetType(), name, 1)) != null) arguments = new[] { argument };
            if (method == null) return;
            try
            {
                object result = method.Invoke(target, arguments);
                if (result is IEnumerator routine && target is MonoBehaviour m) m.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }
    }
}
