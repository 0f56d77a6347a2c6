using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the coffee (and alarm clock) effect prefab: how long the effect plays. The effect is gone once it has played.
/// </summary>
public class Coffee_ActionController : MonoBehaviour
{
    [SerializeField] private float duration = 2f;

    public float GetActionDuration()
    {
        return duration;
    }

    private void Start()
    {
        StartCoroutine(Play());
    }

    private IEnumerator Play()
    {
        yield return new WaitForSeconds(duration);
        Destroy(gameObject);
    }
}
