/// <summary>
/// Cash-out transaction states with implicit codes from NEW as 0 to ERROR as 4. Inserting a member
/// shifts the number of every member after it.
/// </summary>
public enum CastOutStatus
{
    /// <summary>
    /// CastOut moi tao
    /// </summary>
    NEW,
    /// <summary>
    /// Admin da xac nhan giao dich
    /// </summary>
    ACCEPT,
    /// <summary>
    /// Nguoi dung da nhan thanh toan
    /// </summary>
    RECEIVE,
    /// <summary>
    /// Admin da tu choi giao dich, nguoi dung chua nhan
    /// </summary>
    REJECT,
    /// <summary>
    /// Admin da tu choi giao dich, nguoi dung da xac nhan nhan lai tien
    /// </summary>
    ERROR
    
}
