/*
 * End of a Ba Cay (BACAY, BACAY_GA) or Lieng hand: the payload of notify 10 (END_MATCH). room is
 * the room after the hand (started false; koinGA the chicken pot left), hands one result per player
 * dealt into the hand.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CardResultData
{
    public RoomInfo room;
    public List<HandResult> hands;
}
