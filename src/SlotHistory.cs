/*
 * One serializable slot history row, listed in SLOT_ResultData.history, amounts stored as long.
 */
using System;

[Serializable]
public class SlotHistory
{
    public int id;
    public string displayName;
    public long time;
    public long bet;
    public long win;
    public long total;
    public int code;
    public long gold;
}
