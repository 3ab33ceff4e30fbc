/*
 * Slot history reply; SlotGameManager hands its history list to SetHistory.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class SLOT_ResultData
{
    public List<SlotHistory> history;
}
