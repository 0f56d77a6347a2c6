/*
 * Groups mutable combat numbers (attack power, attack range, maximum HP, travel range) as nullable
 * ints, so each may be null or reassigned.
 */
using UnityEngine;

public class CardStats
{
    public CardStats(int? attackPower, int? attackRange, int? maxHP, int? travelRange)
    {
        AttackPower = attackPower;
        AttackRange = attackRange;
        MaxHP = maxHP;
        TravelRange = travelRange;
    }

    public int? AttackPower { get; set; }
    public int? AttackRange { get; set; }
    public int? MaxHP { get; set; }
    public int? TravelRange { get; set; }
}
