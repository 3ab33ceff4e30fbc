/// <summary>
/// Connection lifecycle states with implicit codes, from CONNECTED as 0 to RECOVERED as 5.
/// </summary>
public enum WarpConnectionState
{
    CONNECTED,
    CONNECTING,
    DISCONNECTED,
    DISCONNECTING,
    RECOVERING,
    RECOVERED
}
