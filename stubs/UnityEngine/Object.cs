// Stand-in for the Unity engine (not available here): objects, components and the scene rules
// that the game's scripts rely on. Not Unity: only what those scripts call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private bool _destroyed;

        public string name { get; set; }

        // Destroys at once (Unity waits for the end of the frame): OnDestroy runs and the
        // object's coroutines stop.
        public static void Destroy(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject gameObject)
            {
                foreach (var component in gameObject.GetComponents<Component>())
                {
                    Destroy(component);
                }
            }
            else if (obj is MonoBehaviour behaviour && behaviour.Awoken)
            {
                behaviour.Call("OnDestroy");
                Coroutine.StopAll(behaviour);
            }
            obj._destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object obj && this == obj;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name;

        private static bool IsNull(Object obj) => ReferenceEquals(obj, null) || obj._destroyed;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class MonoBehaviour : Component
    {
        internal bool Awoken;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(this, routine);

        internal void Call(string method) =>
            GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> _components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
        }

        public bool activeSelf { get; private set; } = true;

        // Awake runs at once on an active object, else on its first SetActive(true), so that the
        // scene can fill serialized fields first.
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this, name = name };
            _components.Add(component);
            if (activeSelf)
            {
                Awake(component);
            }
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value)
            {
                _components.ToList().ForEach(Awake);
            }
        }

        private static void Awake(Component component)
        {
            if (component is MonoBehaviour behaviour && !behaviour.Awoken)
            {
                behaviour.Awoken = true;
                behaviour.Call("Awake");
            }
        }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute
    {
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
