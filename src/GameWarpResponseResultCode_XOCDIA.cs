/// <summary>
/// XOCDIA-specific response result codes for chip errors and for a room that has already started.
/// </summary>
public enum GameWarpResponseResultCode_XOCDIA
{
    INVALID_CHIP = 15,
    ROOM_STARTED = 12
}
