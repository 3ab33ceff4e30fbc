/// <summary>
/// Result codes carried in byte 2 of a response frame. NOT_CONNECTED is the client's own code for
/// a request that could not reach the server (login.cs shows 100 as a failed connection).
/// </summary>
public enum WarpResponseResultCode
{
    SUCCESS = 0,
    AUTH_FAILED = 1,
    INVALID_SESSION = 2,
    USER_LOCKED = 3,
    BAD_REQUEST = 4,
    ROOM_STARTED = 12,
    INVALID_CHIP = 15,
    INVALID_CHIP_MAX_BET = 22,
    INVALID_CHIP_MIN_BET = 24,
    DAILY_LOGIN_CLAIM_FAIL = 26,
    DAILY_LOGIN_CLAIMED = 27,
    MAX_BET_DOORS = 32,
    LOGGED_IN_ELSEWHERE = 42,
    NOT_CONNECTED = 100
}
