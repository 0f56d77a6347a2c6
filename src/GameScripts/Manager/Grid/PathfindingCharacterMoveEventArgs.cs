/// <summary>
/// Carries a character and the grid position it should move to, both fixed at construction.
/// </summary>
public class PathfindingCharacterMoveEventArgs : System.EventArgs
{
    public ICharacter Character { get; private set; }
    public GridPosition TargetPosition { get; private set; }

    public PathfindingCharacterMoveEventArgs(ICharacter character, GridPosition targetPosition)
    {
        Character = character;
        TargetPosition = targetPosition;
    }
}
