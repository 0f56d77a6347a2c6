/// <summary>
/// Kinds passed to ICardSystem.InitialDrawSpecificCard: three class slots and an action.
/// </summary>
public enum InitialCardType
{
  ClassOne,
  ClassTwo,
  ClassThree,
  Action
}
