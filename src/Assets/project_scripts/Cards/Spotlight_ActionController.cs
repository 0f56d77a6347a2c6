using UnityEngine;

/// <summary>
/// Sits on the spotlight effect prefab: how long the effect plays.
/// </summary>
public class Spotlight_ActionController : MonoBehaviour
{
    /// <summary>
    /// Total seconds. Spotlight plays the hurt animation at half this time.
    /// </summary>
    [SerializeField] private float duration = 2f;

    public float GetActionDuration()
    {
        return duration;
    }
}
