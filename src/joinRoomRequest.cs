/*
 * Serializable holder for two int fields, bet and type; no logic.
 */
using System;

[Serializable]
public class joinRoomRequest
{
    public int bet;
    public int type;
}
