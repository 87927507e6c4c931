// Stand-in for the Unity engine (a host, not rebuilt): its objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;

        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;

        public override int GetHashCode() => base.GetHashCode();

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static void Destroy(Object obj) => PlayerLoop.pendingDestroys.Add(obj);

        public static void DestroyImmediate(Object obj) => PlayerLoop.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object =>
            PlayerLoop.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be cloned here, and passing a component or other object
            // throws, unlike Unity, which clones any Object.
            var go = PlayerLoop.Clone((GameObject)(Object)original, null);
            if (go.activeInHierarchy) PlayerLoop.SetActiveTree(go, true);
            return (T)(Object)go;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool inScene;
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            if (inScene) PlayerLoop.objects.Add(this);
        }

        public Transform transform { get; }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => !destroyed && inScene && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) PlayerLoop.Activate(component);
            return component;
        }

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (value == active) return;
            var was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy) PlayerLoop.SetActiveTree(this, !was);
        }
    }

    public class Component : Object
    {
        internal bool awoken;

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        public void SetParent(Transform p, bool worldPositionStays)
        {
            // worldPositionStays is ignored, as no positions are kept here.
            var was = gameObject.activeInHierarchy;
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
            if (was != gameObject.activeInHierarchy) PlayerLoop.SetActiveTree(gameObject, !was);
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// Setting it calls nothing at once, unlike Unity, where it triggers OnEnable or OnDisable
        /// on an active object.
        /// </summary>
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => this && enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartRoutine(this, routine);

        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        /// <summary>
        /// Awake and OnEnable are not called here, unlike Unity's CreateInstance.
        /// </summary>
        public static ScriptableObject CreateInstance(Type type) => (ScriptableObject)Activator.CreateInstance(type);
    }
}
