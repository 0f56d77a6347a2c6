/*
 * Enumerates listener kinds, grouped into movement, attack, special and player-action phases
 * (secret, counter, start, end), plus health events and turn stages.
 */
using UnityEngine;

public enum BuffListenerType
{
        //*Movement*
    MovementSecret,
    MovementCounter,
    MovementStart,
    MovementEnd,
        //*Attack*
    AttackSecret,
    AttackCounter,
    AttackStart,
    AttackEnd,
        //*Special*
    SpecialSecret,
    SpecialCounter,
    SpecialStart,
    SpecialEnd,
        //*Health*
    HealthChange,
    HealthDeath,
        //*TURNS*
    TurnStart,
    TurnEndStart,
    TurnEndResolve,
        //*PLAYER ATTACK*
    PlayerActionSecret,
    PlayerActionCounter,
    PlayerActionStart,
    PlayerActionEnd
}
