/*
 * One player's part of a card hand's end (CardResultData): user is the player after settlement
 * (new koin and gold), cards the hand they held, chip what the hand won (positive) or lost
 * (negative).
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HandResult
{
    public UserData user;
    public List<CardData> cards;
    public int chip;
}
