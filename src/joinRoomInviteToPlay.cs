/*
 * Serializable holder for a single int field, roomId; it has no behaviour.
 */
using System;

[Serializable]
public class joinRoomInviteToPlay
{
    public int roomId;
}
