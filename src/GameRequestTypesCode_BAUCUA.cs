/// <summary>
/// BAUCUA request codes for placing bets (214) and clearing them (219).
/// </summary>
public enum GameRequestTypesCode_BAUCUA
{
    USER_SET_BET = 214,
    USER_CLEAR_BET = 219
}
