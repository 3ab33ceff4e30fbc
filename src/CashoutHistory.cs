/*
 * One cashout history row; its request and process dates stay plain strings.
 */
using System;

[Serializable]
public class CashoutHistory
{
    public string code;
    public string item;
    public int gold;
    public int status;
    public string requestDate;
    public string processDate;
}
