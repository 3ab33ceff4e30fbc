/// <summary>
/// Names achievement kinds with explicit codes 0 to 16, so each value comes from its number, not
/// from member order.
/// </summary>
public enum AchievementType
{
    WIN = 0,
    LOSS = 1,
    DRAW = 2,
    PLAY = 3,
    PUNISH_CARD_2 = 4,
    TAKE_GA = 5,
    WIN_LIENG = 6,
    SAP_LANG = 7,
    UH_KKK = 8,
    SAM_RESPONSIBILITY = 9,
    TAKE_OWNER = 10,
    TO_WHITE = 11,
    PUT_3 = 12,
    WIN_TEN_1A = 13,
    WIN_SAP = 14,
    SAM_LAST_CHI = 15,
    UH_TRON = 16
}    
