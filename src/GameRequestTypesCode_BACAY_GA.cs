/// <summary>
/// BACAY_GA request codes, identical in value to the BACAY request set.
/// </summary>
public enum GameRequestTypesCode_BACAY_GA
{
    SUBMIT_TURN = 204,
    USER_SET_BET = 214
}
