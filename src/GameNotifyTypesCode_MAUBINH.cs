/// <summary>
/// MAUBINH notification codes for submitting, cancelling and comparing suites.
/// </summary>
public enum GameNotifyTypesCode_MAUBINH
{
    END_MATCH = 10,
    USER_SUBMIT_SUITE = 32,
    NOTIFY_CANCEL_SUBMIT_SUITE = 44,
    NOTIFY_COMPARE_CHI = 45,
}
