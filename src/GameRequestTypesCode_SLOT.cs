/// <summary>
/// SLOT request codes for starting a match, room users, both histories and top users.
/// </summary>
public enum GameRequestTypesCode_SLOT
{
    START_MATCH = 202,
    GET_ROOM_USERS = 220,
    GET_JACKPOT_HISTORY = 221,
    GET_USER_HISTORY = 222,
    GET_TOP_USERS = 223
}
