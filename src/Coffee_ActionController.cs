using UnityEngine;

/// <summary>
/// Sits on the coffee (and alarm clock) effect prefab: how long the effect plays.
/// </summary>
public class Coffee_ActionController : MonoBehaviour
{
    [SerializeField] private float duration = 2f;

    public float GetActionDuration()
    {
        return duration;
    }
}
