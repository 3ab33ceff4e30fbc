/// <summary>
/// XOCDIA notification codes, the same number for number as the BAUCUA set.
/// </summary>
public enum GameNotifyTypesCode_XOCDIA
{
    END_MATCH = 10,
    START_MATCH = 6,
    NOTIFY_USER_SET_BET = 38,
    NOTIFY_USER_CLEAR_BET = 58,
    ROOM_STATE_CHANGED = 14
}
