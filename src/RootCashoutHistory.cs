/*
 * Serializable wrapper holding a list of CashoutHistory records in data.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootCashoutHistory
{
    public List<CashoutHistory> data;
}
