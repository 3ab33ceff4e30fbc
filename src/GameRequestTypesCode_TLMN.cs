/// <summary>
/// TLMN request codes for passing a turn (203) and submitting one (204).
/// </summary>
public enum GameRequestTypesCode_TLMN
{
    PASS_TURN = 203,
    SUBMIT_TURN = 204,
}
