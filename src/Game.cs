/*
 * A game entry made of a numeric id and a name string.
 */
using System;

[Serializable]
public class Game
{
    public int id;
    public string name;
}
