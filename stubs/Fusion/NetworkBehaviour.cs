// Stand-in for Photon Fusion 1.x behaviours (SimulationBehaviour, NetworkBehaviour, NetworkObject, Changed<T>, attributes); not the real Fusion.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Fusion
{
    public sealed class NetworkedAttribute : Attribute
    {
        public string OnChanged { get; set; }
    }

    public sealed class CapacityAttribute : Attribute
    {
        public CapacityAttribute(int length)
        {
            Length = length;
        }

        public int Length { get; }
    }

    public sealed class RpcAttribute : Attribute
    {
        /// <summary>
        /// This stub keeps neither argument, unlike Fusion, whose attribute records who may call
        /// the method and which peers run it.
        /// </summary>
        public RpcAttribute(RpcSources sources, RpcTargets targets)
        {
        }

        public bool InvokeResim { get; set; }
    }

    public sealed class NetworkBehaviourWeavedAttribute : Attribute
    {
        public NetworkBehaviourWeavedAttribute(int wordCount)
        {
        }
    }

    public sealed class DefaultForPropertyAttribute : Attribute
    {
        public DefaultForPropertyAttribute(string propertyName, int wordOffset, int wordCount)
        {
        }
    }

    public static class Log
    {
        public static void Debug(object message) => UnityEngine.Debug.Log(message);

        public static void Warn(object message) => UnityEngine.Debug.LogWarning(message);

        public static void DebugError(object message) => UnityEngine.Debug.LogError(message);
    }

    public static class NetworkBehaviourUtils
    {
        public static void InitializeNetworkArray<T>(NetworkArray<T> networkArray, T[] sourceArray, string name)
        {
            for (int i = 0; sourceArray != null && i < Math.Min(networkArray.Length, sourceArray.Length); i++)
            {
                networkArray.Set(i, sourceArray[i]);
            }
        }

        public static void CopyFromNetworkArray<T>(NetworkArray<T> networkArray, ref T[] dstArray) => dstArray = networkArray.ToArray();
    }

    public struct Changed<TBehaviour> where TBehaviour : NetworkBehaviour
    {
        private readonly System.Action loadOld;
        private readonly System.Action loadNew;

        internal Changed(TBehaviour behaviour, System.Action loadOld, System.Action loadNew)
        {
            Behaviour = behaviour;
            this.loadOld = loadOld;
            this.loadNew = loadNew;
        }

        public TBehaviour Behaviour { get; }

        public void LoadOld() => loadOld();

        public void LoadNew() => loadNew();
    }

    public abstract class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }

        public virtual void FixedUpdateNetwork()
        {
        }

        public virtual void Render()
        {
        }
    }

    public abstract class NetworkBehaviour : SimulationBehaviour
    {
        private static readonly Dictionary<Type, Layout> Layouts = new Dictionary<Type, Layout>();
        private object[] snapshot;

        // Fusion's weaver gives each behaviour its own state: here each getter-only [Capacity] NetworkArray gets its own array.
        protected NetworkBehaviour()
        {
            foreach ((FieldInfo field, int capacity) in LayoutOf(GetType()).Arrays)
            {
                field.SetValue(this, ((INetworkArray)field.GetValue(this)).Fresh(capacity));
            }
        }

        public NetworkObject Object { get; internal set; }

        /// <summary>
        /// Any behaviour attached to a spawned object counts as having state authority in this
        /// stub. In Fusion, only the peer that holds the object's state authority does, which is
        /// the server or host in client/server modes.
        /// </summary>
        public bool HasStateAuthority => Object != null;

        public bool HasInputAuthority => Object != null && Object.InputAuthority != PlayerRef.None && Object.InputAuthority == Runner.LocalPlayer;

        public virtual void Spawned()
        {
        }

        public virtual void CopyBackingFieldsToState(bool firstTime)
        {
        }

        public virtual void CopyStateToBackingFields()
        {
        }

        internal void TakeSnapshot()
        {
            List<(PropertyInfo, MethodInfo)> watched = LayoutOf(GetType()).Watched;
            snapshot = new object[watched.Count];
            for (int i = 0; i < watched.Count; i++)
            {
                snapshot[i] = Read(watched[i].Item1);
            }
        }

        // Calls the OnChanged method of every watched property whose value differs from the last check.
        internal void CheckChanges()
        {
            List<(PropertyInfo, MethodInfo)> watched = LayoutOf(GetType()).Watched;
            for (int i = 0; i < watched.Count; i++)
            {
                (PropertyInfo property, MethodInfo callback) = watched[i];
                object old = snapshot[i];
                object now = Read(property);
                if (StructuralComparisons.StructuralEqualityComparer.Equals(old, now))
                {
                    continue;
                }
                snapshot[i] = now;
                bool oldLoaded = false;
                System.Action loadOld = () =>
                {
                    Write(property, old);
                    oldLoaded = true;
                };
                System.Action loadNew = () =>
                {
                    Write(property, now);
                    oldLoaded = false;
                };
                object changed = Activator.CreateInstance(callback.GetParameters()[0].ParameterType, BindingFlags.Instance | BindingFlags.NonPublic,
                    null, new object[] { this, loadOld, loadNew }, null);
                NetworkRunner.Guard(() => callback.Invoke(null, BindingFlags.DoNotWrapExceptions, null, new[] { changed }, null));
                if (oldLoaded)
                {
                    loadNew();
                }
            }
        }

        private object Read(PropertyInfo property)
        {
            object value = property.GetValue(this);
            return value is INetworkArray array ? array.Items?.Clone() : value;
        }

        private void Write(PropertyInfo property, object value)
        {
            if (property.GetValue(this) is INetworkArray array)
            {
                Array.Copy((Array)value, array.Items, array.Items.Length);
            }
            else
            {
                property.SetValue(this, value);
            }
        }

        private static Layout LayoutOf(Type type)
        {
            if (Layouts.TryGetValue(type, out Layout layout))
            {
                return layout;
            }
            layout = new Layout();
            for (Type t = type; t != typeof(NetworkBehaviour); t = t.BaseType)
            {
                foreach (PropertyInfo property in t.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    FieldInfo backing = t.GetField($"<{property.Name}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic);
                    CapacityAttribute capacity = property.GetCustomAttribute<CapacityAttribute>();
                    if (capacity != null && backing != null && typeof(INetworkArray).IsAssignableFrom(property.PropertyType))
                    {
                        layout.Arrays.Add((backing, capacity.Length));
                    }
                    string onChanged = property.GetCustomAttribute<NetworkedAttribute>()?.OnChanged;
                    MethodInfo callback = onChanged == null ? null : t.GetMethod(onChanged, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                    if (callback != null)
                    {
                        layout.Watched.Add((property, callback));
                    }
                }
            }
            Layouts[type] = layout;
            return layout;
        }

        private sealed class Layout
        {
            public readonly List<(FieldInfo, int)> Arrays = new List<(FieldInfo, int)>();
            public readonly List<(PropertyInfo, MethodInfo)> Watched = new List<(PropertyInfo, MethodInfo)>();
        }
    }

    public class NetworkObject : MonoBehaviour
    {
        internal NetworkRunner Runner;
        internal bool Live;

        public NetworkId Id { get; internal set; }

        public PlayerRef InputAuthority { get; internal set; }

        public static implicit operator NetworkId(NetworkObject obj) => obj != null ? obj.Id : default;

        private void OnDestroy()
        {
            if (Live)
            {
                Runner.Forget(this);
            }
        }
    }

    public class NetworkTransform : NetworkBehaviour
    {
        public void TeleportToPosition(Vector3 position) => transform.position = position;

        public void TeleportToRotation(Quaternion rotation) => transform.rotation = rotation;
    }
}
