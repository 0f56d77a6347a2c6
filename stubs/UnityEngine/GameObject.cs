// Stand-in for UnityEngine.GameObject, Component, Behaviour, MonoBehaviour and coroutines (Unity engine); not the real Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        internal bool dontDestroyOnLoad;
        /// <summary>
        /// Any string is accepted as a tag here, whereas Unity throws when the tag is not defined
        /// in the tag manager.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            PlayerLoop.EnsureContext();
            this.name = name;
            Registry.Add(this);
            Type transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)Activator.CreateInstance(transformType, true);
            Attach(transform);
            foreach (Type type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        internal override bool IsLive => !destroyed && !isPrefab;

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                PlayerLoop.SyncTree(this);
            }
        }

        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            if (component is MonoBehaviour behaviour)
            {
                PlayerLoop.Sync(behaviour);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Registry.Add(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (includeInactive || go.activeInHierarchy)
            {
                found.AddRange(go.components.OfType<T>());
            }
            foreach (Transform child in go.transform)
            {
                Collect(child.gameObject, includeInactive, found);
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        internal override bool IsLive => !destroyed && !gameObject.isPrefab;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                m_Enabled = value;
                if (this is MonoBehaviour behaviour)
                {
                    PlayerLoop.Sync(behaviour);
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool activeAndEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float resumeTime;
        private Coroutine waitFor;
        private Coroutine waiter;
        private int lastFrame = -1;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Step()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                done = true;
            }
            if (done || lastFrame == PlayerLoop.Frame || Time.time < resumeTime || waitFor != null && !waitFor.done)
            {
                return;
            }
            lastFrame = PlayerLoop.Frame;
            waitFor = null;
            while (true)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    if (done)
                    {
                        waiter?.Step();
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case WaitForSeconds wait:
                        resumeTime = Time.time + wait.seconds;
                        return;
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case Coroutine other when other.done:
                        continue;
                    case Coroutine other:
                        waitFor = other;
                        other.waiter = this;
                        return;
                    default:
                        return;
                }
            }
        }
    }
}
