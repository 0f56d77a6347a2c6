/*
 * Fixed game-wide settings for turns, stamina and opening cards. They are static readonly rather
 * than const, so the INITIAL_CARDS array is shared and its elements can still be changed.
 */
using UnityEngine;

public static class StaticGameProperties
{
    public static readonly int TURN_DURATION = 100;
    public static readonly int INITIAL_PLAYER_STAMINA = 3;
    public static readonly int MAX_PLAYER_STAMINA = 3;
    public static readonly int INCREMENT_PLAYER_STAMINA = 1;

    public static readonly int CHARACTER_STAMINA = 2;

    public static readonly bool TURN_ZERO_ACTIVE = false;

    /// <summary>
    /// Five opening cards: one of each of three classes, then two action cards.
    /// </summary>
    public static readonly InitialCardType[] INITIAL_CARDS = new InitialCardType[]
        {
            InitialCardType.ClassOne,
            InitialCardType.ClassTwo,
            InitialCardType.ClassThree,
            InitialCardType.Action,
            InitialCardType.Action
        };
}
