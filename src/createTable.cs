/*
 * Serializable holder for int bet, int type, bool emptyRoom and int maxPlayer.
 */
using System;

[Serializable]
public class createTable
{
    public int bet;
    public int type;
    public bool emptyRoom;
    public int maxPlayer;
}
