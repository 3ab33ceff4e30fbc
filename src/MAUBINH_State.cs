/// <summary>
/// Serializable MAUBINH phases with implicit codes: SORTING is 0, SORTED 1 and COMPARE 2.
/// </summary>
[System.Serializable]
public enum MAUBINH_State
{
    SORTING,
    SORTED,
    COMPARE,
}
