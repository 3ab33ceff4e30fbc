/// <summary>
/// Notification types of the game server (byte 1 of a notify frame) whose names TemplateWarpClient
/// uses as timeout keys: a request sent with one of them as its key is settled by that
/// notification.
/// </summary>
public enum WarpNotifyTypeCode
{
    START_MATCH = 6,
    SET_READY = 7,
    SET_UNREADY = 15
}
