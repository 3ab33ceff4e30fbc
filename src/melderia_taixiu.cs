/*
 * The tai xiu panel. subscribe() registers the tai xiu callbacks and joins the tai xiu room
 * (minigame request 96); the join reply and the round pushes that follow carry the round, which
 * the texts show: the round number, the seconds left, each side's total bet and player count and,
 * once the dice are thrown, the three faces with their sum and side (11 and up TÀI, else XỈU).
 * Leaving the panel drops the callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class melderia_taixiu : MonoBehaviour {

	public Text txtMatchId, txtTime, txtTotalTai, txtTotalXiu, txtCountTai, txtCountXiu, txtResult;

	private float timeLeft;

	public void subscribe(){
		TemplateWarpClient._wc.onTaiXiuRequestDone = onTaiXiuRequestDone;
		TemplateWarpClient._wc.onTaiXiuNotifyDone = onTaiXiuNotifyDone;
		BuildWarpHelper.MINI_Sub (MINIGAME_ID.MINI_TAIXIU, 0, 1, () => {
			UIHelper.Log ("MINI_Sub MINI_TAIXIU is time out", true);
		});
	}

	void OnDisable(){
		if (TemplateWarpClient._wc != null) {
			TemplateWarpClient._wc.onTaiXiuRequestDone = null;
			TemplateWarpClient._wc.onTaiXiuNotifyDone = null;
		}
	}

	void Update(){
		if (timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			txtTime.text = Mathf.CeilToInt (Mathf.Max (timeLeft, 0)).ToString ();
		}
	}

	private void onTaiXiuRequestDone(int status, TaiXiuData data, byte[] payload){
		if (status == 0 && data != null) {
			ShowRound (data);
		}
	}

	private void onTaiXiuNotifyDone(TaiXiuData data){
		// A payback or unsubscribe push carries no round to show.
		if (data != null && data.type != (int)TaiXiuNotifyType.PAYBACK && data.type != (int)TaiXiuNotifyType.UNSUBSCRIBE) {
			ShowRound (data);
		}
	}

	private void ShowRound(TaiXiuData data){
		txtMatchId.text = "#" + data.matchId;
		timeLeft = data.timeCountDown;
		txtTime.text = data.timeCountDown.ToString ();
		txtTotalTai.text = Ultility.CoinToStringNoMark (data.totalTai);
		txtTotalXiu.text = Ultility.CoinToStringNoMark (data.totalXiu);
		txtCountTai.text = data.countTai.ToString ();
		txtCountXiu.text = data.countXiu.ToString ();

		if (data.faces != null && data.faces.Count == 3) {
			int sum = data.faces [0] + data.faces [1] + data.faces [2];
			txtResult.text = string.Format ("{0} - {1} - {2} = {3} {4}", data.faces [0], data.faces [1], data.faces [2], sum, sum >= 11 ? "TÀI" : "XỈU");
		} else {
			txtResult.text = string.Empty;
		}
	}
}
