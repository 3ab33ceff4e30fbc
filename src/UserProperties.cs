/*
 * Serializable user properties holding six integer pot_bet values, numbered 1 to 6.
 */
using System;

[Serializable]
public class UserProperties
{
    public int pot_bet_1;
    public int pot_bet_2;
    public int pot_bet_3;
    public int pot_bet_4;
    public int pot_bet_5;
    public int pot_bet_6;
}
