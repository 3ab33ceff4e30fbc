/// <summary>
/// Feedback categories with explicit codes 0 to 3, with OTHER last.
/// </summary>
public enum FeedbackType
{
    USER_INTERFACE = 0,
    GAME = 1,
    ACCOUNT = 2,
    OTHER = 3
}
