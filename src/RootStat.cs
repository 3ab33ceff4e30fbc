/*
 * Serializable wrapper holding a list of Stat records in data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootStat
{
    public List<Stat> data;
}
