/// <summary>
/// PHOM request codes for turns, getting, taking and attaching cards, and suites.
/// </summary>
public enum GameRequestTypesCode_PHOM
{
    SUBMIT_TURN = 204,
    GET_CARD = 208,
    TAKE_CARD = 209,
    ATTACH_CARD_TO_SUITE = 210,
    SUBMIT_SUITE = 211
}
