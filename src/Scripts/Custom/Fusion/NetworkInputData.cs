using Fusion;
using UnityEngine;

/// <summary>
/// The input FusionClientInputs sends each tick.
/// </summary>
public struct NetworkInputData : INetworkInput
{
    public Vector3 direction;
    public NetworkBool jump;
    public NetworkBool resetPos;
    public NetworkBool rightClick;
}
