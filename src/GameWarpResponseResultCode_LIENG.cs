/// <summary>
/// LIENG-specific result code 22, used for an invalid maximum bet.
/// </summary>
public enum GameWarpResponseResultCode_LIENG
{
    INVALID_MAX_BET = 22,
}
