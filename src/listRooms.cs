/*
 * Serializable wrapper around one list of RoomListItem entries, named rooms.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class listRooms
{
    public List<RoomListItem> rooms;
}
