/*
 * Serializable per-zone record of level, win and loss counts, plus archs.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Stat
{
    public int zoneId;
    public string zoneDesc;
    public int level;
    public int win;
    public int loss;
    public List<Arch> archs;
}
