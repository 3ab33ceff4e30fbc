/*
 * Serializable record with both a messages list and a single message field.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootMessage
{
    public List<Message> messages;
    public Message message;
}
