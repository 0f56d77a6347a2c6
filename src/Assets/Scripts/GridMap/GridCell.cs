/*
 * Represents one clickable grid square. It remembers its column and row, swaps its floor material
 * to show a highlight state, and shows a hover object while the mouse is over it. A mouse press
 * raises OnClick with the cell's position and transform, so a listener can tell which cell was
 * hit.
 */
using System;
using UnityEngine;

public class PositionAndTransform : EventArgs
{
    public GridPosition gridPosition {get; set;}
    public Transform transform {get; set;}
}

public class GridCell : MonoBehaviour
{
    protected int X { get; set; }
    protected int Y { get; set; }

    [SerializeField] protected MeshRenderer meshRenderer;
    [SerializeField] protected GameObject mouseoverVisual;
    [SerializeField] protected Material allyVisual;
    [SerializeField] protected Material enemyVisual;
    [SerializeField] protected Material specialVisual;
    [SerializeField] protected Material selectedVisual;
    [SerializeField] protected Material nullVisual;

    /// <summary>
    /// With no subscribers, the ?.Invoke in OnMouseDown raises nothing.
    /// </summary>
    public event EventHandler<PositionAndTransform> OnClick;

    /// <summary>
    /// Call this after instantiating the cell. Until then X and Y stay 0, and every click reports
    /// position (0, 0).
    /// </summary>
    public void InitializeGridCell(int x, int y)
    {
        X = x;
        Y = y;
    }

    public virtual void ShowGridVisual(HighlightType highlightType)
    {
        // Any value without its own arm, including Null, falls back to nullVisual.
        meshRenderer.material = highlightType switch
        {
            HighlightType.Ally =>  allyVisual,
            HighlightType.Enemy =>  enemyVisual,
            HighlightType.Special =>  specialVisual,
            HighlightType.Selected =>  selectedVisual,
            _ =>  nullVisual,
        };
    }

    public virtual void HideGridVisual() => meshRenderer.material = nullVisual;

    public virtual void OnMouseOver() => mouseoverVisual.SetActive(true);
    public virtual void OnMouseExit() => mouseoverVisual.SetActive(false);

    public virtual void OnMouseDown()
    {
        OnClick?.Invoke(this, new PositionAndTransform{gridPosition=new GridPosition(X, Y), transform=this.transform});
    }
}
