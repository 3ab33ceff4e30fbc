/*
 * A round's result: faces lists the coins or dice, and mainPot feeds the history.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CasinoVi
{
    public int mainPot;
    public List<int> faces;
}
