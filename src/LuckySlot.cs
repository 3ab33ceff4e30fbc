/*
 * Serializable pot and rate pair; RoomInfo holds one as luckySlot.
 */
using System;

[Serializable]
public class LuckySlot
{
    public int pot;
    public int rate;
}
