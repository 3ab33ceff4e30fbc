/*
 * Serializable holder for int amount, int userId and a string message.
 */
using System;

[Serializable]
public class transferRequest
{
    public int amount;
    public int userId;
    public string message;
}
