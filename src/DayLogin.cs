/*
 * One day's entry in DaysLogin, holding only an amount.
 */
using System;

[Serializable]
public class DayLogin
{
    public int amount;
}
