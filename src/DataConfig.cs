/*
 * Serializable config holding two minimums, a rate, a version string and a link.
 */
using System;

[Serializable]
public class DataConfig
{
    public int min;
    public double rate;
    public string version;
    public string link;
    public int userMin;
}
