/*
 * Serializable turn payload naming the acting, losing and winning users, with cards, room, bet and
 * interval.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TurnData
{
    public int userId;
    public int loserId;
    public int winnerId;
    public List<CardData> cards;
    public RoomInfo room;
    public UserData user;
    public int bet;
    public int interval;
}
