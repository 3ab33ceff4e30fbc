/*
 * Serializable pair of ListBet objects: listBet and listBetAvailable.
 */
using System;

[Serializable]
public class RootRoom
{
    public ListBet listBet;
    public ListBet listBetAvailable;
}
