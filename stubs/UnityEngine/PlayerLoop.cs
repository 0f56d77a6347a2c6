// Stand-in for Unity's player loop, Time and Input (Unity engine): frames run by the caller; not the real Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int Frame;
        private static readonly MainThreadContext Context = new MainThreadContext();
        private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
        private static double fixedTime;

        public static void RunFrame(float deltaTime)
        {
            EnsureContext();
            Frame++;
            Time.time += deltaTime;
            Time.deltaTime = deltaTime;
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                // As in Unity, a behaviour destroyed before its first frame (in its Awake, say) never gets Start.
                if (behaviour.activeAndEnabled && !behaviour.started && !Object.PendingDestroy.Contains(behaviour) && !Object.PendingDestroy.Contains(behaviour.gameObject))
                {
                    behaviour.started = true;
                    if (Call(behaviour, "Start") is IEnumerator routine)
                    {
                        behaviour.StartCoroutine(routine);
                    }
                }
            }
            fixedTime += deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            // Fixed steps run as many times as the accumulated time allows, with no cap; Unity
            // limits catch-up with Time.maximumDeltaTime. Time.time also keeps the frame's value
            // during FixedUpdate, while Unity reports the fixed-step time there.
            while (fixedTime >= Time.fixedDeltaTime - 1e-6)
            {
                fixedTime -= Time.fixedDeltaTime;
                Update("FixedUpdate");
            }
            Time.deltaTime = deltaTime;
            Update("Update");
            Context.Run();
            foreach (Coroutine coroutine in Coroutines.ToList())
            {
                coroutine.Step();
            }
            Coroutines.RemoveAll(c => c.done);
            Update("LateUpdate");
            foreach (Object obj in Object.PendingDestroy.ToList())
            {
                DestroyNow(obj);
            }
            Object.PendingDestroy.Clear();
            Input.Clear();
        }

        public static GameObject AsPrefab(GameObject go)
        {
            go.isPrefab = true;
            foreach (Transform child in go.transform)
            {
                AsPrefab(child.gameObject);
            }
            return go;
        }

        public static void Reset()
        {
            foreach (Object obj in Object.Registry)
            {
                obj.destroyed = true;
            }
            Object.Registry.Clear();
            Object.PendingDestroy.Clear();
            Coroutines.Clear();
            Context.Clear();
            SceneManagement.SceneManager.Clear();
            AssetBundle.Clear();
            EventSystems.EventSystem.current = null;
            Input.Clear();
            Time.time = 0f;
            Time.deltaTime = 0f;
            Time.fixedDeltaTime = 0.02f;
            fixedTime = 0;
            Application.isQuitRequested = false;
        }

        internal static void EnsureContext()
        {
            if (SynchronizationContext.Current != Context)
            {
                SynchronizationContext.SetSynchronizationContext(Context);
            }
        }

        private static IEnumerable<MonoBehaviour> Behaviours() => Object.Registry.OfType<MonoBehaviour>().ToList();

        private static void Update(string method)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (behaviour.started && behaviour.activeAndEnabled)
                {
                    Call(behaviour, method);
                }
            }
        }

        internal static object Call(MonoBehaviour behaviour, string name)
        {
            Type type = behaviour.GetType();
            if (!Methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                }
                Methods[(type, name)] = method;
            }
            if (method == null)
            {
                return null;
            }
            EnsureContext();
            try
            {
                return method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static void Sync(MonoBehaviour behaviour)
        {
            bool live = !behaviour.destroyed && !behaviour.gameObject.isPrefab && behaviour.gameObject.activeInHierarchy;
            if (live && !behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
                live = !behaviour.destroyed && behaviour.gameObject.activeInHierarchy;
            }
            bool enabled = live && behaviour.enabled;
            if (enabled != behaviour.activeAndEnabled)
            {
                behaviour.activeAndEnabled = enabled;
                Call(behaviour, enabled ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToList())
            {
                Sync(behaviour);
            }
            foreach (Transform child in go.transform)
            {
                SyncTree(child.gameObject);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component component in go.components.ToList())
                {
                    DestroyNow(component);
                }
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (obj is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    if (behaviour.activeAndEnabled)
                    {
                        behaviour.activeAndEnabled = false;
                        Call(behaviour, "OnDisable");
                    }
                    if (behaviour.awoken)
                    {
                        Call(behaviour, "OnDestroy");
                    }
                }
                component.gameObject.components.Remove(component);
            }
            obj.destroyed = true;
            Object.Registry.Remove(obj);
        }
    }

    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (queue)
            {
                queue.Enqueue((d, state));
            }
        }

        /// <summary>
        /// Send runs the callback at once on the calling thread; Unity's context, when called from
        /// another thread, queues the callback and blocks until the main thread has run it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => d(state);

        public override SynchronizationContext CreateCopy() => this;

        internal void Run()
        {
            (SendOrPostCallback, object)[] batch;
            lock (queue)
            {
                batch = queue.ToArray();
                queue.Clear();
            }
            foreach ((SendOrPostCallback callback, object state) in batch)
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        internal void Clear()
        {
            lock (queue)
            {
                queue.Clear();
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Keys = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();

        public static void PressKey(KeyCode key) => Keys.Add(key);

        public static void SetAxis(string name, float value) => Axes[name] = value;

        public static bool GetKeyDown(KeyCode key) => Keys.Contains(key);

        /// <summary>
        /// Keys are cleared at the end of every frame, so GetKey is true only in the frame the key
        /// was pressed, the same as GetKeyDown; Unity reports a held key on every frame until it is
        /// released.
        /// </summary>
        public static bool GetKey(KeyCode key) => Keys.Contains(key);

        // As Unity's default Input Manager, the arrow keys drive "Horizontal" and "Vertical" unless the axis was set.
        public static float GetAxis(string axisName)
        {
            if (Axes.TryGetValue(axisName, out float value))
            {
                return value;
            }
            // The key axis jumps straight to -1, 0 or 1, and A and D do not count; Unity's default
            // Horizontal axis also uses A and D, and GetAxis eases toward its target over several
            // frames.
            return axisName == "Horizontal" ? Pair(KeyCode.RightArrow, KeyCode.LeftArrow) : axisName == "Vertical" ? Pair(KeyCode.UpArrow, KeyCode.DownArrow) : 0f;
        }

        private static float Pair(KeyCode positive, KeyCode negative) => (Keys.Contains(positive) ? 1f : 0f) - (Keys.Contains(negative) ? 1f : 0f);

        public static float GetAxisRaw(string axisName) => GetAxis(axisName);

        internal static void Clear()
        {
            Keys.Clear();
            Axes.Clear();
        }
    }

    public enum KeyCode
    {
        Return = 13,
        Space = 32,
        Alpha0 = 48,
        Alpha1 = 49,
        Alpha2 = 50,
        Alpha3 = 51,
        Alpha4 = 52,
        Alpha5 = 53,
        Alpha6 = 54,
        Alpha7 = 55,
        Alpha8 = 56,
        Alpha9 = 57,
        A = 97,
        C = 99,
        D = 100,
        F = 102,
        R = 114,
        S = 115,
        U = 117,
        W = 119,
        X = 120,
        Y = 121,
        Z = 122,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        CapsLock = 301,
        LeftShift = 304,
        Mouse1 = 324
    }
}
