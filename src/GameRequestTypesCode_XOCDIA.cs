/// <summary>
/// XOCDIA request codes for bets, sitting down, owner handover, and selling and buying the pot.
/// </summary>
public enum GameRequestTypesCode_XOCDIA
{
    USER_SET_BET = 214,
    USER_CLEAR_BET = 219,
    USER_SIT_DOWN = 224,
    USER_TAKE_OWNER = 225,
    USER_PASS_OWNER = 226,
    OWNER_SELL_POT = 227,
    USER_BUY_POT = 228,
    OWNER_TAKE_ALL = 229,
}
