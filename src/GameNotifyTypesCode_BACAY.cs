/// <summary>
/// BACAY notification codes; these same numbers recur in the other games' notify enums.
/// </summary>
public enum GameNotifyTypesCode_BACAY
{
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    NOTIFY_USER_SET_BET = 38,
}
