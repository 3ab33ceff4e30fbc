/// <summary>
/// Tai xiu notification codes; unsubscribe is 6, and PAYBACK is added at 7.
/// </summary>
public enum TaiXiuNotifyType
{
    UPDATE_INFO = 1,
    START_MATCH = 2,
    END_MATCH = 3,
    UNSUBSCRIBE = 6,
    PAYBACK = 7
}
