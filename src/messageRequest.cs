/*
 * Serializable holder for a single int field, msgId; it has no behaviour.
 */
using System;

[Serializable]
public class messageRequest
{
    public int msgId;
}
