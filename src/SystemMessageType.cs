/// <summary>
/// System message categories; ALL_MESSAGE is -1, outside the 0 to 3 range of the real categories.
/// </summary>
public enum SystemMessageType
{
    ALL_MESSAGE = -1,
    PROMOTION_MESSAGE = 0,
    ADMIN_MESSAGE = 1,
    RULES_MESSAGE = 2,
    HEADLINE_MESSAGE = 3
}
