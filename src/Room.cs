/*
 * Serializable room: its RoomInfo under room plus the list of users.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Room
{
    public RoomInfo room;
    public List<UserData> users;
}
