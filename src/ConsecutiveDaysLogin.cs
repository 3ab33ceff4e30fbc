/*
 * One LoginValue per consecutive-login streak: 2, 5, 10 and 20 days, and all days.
 */
using System;

[Serializable]
public class ConsecutiveDaysLogin
{
    public LoginValue login2Day;
    public LoginValue login5Day;
    public LoginValue login10Day;
    public LoginValue login20Day;
    public LoginValue loginAllDay;
}
