/// <summary>
/// PHOM-specific response result codes that concern taking cards.
/// </summary>
public enum GameWarpResponseResultCode_PHOM
{
    TAKE_CARD_FIRST = 20,
    CANNOT_TAKE_CARD = 209
}
