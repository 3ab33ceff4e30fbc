/*
 * Serializable holder for a single int field, lobbyId; it has no behaviour.
 */
using System;

[Serializable]
public class lobbyRequest
{
    public int lobbyId;
}
