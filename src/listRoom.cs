/*
 * Serializable holder for two int fields, lobbyId and type; no logic.
 */
using System;

[Serializable]
public class listRoom
{
    public int lobbyId;
    public int type;
}
