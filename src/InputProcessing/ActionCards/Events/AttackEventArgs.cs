using System;
using UnityEngine;
using Fusion;

public class AttackEventArgs : EventArgs
{
    /// <summary>
    /// Only the damage is fixed after construction, while source and target stay settable.
    /// </summary>
    public int AttackDamage { get; private set; }
    public ICharacter Source { get; set; }
    public ICharacter Target { get; set; }

    /// <summary>
    /// Used for attack or throw 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="target"></param>
    /// <param name="attackDamage"></param>
    public AttackEventArgs(ICharacter source, ICharacter target, int attackDamage)
    {
        Source = source;
        Target = target;
        AttackDamage = attackDamage;
    }
}
