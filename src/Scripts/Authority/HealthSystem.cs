/*
 * Contract for current and max health, damage and heal calls, normalized and current readouts, and
 * change and death events.
 */
using Fusion;
using System;

public interface IHealthSystem {
    public int CurrentHealth { get; set; }
    public int CurrentMaxHealth { get; set; }

    public void Damage(int DamageTaken);

    public void Heal(int HealAmount);

    public float GetHealthNormalized();

    public float GetCurrentHealth();

    public event EventHandler<HealthEventArgs> OnHealthChange;

    public event EventHandler<DeathEventArgs> OnHealthDeath;
}
