/*
 * Serializable card state for the save: unlocked cards, the deck and draw position, the hand,
 * boosters and play counters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Card_Data
{
    public int[] unlockedCards;
    public List<int> deck;
    public int[] currentHand;
    public int deckPosition;
    public int cardsPlayed;
    public int boosters;
    public float chanceEpic;

    public int subversionPlayed;
    public int enlistPlayed;
    public bool cthulhuPlayedEarly;
}
