/*
 * Serializable pair of gold and koin amounts, both plain ints.
 */
using System;

[Serializable]
public class LoginValue
{
    public int gold;
    public int koin;
}
