/// <summary>
/// Value type pairing a health id with a maximum health, both fixed by its constructor.
/// </summary>
public struct HealthStats
{
    public int HealthId { get; private set; }
    public int MaxHealth { get; private set; }
    
    public HealthStats(int healthId, int maxHealth)
    {
        HealthId = healthId;
        MaxHealth = maxHealth;
    }
}
