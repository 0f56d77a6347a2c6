using UnityEngine;

public partial class Projectile
{
    // Where the launched projectile flies to (at its spawn height)
    private Vector3 targetPos;
}
