/*
 * Contract for a player's card state: networked hand and hand-position arrays, a deck size with a
 * server-side deck list, and calls to draw, shuffle, initialize and play cards. It also declares
 * setup helpers for the initial deck and four events carrying PlayerActionEventArgs for the
 * secret-trigger, counter, invoke and end stages of an action.
 */
using Fusion;
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ICardSystem {
    public NetworkArray<int> PlayerHand { get; }
    public NetworkArray<int> PlayerCardHandPositions { get; }

    public int CurrentDeckSize { get; set; }
    public List<int> ServerSidePlayerDeck { get; set; }

    public ICardAction GetLocalPlayerCard(int handIndex);

    public void DrawCard();

    public void ShuffleDeck();

    public void InitializeDeck(int[] deck);

    public void PlayCard(PlayerRef sender, GridPosition[] targetPositions, int cardIndex);

    public int[] InitialFindUnits();
    public void InitialRemoveFromDeck(int cardId);
    public void InitialDrawSpecificCard(InitialCardType initialCardType);
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionSecretTrigger;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionCounter;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionInvoke;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionEnd;
}
