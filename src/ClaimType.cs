/// <summary>
/// Reward claim sources with explicit codes 0 to 3.
/// </summary>
public enum ClaimType
{
    CONSECUTIVE_LOGIN = 0,
    MESSAGE = 1,
    DAILY = 2,
    ACHIEVEMENT = 3
}
