/*
 * Contract for movement action controllers: four movement events (secret trigger, countered,
 * invoked, end) and a factory from movement ids to controller types.
 */
using System;
using UnityEngine;

public interface IMovementAction : IWelbevexAction, IAction
{
    //Events to be executed by a listening body, is action cannot be operated itself
    public event EventHandler<MovementEventArgs> OnMovementActionSecretTrigger;
    public event EventHandler<MovementEventArgs> OnMovementActionCountered;
    public event EventHandler<MovementEventArgs> OnMovementActionInvoked;
    public event EventHandler<MovementEventArgs> OnMovementActionEnd;

    /// <summary>
    /// Id 1 gives Walk_MovementActionController, id 2 Teleport_MovementActionController; any other
    /// id returns null without logging.
    /// </summary>
    public static Type GetMovementType(int id)
    {
        switch (id)
        {
            case 1:
                return typeof(Walk_MovementActionController);
            case 2:
                return typeof(Teleport_MovementActionController);
            default:
                return null;
        }
    }
}
