/// <summary>
/// Kiểu dữ liệu của request hoặc response
/// </summary>
public enum WarpContentTypeCode
{
    /// <summary>
    /// Implicit codes run 0 to 3 in declaration order, so inserting a member renumbers every member
    /// below it.
    /// </summary>
    FLAT_STRING,
    BINARY,
    JSON,
    MESSAGE_PACK
}
