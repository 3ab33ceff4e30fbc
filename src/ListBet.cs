/*
 * Serializable pair of integer lists, one named gold and one koin.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class ListBet
{
    public List<int> gold;
    public List<int> koin;
}
