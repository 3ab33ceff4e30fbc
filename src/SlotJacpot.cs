/*
 * Jackpot push: SlotGameManager sets the counter of roomId to jackpot.
 */
using System;

[Serializable]
public class SlotJacpot
{
    public int roomId;
    public int jackpot;
}
