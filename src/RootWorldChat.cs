/*
 * A serializable world chat entry: the sending user and message text.
 */
using System;

[Serializable]
public class RootWorldChat
{
    public UserData user;
    public string message;
}
