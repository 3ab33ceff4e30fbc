/*
 * Serializable lobby entry: id, name, gameId, and order, level and win ints.
 */
using System;

[Serializable]
public class Lobby
{
    public int id;
    public string name;
    public int gameId;
    public int order;
    public int level;
    public int win;
}
