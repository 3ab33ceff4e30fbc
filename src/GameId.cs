/// <summary>
/// Game identifiers with sparse explicit codes, running from TLMNDL at 7 to XENG_HOAQUA at 28.
/// </summary>
public enum GameId
{
    TLMNDL = 7,
    PHOM = 9,
    BACAY = 11,
    MAUBINH = 13,
    LIENG = 15,
    SAM = 16,
    BACAY_GA = 17,
    SLOT = 18,
    XOCDIA = 19,
    BAUCUA = 20,
    TLMNDL_SOLO = 25,
    PHOM_SOLO = 26,
    SAM_SOLO = 27,
    XENG_HOAQUA = 28
}
