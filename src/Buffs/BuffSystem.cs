/*
 * Declares the networked buff record, which stores only a buff id at offset 0 so it can sit in a
 * Fusion NetworkArray, and the buff-system contract that applies, finds and removes buffs and
 * raises OnBuffListChanged.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using Fusion;
using static Buff;

[StructLayout(LayoutKind.Explicit)]
public struct NetworkedBuff : INetworkStruct
{
    [field: FieldOffset(0)] public int BuffId { get; set; }
    public NetworkedBuff(int buffId)
    {
        BuffId = buffId;
    }
}

public interface IBuffSystem
{
    List<Buff> ServerBuffList { get; }
    /// <summary>
    /// Has a body returning default, so implementers need not declare Buffs.
    /// </summary>
    public NetworkArray<NetworkedBuff> Buffs { get => default; }


    Buff ApplyBuff(int buffId);
    void RemoveBuff(int index);
    int[] FindBuffPrimitive(int buffId);
    void RemoveAllBuffs();

    event EventHandler OnBuffListChanged;
}
