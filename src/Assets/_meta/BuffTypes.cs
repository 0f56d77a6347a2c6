/// <summary>
/// This enum is used to determine the type of buff inheriting from base buff
/// </summary>
public enum BuffTypes
{
    /// <summary>
    /// Numbers are implicit; adding members anywhere but the end changes existing values.
    /// </summary>
    AttackDamage,
    AttackRange,
    MaxHealth,
    Aura,
    Snare,
    Untargetable,
    MoveActionBlock,
    ReplenishStaminaModifier,
    MoveActionBlockCharacter,
    AttackActionBlockCharacter,
    SpecialActionBlockCharacter,
    MoveActionBlockPlayer,
    AttackActionBlockPlayer,
    SpecialActionBlockPlayer,
    PlayerActionBlockPlayer,
    Secret,
    SecretBuff
}
