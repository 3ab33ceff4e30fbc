/// <summary>
/// Lists casino round phases with implicit codes, from DEAL as 0 to CALCULATE as 4.
/// </summary>
public enum CASINOGameState
{
    DEAL,
    BET,
    WAIT,
    END,
    CALCULATE
}
