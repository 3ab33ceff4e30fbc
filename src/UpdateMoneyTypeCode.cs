/// <summary>
/// Money change sources with explicit codes 0 to 12, each with its own inline note. They cover
/// top-ups by scratch card, SMS and in-app purchase; credits from admin, bonus, video ads and
/// Facebook invites; Gold and Koin transfers between users; and message claims, charging and gift
/// codes. Because every value is explicit, reordering the members leaves their codes unchanged.
/// </summary>
public enum UpdateMoneyTypeCode
{
    /// <summary>
    /// Thẻ cào
    /// </summary>
    CC = 0,
    /// <summary>
    /// SMS 
    /// </summary>
    SMS = 1,
    /// <summary>
    /// Thẻ cào không qua alepay
    /// </summary>
    CARD = 2,
    /// <summary>
    /// Thẻ ứng dụng
    /// </summary>
    IAP = 3,
    /// <summary>
    /// Admin cộng
    /// </summary>
    ADMIN = 4,
    /// <summary>
    /// Cộng tiền bonus
    /// </summary>
    BONUS = 5,
    /// <summary>
    /// Video ads
    /// </summary>
    VIDEO_ADS = 6,
    /// <summary>
    /// Mời bạn bè qua facebook
    /// </summary>
    INVITE_FB = 7,
    /// <summary>
    /// Chuyển Gold cho user khác
    /// </summary>
    TRANSFER_GOLD = 8,
    /// <summary>
    /// Chuyển Koin cho user khác
    /// </summary>
    TRANSFER_GOLD_KOIN = 9,
    /// <summary>
    /// Nhận thưởng message (GOLD / KOIN)
    /// </summary>
    MESSAGE_CLAIM = 10,
    /// <summary>
    /// Thu koin trừ Chi koin ở /warp/charging
    /// </summary>
    NORDETIA_CHARGING = 11,
    /// <summary>
    /// Mã code ở /warp/giftcode
    /// </summary>
    BY_GIFT_CODE = 12,
    
}
