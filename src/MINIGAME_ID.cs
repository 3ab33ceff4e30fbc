/// <summary>
/// Minigame identifiers 96 to 98, with NONE as 0, which is the enum's default value.
/// </summary>
public enum MINIGAME_ID
{
    MINI_TAIXIU = 96,
    MINI_SPIN = 97,
    MINI_POKER = 98,
    NONE = 0
}
