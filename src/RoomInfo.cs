/*
 * Serializable room state: id, chipType, bet, started flag, state, countdown, slot list, lucky
 * flag with its LuckySlot, funds and a long koinGA.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RoomInfo
{
    public int id;
    public int chipType;
    public int bet;
    public bool started;
    public int state;
    public int timeCountDown;
    public List<Slot> slots;
    public bool lucky;
    public LuckySlot luckySlot;
    public long koinGA;
    public int funds;
}
