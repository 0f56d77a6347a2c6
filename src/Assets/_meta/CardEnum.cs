/// <summary>
/// Card ids (see CardModel) that cards refer to by name
/// </summary>
public enum CardEnum
{
    /// <summary>
    /// Zero is also the value of an unset CardEnum field.
    /// </summary>
    blank = 0,
    ad_break = 10003,
    alarm_clock = 10006
}
