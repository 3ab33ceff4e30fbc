/// <summary>
/// TAIXIU notification codes numbered 1 to 4; END_MATCH is 3 here, not 10.
/// </summary>
public enum GameNotifyTypesCode_TAIXIU
{
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUBSCRIBE = 4,
}
