/*
 * Reads and writes fixed-size values directly at a raw byte pointer. Each element sits at its
 * index times its byte size. Four structs cover NetworkedBuff, Int32, GridPositionFusion and
 * PathNodeFusion. Each struct reports its size in 4-byte words and hands out a shared instance
 * through GetInstance. That instance is created on first use and kept in a static field typed as
 * the interface.
 */
using System;
using System.Runtime.CompilerServices;
using Fusion;

namespace Fusion {
  namespace CodeGen {

    using System;
    using System.Runtime.CompilerServices;
    using Fusion;

    /// <summary>
    /// Auto-generated element reader/writer for NetworkedBuff
    /// </summary>
    unsafe struct NetworkedBuffReaderWriter : IElementReaderWriter<NetworkedBuff> {
      public static IElementReaderWriter<NetworkedBuff> Instance;

      /// <summary>
      /// The element offset is index times 4 bytes, so index 3 reads bytes 12 to 15. The pointer
      /// arithmetic checks no bounds, so the caller must make sure data covers that range.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public NetworkedBuff Read(byte* data, int index) => *(NetworkedBuff*)(data + index * 4);

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Write(byte* data, int index, NetworkedBuff val) => *(NetworkedBuff*)(data + index * 4) = val;

      /// <summary>
      /// One word matches the 4-byte stride used by Read and Write. If the element size changes,
      /// both must change together.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public int GetElementWordCount() => 1;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static IElementReaderWriter<NetworkedBuff> GetInstance() {
        // The first call creates the instance, and every later call returns that same object.
        // Storing the struct in an interface-typed field boxes it.
        if (Instance == null) {
          Instance = new NetworkedBuffReaderWriter();
        }
        return Instance;
      }
    }

    /// <summary>
    /// Auto-generated element reader/writer for System.Int32
    /// </summary>
    unsafe struct Int32ReaderWriter : IElementReaderWriter<Int32> {
      public static IElementReaderWriter<Int32> Instance;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public Int32 Read(byte* data, int index) => *(Int32*)(data + index * 4);

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Write(byte* data, int index, Int32 val) => *(Int32*)(data + index * 4) = val;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public int GetElementWordCount() => 1;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static IElementReaderWriter<Int32> GetInstance() {
        if (Instance == null) {
          Instance = new Int32ReaderWriter();
        }
        return Instance;
      }
    }

    /// <summary>
    /// Auto-generated element reader/writer for GridPositionFusion
    /// </summary>
    unsafe struct GridPositionFusionReaderWriter : IElementReaderWriter<GridPositionFusion> {
      public static IElementReaderWriter<GridPositionFusion> Instance;

      /// <summary>
      /// The stride here is 8 bytes, so index 2 begins at byte 16.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public GridPositionFusion Read(byte* data, int index) => *(GridPositionFusion*)(data + index * 8);

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Write(byte* data, int index, GridPositionFusion val) => *(GridPositionFusion*)(data + index * 8) = val;

      /// <summary>
      /// Two 4-byte words, which matches the 8-byte stride used by Read and Write.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public int GetElementWordCount() => 2;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static IElementReaderWriter<GridPositionFusion> GetInstance() {
        if (Instance == null) {
          Instance = new GridPositionFusionReaderWriter();
        }
        return Instance;
      }
    }

    /// <summary>
    /// Auto-generated element reader/writer for PathNodeFusion
    /// </summary>
    unsafe struct PathNodeFusionReaderWriter : IElementReaderWriter<PathNodeFusion> {
      public static IElementReaderWriter<PathNodeFusion> Instance;

      /// <summary>
      /// The stride is 16 bytes per element, so index 1 starts at byte 16.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public PathNodeFusion Read(byte* data, int index) => *(PathNodeFusion*)(data + index * 16);

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public void Write(byte* data, int index, PathNodeFusion val) => *(PathNodeFusion*)(data + index * 16) = val;

      /// <summary>
      /// Four words of 4 bytes each equal the 16-byte stride used by Read and Write.
      /// </summary>
      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public int GetElementWordCount() => 4;

      [MethodImpl(MethodImplOptions.AggressiveInlining)]
      public static IElementReaderWriter<PathNodeFusion> GetInstance() {
        if (Instance == null) {
          Instance = new PathNodeFusionReaderWriter();
        }
        return Instance;
      }
    }
  }
}
