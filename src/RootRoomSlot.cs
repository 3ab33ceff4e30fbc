/*
 * Serializable wrapper holding a list of RoomSlot entries under rooms.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class RootRoomSlot
{
    public List<RoomSlot> rooms;
}
