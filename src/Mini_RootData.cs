/*
 * Minigame round result; MiniPoker.StartMatch reads jackpot, gold, koin, winChips, winGolds,
 * isWinJackpot and cards from it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Mini_RootData
{
    public MINIGAME_ID id;
    public int type;
    public int jackpot;
    public List<SlotHistory> history;
    public int gold;
    public int koin;
    public int winChips;
    public int winGolds;
    public bool isWinJackpot;
    public Mini_Vi vi;
    /// <summary>
    /// May be null; StartMatch then spins onto an empty array.
    /// </summary>
    public int[] cards;
}
