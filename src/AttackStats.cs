/// <summary>
/// Value type grouping an attack id, power and range; outside code reads them but cannot assign
/// them.
/// </summary>
public struct AttackStats
{
    public int AttackId { get; private set; }
    public int AttackPower { get; private set; }
    public int AttackRange { get; private set; }

    public AttackStats(int attackId, int attackPower, int attackRange)
    {
        AttackId = attackId;
        AttackPower = attackPower;
        AttackRange = attackRange;
    }
}
