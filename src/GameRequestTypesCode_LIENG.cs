/// <summary>
/// LIENG request codes; the last two reuse the LIENG notify numbers 39 and 43.
/// </summary>
public enum GameRequestTypesCode_LIENG
{
    USER_RAISE = 215,
    USER_CALL = 216,
    USER_FOLD = 217,
    NOTIFY_ON_CHICKEN_BET = 39,
    CALCULATE_POT = 43
}
