/*
 * A plain serializable record pairing an int type with a string desc.
 */
using System;

[Serializable]
public class BadData
{
    public int type;
    public string desc;
}
