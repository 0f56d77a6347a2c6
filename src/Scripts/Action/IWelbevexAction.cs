/*
 * Extends IAction with binding to a character controller and running it on chosen targets.
 */
using Fusion;
using UnityEngine;

public interface IWelbevexAction : IAction {
    public void Setup(WelbevexCharacterController controller);
    public void Invoke(GridPosition[] targetPositions);
}
