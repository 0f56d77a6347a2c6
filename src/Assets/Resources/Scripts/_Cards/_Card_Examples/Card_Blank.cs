/*
 * A placeholder card that costs nothing, offers no positions, always fails validation and does
 * nothing when invoked.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_Blank : ICardAction
{
    private static readonly int card_id = (int)CardEnum.blank;
    private static readonly int card_cost = 0;
    public int CardId => card_id;
    public int StaminaCost => card_cost;
    public HighlightType MainHighlight => HighlightType.Null;
    public int SelectionCount => 0;
    public int MandatorySelectionCount => 1;
    public string ActionName => "BLANK";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        //not required
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar) => new List<GridPosition>();

    /// <summary>
    /// Returning false for every input means a blank card is never accepted as a valid play.
    /// </summary>
    public bool ValidateAction(GridPosition[] targetPositions) => false;

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        //a blank card does nothing
    }
}
