/// <summary>
/// BAUCUA notification codes, not in numeric order; START_MATCH is 6.
/// </summary>
public enum GameNotifyTypesCode_BAUCUA
{
    END_MATCH = 10,
    START_MATCH = 6,
    NOTIFY_USER_SET_BET = 38,
    NOTIFY_USER_CLEAR_BET = 58,
    ROOM_STATE_CHANGED = 14
}
