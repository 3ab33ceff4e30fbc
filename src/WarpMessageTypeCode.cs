/// <summary>
/// request: content gửi đi
/// response: result có kèm theo code và message
/// </summary>
public enum WarpMessageTypeCode
{
    /// <summary>
    /// REQUEST is 0, RESPONSE 1 and UPDATE 2; only members added at the end keep these codes
    /// stable.
    /// </summary>
    REQUEST,
    RESPONSE,
    UPDATE
}
