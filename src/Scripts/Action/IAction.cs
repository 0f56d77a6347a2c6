/*
 * Describes a targeted action, with its selection counts, name, stamina cost and highlight, and
 * methods to list candidate positions and check a chosen target set.
 */
using System.Collections.Generic;

public interface IAction {
    public int SelectionCount { get; }
    public int MandatorySelectionCount { get; }

    public string ActionName { get; }
    public int StaminaCost { get; }
    public HighlightType MainHighlight { get; }

    /// <summary>
    /// The picks so far arrive as GridPositionFusion, while ValidateAction takes plain GridPosition
    /// values.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar);
    public bool ValidateAction(GridPosition[] targetPositions);
}
