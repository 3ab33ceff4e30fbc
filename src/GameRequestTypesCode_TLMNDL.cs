/// <summary>
/// TLMNDL request codes, with the same two values as the TLMN request set.
/// </summary>
public enum GameRequestTypesCode_TLMNDL
{
    PASS_TURN = 203,
    SUBMIT_TURN = 204,
}
