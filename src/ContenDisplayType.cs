/// <summary>
/// Content display mode: 0 shows text and 1 shows a link.
/// </summary>
public enum ContenDisplayType
{
    TEXT = 0,
    LINK = 1
}
