/// <summary>
/// Tai xiu request codes for subscribing, betting, clearing bets, user history and top users.
/// </summary>
public enum TaiXiuRequestType
{
    SUBSCRIBE = 23,
    ADD_BET = 214,
    CLEAR_BET = 219,
    GET_USER_HISTORY = 222,
    GET_TOP_USERS = 223
}
