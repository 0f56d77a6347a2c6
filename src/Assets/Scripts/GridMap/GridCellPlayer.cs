/*
 * A grid cell whose highlight is drawn by the gameplay canvas instead of its own material. It
 * starts with its highlight, hover and model objects hidden.
 */
using UnityEngine;

public class GridCellPlayer : GridCell
{
    [SerializeField] protected GameObject highlightVisual;
    [SerializeField] protected GameObject model;

    // Start is called before the first frame update
    void Start()
    {
        highlightVisual.SetActive(false);
        mouseoverVisual.SetActive(false);
        model.SetActive(false);
    }

    public override void ShowGridVisual(HighlightType highlightType) => GameplayCanvasController.Instance.SetPlayerHighlight(new GridPosition (X, Y), highlightType);
    public override void HideGridVisual() => GameplayCanvasController.Instance.SetPlayerHighlight(new GridPosition (X, Y), HighlightType.Null);

    /// <summary>
    /// Lets other code raise this cell's OnClick as if the cell itself had been pressed.
    /// </summary>
    public void OnMouseDownProxy() => base.OnMouseDown();
}
