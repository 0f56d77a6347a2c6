/*
 * Networked stamina pool holding current and max values. As a struct, its mutating methods change
 * only the instance they run on, so a copy must be written back to persist.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Fusion;

[StructLayout(LayoutKind.Explicit)]
public struct StaminaSystem : INetworkStruct
{
    /// <summary>
    /// Explicit offsets pack the two ints into bytes 0 to 3 and 4 to 7.
    /// </summary>
    [field: FieldOffset(0)] public int CurrentStamina { get; private set; }
    [field: FieldOffset(4)] public int MaxStamina { get; private set; }
    public StaminaSystem(int maxStamina)
    {
        CurrentStamina = maxStamina;
        MaxStamina = maxStamina;
    }

    public void ReplenishStamina(int modifier)
    {
        // Sets current back to max, so 0 of 3 becomes 3 of 3.
        CurrentStamina = MaxStamina;
    }
    public void IncreaseMaxStamina(int count)
    {
        MaxStamina += count;
    }
    public void ReduceMaxStamina(int count)
    {
        // Does not touch CurrentStamina, so current can exceed the lowered max until the next
        // replenish.
        MaxStamina -= count;
    }
    public void ExhaustStamina()
    {
        CurrentStamina = 0;
    }

    public int GetCurrentStamina()
    {
        return CurrentStamina;
    }
    public int GetMaxStamina()
    {
        return MaxStamina;
    }

    public bool HasStamina(int n)
    {
        // True when enough stamina remains: with 2 current, HasStamina(2) is true and
        // HasStamina(3) is false.
        return CurrentStamina >= n;
    }
    public void IncreaseCurrentStamina(int value)
    {
        // Not capped at MaxStamina: 3 of 3 plus 1 gives 4 of 3.
        CurrentStamina += value;
    }
    public void ConsumeStamina(int n)
    {
        CurrentStamina -= n;

        // Unity's Debug.Assert only logs, so 2 minus 3 still leaves -1; callers should check
        // HasStamina first.
        Debug.Assert(CurrentStamina >= 0, "Stamina reduced lower than 0, error in stamina system");
    }
}
