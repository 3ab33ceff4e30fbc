/*
 * Serializable holder for a single int field, userId; it has no behaviour.
 */
using System;

[Serializable]
public class userRequest
{
    public int userId;
}
