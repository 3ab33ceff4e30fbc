/*
 * Serializable pair of gold and koin amounts, both plain ints.
 */
using System;

[Serializable]
public class Reward
{
    public int gold;
    public int koin;
}
