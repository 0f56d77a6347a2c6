/*
 * Contract for networked status flags on a unit: immunity to all negative statuses, snare, disarm,
 * untargetable, and countered flags for movement, attack and special.
 */
using Fusion;

public interface IStatusEffectSystem {
    public NetworkBool AllNegativeStatusImmune { get; set; }
    public NetworkBool Snared { get; set; }
    public NetworkBool Disarmed { get; set; }
    public NetworkBool Untargetable { get; set; }
    public NetworkBool MovementCountered { get; set; }
    public NetworkBool AttackCountered { get; set; }
    public NetworkBool SpecialCountered { get; set; }
}
