/// <summary>
/// Holds two fixed arrays of card ids. GenerateRandomDeck hands back the deckOne array itself, so
/// any change a caller makes to the result also changes deckOne.
/// </summary>
public static class Deck
{
    #region PLACEHOLDER DECK
    public static int[] deckOne = new int[]
    {
        1, 2, 3, 4, 5, 6, 7, 8, 9, 10, //Normal Action Cards
        11, 12, 13, 14, 15, //Special Action Cards
        501, 10001, 10002, 10003, 10004, 10005, 10006, 10007, 10008, 10009, 10010, 10011, 10012,//Character Cards
        10012, 10012, 10012, 10012, 10012, 10012, 10012, 10012, 10012, 10012, 10012
    };
    public static int[] deckTwo = new int[]
    {
        1, 1003, 1002, 2, 1001, 1001, 2, 2, 2, 2, 2, 2, 2, 2, 2
    };
    #endregion
    
    public static int[] GenerateRandomDeck(int deckSize)
    {
        return deckOne;
    }
}
