/*
 * A cashout reply holding gold, a status code and a list of CashoutCard entries.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CashoutData
{
    public long gold;
    public int status;
    public List<CashoutCard> card;
}
