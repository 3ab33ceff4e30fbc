/*
 * One serializable leaderboard row: profile, gold, level progress, list position and archs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TopUserItem
{
    public int id;
    public string displayName;
    public string avatar;
    public string faceBookId;
    public long gold;
    public int level;
    public long exp;
    public long target;
    public int allLevel;
    public int position;
    public List<Arch> archs;
}
