/// <summary>
/// Toast colour styles with implicit codes, from BLACK as 0 to GREEN as 3.
/// </summary>
public enum ToastType
{
    BLACK,
    RED,
    YELLOW,
    GREEN
}
