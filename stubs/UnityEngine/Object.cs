// Stand-in for the Unity engine, written for this project from how its scripts call it: objects,
// game objects, their components and their life cycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name;
        [NonSerialized]
        internal bool Destroyed;

        public virtual string name
        {
            get { return _name; }
            set { _name = value; }
        }

        // A destroyed object compares equal to null, as in the engine.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.Destroyed, bNull = ReferenceEquals(b, null) || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && Destroyed); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>
        /// Clones a game object (or the object of a component) with its children, and brings the
        /// clone to life.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            // Only a game object or a component can be cloned here. Any other Object fails this
            // cast with an InvalidCastException, while Unity also clones other objects, such as a
            // ScriptableObject.
            var source = original as GameObject ?? ((Component)original).gameObject;
            var copy = Cloner.Clone(source);
            copy.name = source.name + "(Clone)";
            Scene.Add(copy);
            copy.Activate();
            // GetComponent returns the clone's first component of that type. With several such
            // components on the object, this may not be the copy of the one passed in, which is
            // what Unity returns.
            return original is Component ? copy.GetComponent(original.GetType()) : (Object)copy;
        }

        /// <summary>
        /// Destroyed at the end of the frame; until then the object is still there.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj != null)
                Scene.PendingDestroy.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            // The root of the hierarchy is kept even when the target is a child. Unity only logs a
            // warning for a child and keeps nothing.
            var go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.KeepOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool IsAsset, KeepOnLoad;
        internal bool ActiveSelf = true;

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// UI objects get a RectTransform, as objects under a canvas do in the engine.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            IsAsset = Scene.BuildingAsset > 0;
            var transformType = components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            Attach((Component)Activator.CreateInstance(transformType, true));
            Scene.Add(this);
            foreach (var type in components.Where(t => t != transformType))
                AddComponent(type);
        }

        public Transform transform { get { return (Transform)Components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return ActiveSelf; } }
        public bool activeInHierarchy { get { return ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool Alive { get { return !IsAsset && !Destroyed && activeInHierarchy; } }

        public static GameObject Find(string name)
        {
            return Scene.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        internal void Attach(Component component)
        {
            component.Owner = this;
            Components.Add(component);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // DisallowMultipleComponent is never read here, so a second component of such a type
            // is added. Unity refuses to add it.
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var requiredType in required.Types)
                    if (GetComponent(requiredType) == null)
                        AddComponent(requiredType);
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (!IsAsset && activeInHierarchy)
                component.Wake();
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            return Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.Destroyed);
        }

        public T GetComponentInChildren<T>()
        {
            return Hierarchy().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>
        /// This object and all below it, parents first.
        /// </summary>
        internal IEnumerable<GameObject> Hierarchy()
        {
            yield return this;
            foreach (var child in transform.Children.ToList())
                foreach (var g in child.gameObject.Hierarchy())
                    yield return g;
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value)
                return;
            if (!value && !IsAsset && activeInHierarchy)
                Disable();
            ActiveSelf = value;
            if (value && !IsAsset && activeInHierarchy && !Destroyed)
                Activate();
        }

        /// <summary>
        /// Wakes every active component of this object and those below it that is not awake yet.
        /// </summary>
        internal void Activate()
        {
            foreach (var g in Hierarchy().ToList())
                foreach (var c in g.Components.ToList())
                    if (g.activeInHierarchy && !g.Destroyed)
                        c.Wake();
        }

        /// <summary>
        /// Disables every active component of this object and those below it.
        /// </summary>
        void Disable()
        {
            foreach (var g in Hierarchy().Where(g => g.activeInHierarchy).ToList())
                foreach (var c in g.Components.ToList())
                    c.Sleep(true);
        }

        internal void DestroyNow()
        {
            if (Destroyed)
                return;
            // Every component is disabled before any is destroyed, so OnDisable still finds its
            // siblings.
            var all = Hierarchy().ToList();
            Disable();
            foreach (var g in all)
            {
                foreach (var c in g.Components.ToList())
                {
                    c.Message("OnDestroy");
                    c.Destroyed = true;
                }
                g.Destroyed = true;
            }
            if (transform.parent != null)
                transform.parent.Children.Remove(transform);
            Scene.Roots.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized]
        internal GameObject Owner;

        public GameObject gameObject { get { return Owner; } }
        public Transform transform { get { return Owner.transform; } }

        public override string name
        {
            get { return Owner.name; }
            set { Owner.name = value; }
        }

        public T GetComponent<T>() { return Owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return Owner.GetComponent(type); }
        public T GetComponentInChildren<T>() { return Owner.GetComponentInChildren<T>(); }

        internal virtual bool IsEnabled { get { return true; } }
        internal virtual void Wake() { }
        internal virtual void Sleep(bool objectGoesDown) { }

        /// <summary>
        /// Built-in components that act each frame (agents) do it here.
        /// </summary>
        internal virtual void EngineUpdate() { }

        /// <summary>
        /// Calls a message method by name, whatever its access; false when there is none. As in the
        /// engine, an exception that the script throws is logged and the caller goes on.
        /// </summary>
        internal bool Message(string method, params object[] args)
        {
            var info = FindMethod(GetType(), method, args.Length);
            if (info == null)
                return false;
            try
            {
                info.Invoke(this, info.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, GetType().FullName + "." + method);
            }
            return true;
        }

        internal static void LogException(Exception e, string where)
        {
            Debug.Log(e.GetType().Name + ": " + e.Message + " (in " + where + ")");
        }

        static readonly Dictionary<string, MethodInfo> Methods = new Dictionary<string, MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string method, int argCount)
        {
            var key = type.FullName + "." + method + argCount;
            MethodInfo info;
            if (Methods.TryGetValue(key, out info))
                return info;
            for (var t = type; t != null && info == null; t = t.BaseType)
                info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == method && (m.GetParameters().Length == argCount || m.GetParameters().Length == 0));
            Methods[key] = info;
            return info;
        }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        [NonSerialized]
        internal bool Awoken, Started, OnEnableSent;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                if (Owner == null || Owner.IsAsset || !Owner.activeInHierarchy || Destroyed)
                    return;
                if (value)
                    Wake();
                else
                    Sleep(false);
            }
        }

        internal override bool IsEnabled { get { return _enabled; } }

        internal override void Wake()
        {
            if (Destroyed)
                return;
            if (!Awoken)
            {
                Awoken = true;
                Message("Awake");
            }
            if (_enabled && !OnEnableSent && !Destroyed && Owner.activeInHierarchy)
            {
                OnEnableSent = true;
                Message("OnEnable");
            }
        }

        internal override void Sleep(bool objectGoesDown)
        {
            if (objectGoesDown && this is MonoBehaviour)
                ((MonoBehaviour)this).StopAllCoroutines();
            if (!OnEnableSent)
                return;
            OnEnableSent = false;
            Message("OnDisable");
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized]
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine) { return StartCoroutine(routine, null); }

        public Coroutine StartCoroutine(string methodName)
        {
            // When no method has this name, method is null and Invoke throws a
            // NullReferenceException. Unity logs an error and starts nothing.
            var method = FindMethod(GetType(), methodName, 0);
            return StartCoroutine((IEnumerator)method.Invoke(this, null), methodName);
        }

        Coroutine StartCoroutine(IEnumerator routine, string name)
        {
            var coroutine = new Coroutine(routine, name);
            Coroutines.Add(coroutine);
            coroutine.Step();
            if (coroutine.Finished)
                Coroutines.Remove(coroutine);
            return coroutine;
        }

        public void StopCoroutine(string methodName) { Coroutines.RemoveAll(c => c.Name == methodName); }
        public void StopAllCoroutines() { Coroutines.Clear(); }
    }

    /// <summary>
    /// A running coroutine: it runs to its first yield at once, then waits for what it yields.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly IEnumerator _routine;
        internal readonly string Name;
        object _waitingFor;
        float _resumeTime;
        internal bool Finished;
        internal int StepFrame;

        internal Coroutine(IEnumerator routine, string name)
        {
            _routine = routine;
            Name = name;
            StepFrame = Time.frameCount;
        }

        internal bool Ready
        {
            get
            {
                if (_waitingFor is WaitForSeconds)
                    return Time.time >= _resumeTime - 1e-4f;
                if (_waitingFor is CustomYieldInstruction)
                    return !((CustomYieldInstruction)_waitingFor).keepWaiting;
                if (_waitingFor is Coroutine)
                    return ((Coroutine)_waitingFor).Finished;
                return true;
            }
        }

        /// <summary>
        /// Runs to the next yield; a coroutine that throws is logged and ends alone.
        /// </summary>
        internal void Step()
        {
            bool more;
            try
            {
                more = _routine.MoveNext();
            }
            catch (Exception e)
            {
                Component.LogException(e, "coroutine " + (Name ?? _routine.GetType().Name));
                more = false;
            }
            if (!more)
            {
                Finished = true;
                return;
            }
            _waitingFor = _routine.Current;
            if (_waitingFor is WaitForSeconds)
                _resumeTime = Time.time + ((WaitForSeconds)_waitingFor).Seconds;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>
    /// Unlike Unity's class, this one does not implement IEnumerator, so it can only be yielded
    /// from a coroutine and cannot be passed to StartCoroutine.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] Types;

        public RequireComponent(Type type)
        {
            Types = new[] { type };
        }

        public RequireComponent(Type type, Type type2)
        {
            Types = new[] { type, type2 };
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public sealed class HideInInspector : Attribute { }
}
