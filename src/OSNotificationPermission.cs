/// <summary>
/// Notification permission states with implicit codes, from NotDetermined as 0 to Denied as 2.
/// </summary>
public enum OSNotificationPermission
{
    NotDetermined,
    Authorized,
    Denied
}
