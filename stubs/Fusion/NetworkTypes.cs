// Stand-in for Photon Fusion 1.x value types (PlayerRef, NetworkId, NetworkArray, TickTimer, ...); not the real Fusion.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Fusion
{
    /// <summary>
    /// Holds each imitated value type in plain managed fields, such as a string or an array, and
    /// equality goes by those fields.
    /// </summary>
    public interface INetworkStruct
    {
    }

    public interface INetworkInput : INetworkStruct
    {
    }

    public unsafe interface IElementReaderWriter<T>
    {
        T Read(byte* data, int index);

        void Write(byte* data, int index, T val);

        int GetElementWordCount();
    }

    public struct PlayerRef : IEquatable<PlayerRef>
    {
        private int raw;

        public int RawEncoded => raw;

        public static PlayerRef None => default;

        public static implicit operator PlayerRef(int value) => new PlayerRef { raw = value };

        public static explicit operator int(PlayerRef player) => player.RawEncoded;

        public static bool operator ==(PlayerRef a, PlayerRef b) => a.RawEncoded == b.RawEncoded;

        public static bool operator !=(PlayerRef a, PlayerRef b) => a.RawEncoded != b.RawEncoded;

        public bool Equals(PlayerRef other) => RawEncoded == other.RawEncoded;

        public override bool Equals(object obj) => obj is PlayerRef other && Equals(other);

        public override int GetHashCode() => RawEncoded;

        public override string ToString() => RawEncoded == 0 ? "[Player:None]" : $"[Player:{RawEncoded}]";
    }

    public struct NetworkId : IEquatable<NetworkId>
    {
        public uint Raw;

        internal bool IsValid => Raw != 0;

        public static bool operator ==(NetworkId a, NetworkId b) => a.Raw == b.Raw;

        public static bool operator !=(NetworkId a, NetworkId b) => a.Raw != b.Raw;

        public bool Equals(NetworkId other) => Raw == other.Raw;

        public override bool Equals(object obj) => obj is NetworkId other && Equals(other);

        public override int GetHashCode() => (int)Raw;

        public override string ToString() => $"[Id:{Raw}]";
    }

    public struct NetworkBool : IEquatable<NetworkBool>
    {
        private int value;

        public static implicit operator NetworkBool(bool value) => new NetworkBool { value = value ? 1 : 0 };

        public static implicit operator bool(NetworkBool value) => value.value != 0;

        public bool Equals(NetworkBool other) => value == other.value;

        public override bool Equals(object obj) => obj is NetworkBool other && Equals(other);

        public override int GetHashCode() => value;

        public override string ToString() => (value != 0).ToString();
    }

    public struct _32
    {
    }

    public struct _128
    {
    }

    public struct NetworkString<TSize> : IEquatable<NetworkString<TSize>> where TSize : unmanaged
    {
        /// <summary>
        /// The whole string is kept, so TSize puts no limit on its length in this stub, unlike
        /// Fusion, where the capacity bounds the stored text.
        /// </summary>
        private string value;

        public static implicit operator NetworkString<TSize>(string value) => new NetworkString<TSize> { value = value };

        public bool Equals(NetworkString<TSize> other) => ToString() == other.ToString();

        public override bool Equals(object obj) => obj is NetworkString<TSize> other && Equals(other);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => value ?? "";
    }

    internal interface INetworkArray
    {
        Array Items { get; }

        object Fresh(int capacity);
    }

    public struct NetworkArray<T> : IEnumerable<T>, INetworkArray
    {
        private T[] items;

        public int Length => items?.Length ?? 0;

        public T this[int index] => items[index];

        Array INetworkArray.Items => items;

        public static implicit operator NetworkArray<T>(T[] items) => new NetworkArray<T> { items = items };

        public T Get(int index) => items[index];

        public void Set(int index, T value) => items[index] = value;

        public T[] ToArray() => items == null ? new T[0] : (T[])items.Clone();

        // A new array of the capacity holding what this one holds (each behaviour gets its own).
        object INetworkArray.Fresh(int capacity)
        {
            var fresh = new T[capacity];
            if (items != null)
            {
                Array.Copy(items, fresh, Math.Min(capacity, items.Length));
            }
            return new NetworkArray<T> { items = fresh };
        }

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)ToArray()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public struct TickTimer
    {
        private int target;

        public static TickTimer None => default;

        private bool IsRunning => target > 0;

        public static TickTimer CreateFromSeconds(NetworkRunner runner, float delayInSeconds)
        {
            return new TickTimer { target = runner.Tick + (int)Math.Ceiling(delayInSeconds / runner.Simulation.DeltaTime) };
        }

        public bool Expired(NetworkRunner runner) => IsRunning && runner.Tick >= target;

        public float? RemainingTime(NetworkRunner runner)
        {
            return IsRunning ? Math.Max(0, target - runner.Tick) * runner.Simulation.DeltaTime : (float?)null;
        }
    }

    public struct SceneRef
    {
        internal int BuildIndex;

        public static implicit operator SceneRef(int buildIndex) => new SceneRef { BuildIndex = buildIndex };
    }

    public class NetworkInput
    {
        internal object Data;

        public void Set<T>(T input) where T : struct, INetworkInput => Data = input;
    }

    [Flags]
    public enum RpcSources
    {
        StateAuthority = 1,
        InputAuthority = 2,
        Proxies = 4,
        All = 7
    }

    [Flags]
    public enum RpcTargets
    {
        StateAuthority = 1,
        InputAuthority = 2,
        Proxies = 4,
        All = 7
    }
}
