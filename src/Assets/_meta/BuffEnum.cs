/// <summary>
/// Buff ids (see Buff.BuffReferences) that cards refer to by name
/// </summary>
public enum BuffEnum
{
    // Summoning sickness: the three action blocks every new unit gets
    drink_coffee = 100000,
    drink_chai = 100001,
    drink_milk = 100002,
    // Blocks a player's attack actions
    ad_break = 100003,
    /// <summary>
    /// Ids are unique and run up from 100000; a new entry must not reuse one.
    /// </summary>
    eye_shot = 100004
}
