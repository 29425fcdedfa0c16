/*
 * Keeps the card rotation as one list: the first PlayerHandSize entries are the hand, the entry
 * right after is the preview, and the rest wait in order. Playing a card appends it to the back
 * and moves the preview into its slot, so the length never changes. Example with hand size 4:
 * playing B on [A,B,C,D,E,F,G] gives [A,E,C,D,F,G,B], and F becomes the preview.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerDeckHandler
{
    public List<string> PlayerDeck;
    public int PlayerDeckSize;
    public int PlayerHandSize;

    public List<string> PlayerHandCycle;
    public List<string> PlayerHand { get { return PlayerHandCycle.GetRange(0, PlayerHandSize); } }

    public string PreviewedCard { get { return PlayerHandCycle[PlayerHandSize]; } }
    public int PreviewCardPos { get { return this.PlayerHandSize; } }

    public void Setup(List<string> playerDeck, int deckSize, int handSize)
    {
        PlayerDeck = playerDeck;
        PlayerDeckSize = deckSize;
        PlayerHandSize = handSize;
        
        PlayerHandCycle = GenerateRandomCardCycle(PlayerDeck, PlayerDeckSize);
    }

    public void ShuffleCards()
    {
        PlayerHandCycle = GenerateRandomCardCycle(PlayerDeck, PlayerDeckSize);
    }

    /// <summary>
    /// Draws without replacement from a copy: each pass picks an index below the remaining count
    /// (Range excludes its int maximum) and removes it. The result is a permutation when deckSize
    /// equals the list length.
    /// </summary>
    private List<string> GenerateRandomCardCycle(List<string> cardsToShuffle, int deckSize)
    {

        var listCopy = new List<string>(cardsToShuffle);
        var cycle = new List<string>();
        int deckSizeHelper = deckSize;

        while (deckSizeHelper > 0)
        {
            int randIndex = UnityEngine.Random.Range(0, deckSizeHelper);

            cycle.Add(listCopy[randIndex]);
            listCopy.RemoveAt(randIndex);
            deckSizeHelper--;
        }

        return cycle;
    }

    public void HandleCardPlayed(string cardId)
    {
        UseUpCardWithId(cardId);
    }

    private void UseUpCardWithId(string selectedCardId)
    {
        // The first occurrence wins, and the id must be present in the cycle.
        var selectedCardPos = PlayerHandCycle.FindIndex(x => x == selectedCardId);
        UseUpCardAtPos(selectedCardPos);
    }

    private void UseUpCardAtPos(int selectedCardPos)
    {
        AppendSelectedCardToEndOfCylce(selectedCardPos);
        MovePreviewCardToSelectedPos(selectedCardPos);
    }

    private void AppendSelectedCardToEndOfCylce(int selectedCardPos)
    {
        PlayerHandCycle.Add(PlayerHandCycle[selectedCardPos]);
    }

    private void MovePreviewCardToSelectedPos(int selectedCardPos)
    {
        var previewCardPos = PlayerHandSize;
        PlayerHandCycle[selectedCardPos] = PlayerHandCycle[previewCardPos];
        PlayerHandCycle.RemoveAt(previewCardPos);
    }

    public void SetPlayerDeckCycle(List<string> cycle)
    {
        PlayerHandCycle = cycle;
    }
}
