/// <summary>
/// MAUBINH request codes for submitting a suite or cancelling a submitted one.
/// </summary>
public enum GameRequestTypesCode_MAUBINH
{
    SUBMIT_SUITE = 211,
    CANCEL_SUBMIT_SUITE = 218,
}
