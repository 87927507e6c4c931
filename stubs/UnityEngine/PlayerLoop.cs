// Stand-in for the Unity engine (a host, not rebuilt): the frame loop that the host steps, messages, coroutines and destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> pendingDestroys = new List<Object>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;
        internal static bool endOfFrame;

        /// <summary>Steps one frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, pending destroys.</summary>
        public static void Step(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            foreach (var b in Live().Where(b => !b.started))
            {
                b.started = true;
                if (b.isActiveAndEnabled) Send(b, "Start");
            }
            foreach (var b in Live().Where(b => b.started)) if (b.isActiveAndEnabled) Send(b, "Update");
            Resume();
            foreach (var b in Live().Where(b => b.started)) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            endOfFrame = true;
            Resume();
            endOfFrame = false;
            while (pendingDestroys.Count > 0)
            {
                var destroys = pendingDestroys.ToList();
                pendingDestroys.Clear();
                destroys.ForEach(DestroyNow);
            }
        }

        /// <summary>Empties the scene: every object is destroyed, coroutines and loaded bundles are dropped, time starts again.</summary>
        public static void Reset()
        {
            objects.Where(o => o.transform.parent == null).ToList().ForEach(DestroyNow);
            objects.Clear();
            pendingDestroys.Clear();
            routines.Clear();
            AssetBundle.loaded.Clear();
            Time.time = Time.deltaTime = 0;
        }

        static List<MonoBehaviour> Live() =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken).ToList();

        internal static void Send(Component c, string message)
        {
            var type = c.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            try
            {
                // A message method that returns IEnumerator, such as a coroutine Start, has its
                // return value dropped here, so its body never runs. Unity starts such a Start as
                // a coroutine.
                method?.Invoke(c, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.isActiveAndEnabled) Send(c, "OnEnable");
        }

        internal static void SetActiveTree(GameObject go, bool active)
        {
            foreach (var c in go.components.ToList())
            {
                if (!c) continue;
                if (active) Activate(c);
                else if (c is Behaviour b && b.enabled && c.awoken) Send(c, "OnDisable");
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) SetActiveTree(child.gameObject, active);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.enabled && c.awoken && c.gameObject.activeInHierarchy) Send(c, "OnDisable");
                if (c.awoken) Send(c, "OnDestroy");
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            // A copy made under a parent keeps the plain source name, which suits the children.
            // Unity's Instantiate adds (Clone) to the copied root even when a parent is passed.
            var go = new GameObject(parent == null ? source.name + "(Clone)" : source.name, true);
            go.SetActive(source.activeSelf);
            foreach (var c in source.components.Where(c => c && !(c is Transform)))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                // Serialized fields are copied by plain assignment. A field that refers to an
                // object inside the source hierarchy therefore still refers to the source, and
                // lists and arrays end up shared by source and copy. Unity's Instantiate points
                // such references at the matching clones and gives the copy its own lists and
                // arrays.
                foreach (var f in JsonUtility.SerializedFields(c.GetType())) f.SetValue(copy, f.GetValue(c));
                go.components.Add(copy);
            }
            if (parent != null) go.transform.SetParent(parent, false);
            foreach (Transform child in source.transform) Clone(child.gameObject, go.transform);
            return go;
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            r.Step();
            return r.handle;
        }

        static void Resume()
        {
            foreach (var r in routines.ToList())
            {
                if (r.handle.done) continue;
                if (!r.owner || !r.owner.gameObject.activeInHierarchy) r.handle.done = true;
                else if (r.Ready()) r.Step();
            }
            routines.RemoveAll(r => r.handle.done);
        }

        class Routine
        {
            internal MonoBehaviour owner;
            internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            internal readonly Coroutine handle = new Coroutine();
            object wait;
            int stamp;
            float until;

            internal bool Ready()
            {
                if (endOfFrame) return wait is WaitForEndOfFrame && stamp < frame * 2 + 1;
                if (stamp >= frame * 2) return false;
                switch (wait)
                {
                    case WaitForEndOfFrame _: return false;
                    case WaitForSeconds _: return Time.time >= until;
                    case Coroutine c: return c.done;
                    case AsyncOperation a: return a.isDone;
                    default: return true;
                }
            }

            internal void Step()
            {
                while (true)
                {
                    var top = stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        handle.done = true;
                        return;
                    }
                    if (!moved)
                    {
                        stack.Pop();
                        if (stack.Count == 0)
                        {
                            handle.done = true;
                            return;
                        }
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        stack.Push(nested);
                        continue;
                    }
                    wait = top.Current;
                    stamp = frame * 2 + (endOfFrame ? 1 : 0);
                    if (wait is WaitForSeconds w) until = Time.time + w.seconds;
                    return;
                }
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> done;

        public bool isDone => done();
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;

        public override bool keepWaiting => !predicate();
    }
}
