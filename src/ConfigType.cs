/// <summary>
/// Configuration categories keyed by explicit codes 0 to 3.
/// </summary>
public enum ConfigType
{
    RATE_GOLD_KOIN = 0,
    REWARD_CONFIG = 1,
    TRANSFER_GOLD = 2,
    CASHOUT_CHANNEL = 3
}        
