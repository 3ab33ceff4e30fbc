/*
 * Serializable top-up entry: its type, money amount as a double, and gold.
 */
using System;

[Serializable]
public class ValueTopup
{
    public string type;
    public double money;
    public int gold;
}
