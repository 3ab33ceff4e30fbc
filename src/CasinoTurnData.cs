/*
 * A shared notify payload: a BACAY bet reads user and bet, while a chicken-pot notify reads users,
 * user and room.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CasinoTurnData
{
    public RoomInfo room;
    public List<UserData> users;
    public List<CasinoVi> history;
    public UserData user;
    public int bet;
    public int pot;
}
