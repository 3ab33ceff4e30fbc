/// <summary>
/// Two card sorting modes: ByCard is 0 and ByFace is 1.
/// </summary>
public enum SortingType
{ 
    ByCard,
    ByFace
}
