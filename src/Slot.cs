/*
 * Serializable record with the two integer fields pot and bet.
 */
using System;

[Serializable]
public class Slot
{
    public int pot;
    public int bet;
}
