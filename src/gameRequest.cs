/*
 * Serializable holder for a single int field, gameId; it has no behaviour.
 */
using System;

[Serializable]
public class gameRequest
{
    public int gameId;
}
