/// <summary>
/// SAM request codes for passing, submitting, requesting and cancelling turns.
/// </summary>
public enum GameRequestTypesCode_SAM
{
    PASS_TURN = 203,
    SUBMIT_TURN = 204,
    REQUEST_TURN = 206,
    CANCEL_TURN = 207
}
