/*
 * The list of DayLogin entries that DailyLogin carries as days_login.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DaysLogin
{
    public List<DayLogin> days;
}
