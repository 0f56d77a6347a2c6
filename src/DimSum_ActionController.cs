using UnityEngine;

/// <summary>
/// Sits on the dim sum (and durian) effect prefab: how long the effect plays.
/// </summary>
public class DimSum_ActionController : MonoBehaviour
{
    [SerializeField] private float duration = 2f;

    public float GetActionDuration()
    {
        return duration;
    }
}
