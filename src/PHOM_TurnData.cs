/*
 * Serializable turn record: a userId and a list of card groups, each a CardData list.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PHOM_TurnData
{
    public int userId;
    public List<List<CardData>> suites;
}
