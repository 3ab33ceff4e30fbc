/// <summary>
/// SAM notification codes; they share TLMN's values 10 to 13 and 22 and add turn requests.
/// </summary>
public enum GameNotifyTypesCode_SAM
{
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    WHITE_WIN = 22,
    REQUEST_TURN = 26,
    CANCEL_TURN = 27,
    RED_ALERT = 28,
}
