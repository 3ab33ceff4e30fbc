/*
 * Serializable wrapper holding a list of CashoutProduct records in data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootCashout
{
    public List<CashoutProduct> data;
}
