/*
 * Serializable wrapper holding a list of SystemMessage records in messages.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootSystemMessage
{
    public List<SystemMessage> messages;
}
