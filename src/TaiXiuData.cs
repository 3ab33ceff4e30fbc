/*
 * Serializable round state: match id, countdown, per-side totals and counts, and the faces list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TaiXiuData
{
    public int type;
    public int matchId;
    public int timeCountDown;
    public long totalTai;
    public long totalXiu;
    public int countTai;
    public int countXiu;
    public List<int> faces;
}
