/*
 * Declares the unit state that Fusion keeps in sync: stats with their base values, health,
 * faction, stamina, status flags, aura, up to 16 buffs, the grid cell and the animation state. The
 * _lastVisible fields at the end carry no [Networked] attribute, so each peer keeps its own copy
 * and they are never sent.
 */
using Fusion;
using UnityEngine;

/// <summary>
/// The networked state of a unit.
/// </summary>
public partial class WelbevexCharacterController
{
    // ICharacter
    [Networked] public int CharacterId { get; set; }
    /// <summary>
    /// NetworkString&lt;_32&gt; holds at most 32 characters.
    /// </summary>
    [Networked] public NetworkString<_32> Name { get; set; }
    [Networked] public NetworkString<_32> ClassName { get; set; }
    [Networked] public int MovementType { get; set; }
    [Networked] public int MovementRange { get; set; }
    /// <summary>
    /// Each changeable stat has a Base twin alongside it, so the current value can differ from the
    /// unit's starting value.
    /// </summary>
    [Networked] public int BaseMovementRange { get; set; }
    [Networked] public NetworkBool MovementBlockedCharacter { get; set; }
    [Networked] public int AttackType { get; set; }
    [Networked] public int AttackRange { get; set; }
    [Networked] public int BaseAttackRange { get; set; }
    [Networked] public int AttackDamage { get; set; }
    [Networked] public int BaseAttackDamage { get; set; }
    [Networked] public NetworkBool AttackBlockedCharacter { get; set; }
    [Networked] public int SpecialType { get; set; }
    [Networked] public NetworkBool SpecialBlockedCharacter { get; set; }
    [Networked] public int HealthType { get; set; }
    [Networked] public int BaseMaxHealth { get; set; }
    /// <summary>
    /// Stored as the INetworkStruct form; new GridPosition(CurrentPosition) gives the class form
    /// used for distance and world-position math.
    /// </summary>
    [Networked] public GridPositionFusion CurrentPosition { get; set; }

    // IHealthSystem
    [Networked] public int CurrentHealth { get; set; }
    [Networked] public int CurrentMaxHealth { get; set; }

    // IFactionSystem
    [Networked] public int Faction { get; set; }

    // IStaminaSystem
    [Networked] public int CurrentStamina { get; set; }
    [Networked] public int MaxStamina { get; set; }

    // IStatusEffectSystem
    [Networked] public NetworkBool AllNegativeStatusImmune { get; set; }
    [Networked] public NetworkBool Snared { get; set; }
    [Networked] public NetworkBool Disarmed { get; set; }
    [Networked] public NetworkBool Untargetable { get; set; }
    [Networked] public NetworkBool MovementCountered { get; set; }
    [Networked] public NetworkBool AttackCountered { get; set; }
    [Networked] public NetworkBool SpecialCountered { get; set; }

    // IAuraSystem
    [Networked] public int CurrentAuraId { get; set; }

    // IBuffSystem
    [Networked, Capacity(16)]
    public NetworkArray<NetworkedBuff> Buffs { get; }

    // Animation state, shown by Render()
    [Networked] public NetworkBool Walking { get; set; }
    [Networked] public NetworkBool Death { get; set; }
    [Networked] public int AttackCount { get; set; }
    [Networked] public int SpecialCount { get; set; }
    [Networked] public int HurtCount { get; set; }
    [Networked] public int EntryCount { get; set; }
    [Networked] public int EncoreCount { get; set; }
    /// <summary>
    /// Networked as well, so every peer shows the same colour for the unit.
    /// </summary>
    [Networked] public Color characterColor { get; set; }

    /// <summary>
    /// Local-only fields: not synced, so each peer's values depend only on what it has already
    /// rendered.
    /// </summary>
    private int _lastVisibleAttack;
    private int _lastVisibleSpecial;
    private int _lastVisibleHurt;
    private int _lastVisibleEntry;
    private int _lastVisibleEncore;
}
