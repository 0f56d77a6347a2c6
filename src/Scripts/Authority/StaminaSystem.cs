/*
 * Contract for current and max stamina, a replenish modifier, and calls to replenish or set
 * values.
 */
using Fusion;

public interface IStaminaSystem {
    public int CurrentStamina { get; set; }
    public int MaxStamina { get; set; }
    public int ReplenishStaminaModifier { get; set; }
    public void ReplenishStamina();
    public void SetMaxStamina(int value);
    public void SetCurrentStamina(int value);
}
