/*
 * Contract for a character's networked stats: movement, attack, special and health types, current
 * and base values for range, damage and max health, and per-character blocked flags. Actions are
 * stored per ActionKeys as lists of IWelbevexAction, while GetAction returns a single action for a
 * key.
 */
using Fusion;
using System.Collections.Generic;

public interface ICharacter {
    public int CharacterId { get; set; }
    public NetworkString<_32> Name { get; set; }
    public NetworkString<_32> ClassName { get; set; }
    public int MovementType { get; set; }
    public int MovementRange { get; set; }
    public int BaseMovementRange { get; set; }
    public NetworkBool MovementBlockedCharacter { get; set; }

    public int AttackType { get; set; }
    public int AttackRange { get; set; }
    public int BaseAttackRange { get; set; }
    public int AttackDamage { get; set; }
    public int BaseAttackDamage { get; set; }
    public NetworkBool AttackBlockedCharacter { get; set; }

    public int SpecialType { get; set; }
    public NetworkBool SpecialBlockedCharacter { get; set; }

    public int HealthType { get; set; }
    public int BaseMaxHealth { get; set; }

    public Dictionary<ActionKeys, List<IWelbevexAction>> Actions { get; set; }

    public GridPosition GetGridPosition();

    /// <summary>
    /// The setter takes GridPositionFusion, while GetGridPosition returns a GridPosition.
    /// </summary>
    public void SetGridPosition(GridPositionFusion newPosition);

    public IWelbevexAction GetAction(ActionKeys action);

    public bool HasSpecialAction();
}
