/*
 * Daily login data joining the consecutive-day streaks with the per-day list.
 */
using System;

[Serializable]
public class DailyLogin
{
    public ConsecutiveDaysLogin consecutive_days_login;
    public DaysLogin days_login;
}
