/*
 * Declares an empty health event type and the death data: the owner and the dying character.
 */
using System;
using UnityEngine;
using Fusion;

public class HealthEventArgs : EventArgs
{
}

public class DeathEventArgs : EventArgs
{
    public PlayerRef Owner { get; set; }
    public ICharacter CharacterReference { get; set; }
}
