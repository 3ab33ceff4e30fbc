/*
 * One entry of CashoutData's card list, with serial, code and expiry kept as strings.
 */
using System;

[Serializable]
public class CashoutCard
{
    public string serial;
    public string code;
    public string expire;
}
