/*
 * Serializable message record whose type and status ints take the values named by the nested
 * MessageType and MessageStatus constants.
 */
using System;

[Serializable]
public class Message
{
    public int id;
    public int type;
    public int status;
    public int senderId;
    public string senderName;
    public string senderAvatar;
    public string title;
    public string content;
    public int value;
    /// <summary>
    /// createdDate is kept as a raw string; nothing here parses it.
    /// </summary>
    public string createdDate;

    public class MessageType
    {
        public const int USER = 0;
        public const int REWARD = 1;
    }

    public class MessageStatus
    {
        public const int UNREAD = 0;
        public const int READ = 1;
    }
}
