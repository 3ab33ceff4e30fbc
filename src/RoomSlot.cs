/*
 * Serializable slot room entry; funds is a long, unlike the int bet.
 */
using System;

[Serializable]
public class RoomSlot
{
    public int id;
    public int bet;
    public long funds;
}
