/*
 * Describes one movement for movement-action events: the moving character, its start and end cells
 * and the distance, all set once. The constructor takes the character first.
 */
using System;
using UnityEngine;
using Fusion;

public class MovementEventArgs : EventArgs
{
    public GridPosition SourcePosition { get; private set; }
    public GridPosition TargetPosition { get; private set; }
    public int MovementDistance { get; private set; }

    public ICharacter Character { get; private set; }

    public MovementEventArgs(ICharacter character, GridPosition source, GridPosition target, int distance)
    {
        Character = character;
        SourcePosition = source;
        TargetPosition = target;
        MovementDistance = distance;
    }
}
