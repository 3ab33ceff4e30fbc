/*
 * A cashout product entry in plain serializable fields; image is a string.
 */
using System;

[Serializable]
public class CashoutProduct
{
    public int id;
    public int type;
    public string name;
    public int gold;
    public string image;
}
