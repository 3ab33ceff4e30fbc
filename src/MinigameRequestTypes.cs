/// <summary>
/// Minigame command codes that mix subscription values with request numbers in the 200s.
/// </summary>
public enum MINIGAME
{
    UNSUB = 6,
    SUBSCRIBE_ROOM = 23,
    UNSUBSCRIBE_ROOM = 24,
    START_MATCH = 202,
    GET_JACKPOT_HISTORY = 221,
    GET_USER_HISTORY = 222
}
