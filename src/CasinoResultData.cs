/*
 * End of a Xoc Dia or Bau Cua round: the payload of notify 10 (END_MATCH), sent to each player in
 * the room before the room goes to END. vi is the round's result (faces under the dish: four coins
 * 0 white / 1 red for Xoc Dia, three dice 1..6 for Bau Cua; mainPot for the history). slots lists
 * every winning pot (1-based, as Slot.pot elsewhere) with what the house pays onto it in all, and
 * userSlots the receiving player's part of that. user is the receiving player after settlement
 * (new koin and gold), and win their net result for the round: what was paid back minus what
 * was staked.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CasinoResultData
{
    public CasinoVi vi;
    public List<Slot> slots;
    public List<Slot> userSlots;
    public UserData user;
    public int win;
}
