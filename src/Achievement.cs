/*
 * A plain serializable record of eight public fields: seven ints and the string desc.
 */
using System;

[Serializable]
public class Achievement
{
    public int id;
    public int zoneId;
    public string desc;
    public int gold;
    public int koin;
    public int actual;
    public int target;
    public int status;
}
