/*
 * Serializable wrapper holding the list of Lobby entries under lobbies.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootLobby
{
    public List<Lobby> lobbies;
}
