/*
 * A plain serializable record holding two int fields, type and actual.
 */
using System;

[Serializable]
public class Arch
{
    public int type;
    public int actual;
}
