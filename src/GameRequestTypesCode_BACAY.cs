/// <summary>
/// BACAY request codes; BACAY_GA uses both with the same values.
/// </summary>
public enum GameRequestTypesCode_BACAY
{
    SUBMIT_TURN = 204,
    USER_SET_BET = 214,
}
