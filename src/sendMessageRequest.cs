/*
 * Serializable holder for an int userId and two strings, title and message.
 */
using System;

[Serializable]
public class sendMessageRequest
{
    public int userId;
    public string title;
    public string message;
}
