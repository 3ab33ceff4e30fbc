/*
 * Serializable room-list row: bet, seat counts, and locked and started flags.
 */
using System;

[Serializable]
public class RoomListItem
{
    public int id;
    public int bet;
    public int max_player;
    public int curr_num_of_player;
    public bool locked;
    public bool started;
}
