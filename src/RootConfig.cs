/*
 * Serializable config record: a type int plus a DataConfig under data.
 */
using System;

[Serializable]
public class RootConfig
{
    public int type;
    public DataConfig data;
}
