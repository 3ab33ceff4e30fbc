/*
 * Serializable chat line: the sender's userId and userName with the message text.
 */
using System;

[Serializable]
public class RootChatData
{
    public int userId;
    public string userName;
    public string message;
}
