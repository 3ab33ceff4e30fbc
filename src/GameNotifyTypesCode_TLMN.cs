/// <summary>
/// TLMN notification codes for match end, turns and WHITE_WIN at 22.
/// </summary>
public enum GameNotifyTypesCode_TLMN
{
    END_MATCH = 10,
    SUBMIT_TURN = 11,
    PASS_TURN = 12,
    SET_TURN = 13,
    WHITE_WIN = 22
}
