/*
 * Serializable record pairing a line number with a list of matched ints.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PayLine
{
    public int line;
    public List<int> matched;
}
