/*
 * Shared text: the currency names appended to amounts across the table and invitation screens,
 * plus the messages shown when a win or iCash transfer is refused.
 */
using UnityEngine;

public class textContent 
{
	/// <summary>
	/// These fields are static and writable, so changing winName or chipName relabels every amount
	/// built afterward, but not ones already shown.
	/// </summary>
	public static string winName = "Win";
	public static string chipName = "Chip";
/// <summary>
/// Từ chối các loại giao dịch khi đang đánh trong bàn : Chuyển win, nhận win, chuyển chip, nhạn chip
/// </summary>
	public static string TRANSFER_IN_PLAY_MOD = "Không thể giao dịch Win trong bàn chơi.";
	/// <summary>
	/// Số lượng win giao dịch chuyển nhỏ hơn quy định
	/// </summary>
	public static string TRANSFER_SMALLER_MIN_VALUE = "Số Win giao dịch nhỏ hơn quy định.";
	/// <summary>
	/// Số lượng win giao dịch chuyển lớn hơn quy định
	/// </summary>
	public static string TRANSFER_OVER_MAX_VALUE = "Số Win giao dịch lớn hơn quy định.";
	/// <summary>
	/// Tên người chơi mà mình chuyển không tồn tại.
	/// </summary>
	public static string INVALID_REG_USERNAME = "Không tìm thấy người chơi.";

	/// <summary>
	/// Thông báo giao dịch chuyển ICash thất bại do lỗi sever
	/// </summary>
	public static string TRANSFER_FAIL = "Giao dịch iCash thất bại. Vui lòng thử lại.";
}
