/// <summary>
/// TAIXIU minigame codes: updates and round start and end are 1 to 3, unsubscribe is 6 and betting
/// is 214.
/// </summary>
public enum MINIGAMETAIXIU
{
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUB = 6,
    ADD_BET = 214
}
