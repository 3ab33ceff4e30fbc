/*
 * Drives a top-up popup with these flows: prepaid card top-up, SMS top-up, a dealer list, gold
 * transfer to another user and gold-to-chip exchange. Network results arrive as callbacks on
 * TemplateWarpClient._wc. addListener wraps each one into ExecuteOnMainThread, and Update drains
 * that queue, so every handler runs on Unity's main thread. Most tabs load their config lazily
 * from tabHandle, and a per-tab done flag stops repeat requests. The amounts the user types are
 * turned into derived values (exchangeGold/exchangeChip, inputGold/transferGold). The confirm
 * flows later read those values back when the request is sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// One instance per popup; OnShow must run before each display so the callbacks point back at this
/// instance.
/// </summary>
public class popup_topup : MonoBehaviour {

	/// <summary>
	/// Static, so it is shared by every instance; callbacks may enqueue from any thread, and only
	/// Update dequeues.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();
	/// <summary>
	/// The three arrays below are parallel by index: entry i gives the sprite key suffix, display
	/// name and provider code of the same card type.
	/// </summary>
	private string[] listCardImage = new string[]{"viettel", "mobi", "vina", "vcoin", "zing", "vcard"};
	private string[] listCardName = new string[]{"Thẻ Viettel", "Thẻ Mobiphone", "Thẻ Vinaphone", "Thẻ Vcoin", "Thẻ Zing", "Thẻ Vcard"};
	private string[] listTelco = new string[]{"VT", "MOBI", "VINA", "VTC", "ZING", "VCARD"};
	/// <summary>
	/// Distinct SMS provider codes, in the order first seen in the SMS config; button i in listSMS
	/// shows provider i.
	/// </summary>
	private List<string> listProvider = new List<string>();
	public GameObject tabCard, tabAgency, tabExchange, tabTransfer, tabTAP, dealerGroup, contentCard, contentKoin, contentDealer, contentSMS, contentMessage, cellDealer;
	public PopUpBehaviourScript pm;
	public Button title, btnTopup, btnExchange, btnTransfer, cellCard, cellSMS;
	public Text cardName, cellKoinExchange, labelContent, labelChip, labelExchange, labelDisplayName, labelConvertGold, currentGold, currentGoldExchange, alertDealer;
	public InputField tfSerial, tfCode, tfID, tfValue, tfReason, tfValueExchange;
	public Slider goldExchangeSlider;

	private GameObject[] listTabGroup;
	private Button[] listCard;
	private Button[] listSMS;
	private Button[] listMessage;
	private GameObject[] listDealer;
	private string telCoCode;
	/// <summary>
	/// Number of top-level entries (message groups) in the SMS config, counted in onGetSMSConfig
	/// and reused by smsHandle.
	/// </summary>
	private int numOfType = 0;

	/// <summary>
	/// Each flag is set once its config reply has been handled; tabHandle checks it to skip a
	/// second request, and the input handlers check it before computing amounts.
	/// </summary>
	private bool exchangeLoadDone = false;
	private bool transferLoadDone = false;
	private bool dealerConfigDone = false;
	private bool smsLoadDone = false;

	/// <summary>
	/// Holds 1 minus the server's transfer rate. At the default 1, transferGold stays 0 and
	/// OnTransfer does nothing until type-2 config arrives.
	/// </summary>
	private double rateTransfer = 1;
	private double rateGoldChip = 100;
	private int minimumExchange = 1000;
	private int minimumTransfer;
	private int transferUserId;
	private InputField currentSelect;
	private List<InputField> listInput;
	private int exchangeGold;
	private long exchangeChip;
	private int inputGold;
	private int transferGold;

	// Use this for initialization
	void Awake () {
		// Callbacks are registered before any request is sent, so the exchange table reply further
		// down is caught.
		addListener ();
		initCard();
		btnTopup.onClick.AddListener (() => {
			OnTopup();
		});
		btnExchange.onClick.AddListener (() => {
			OnExchange();
		});
		btnTransfer.onClick.AddListener (() => {
			OnTransfer();
		});
		// Collects the editable fields; nothing in the code shown reads listInput afterwards.
		listInput = new List<InputField>();
		listInput.Add(tfCode);
		listInput.Add(tfSerial);
		listInput.Add(tfID);
		listInput.Add(tfValue);
		listInput.Add(tfReason);
		listInput.Add(tfValueExchange);
		tfValueExchange.text = "" + 0;

		// Requests the money-to-gold table shown in contentKoin; the reply is handled by
		// onGetKoinExchangeDone.
		TemplateWarpRequestBuilder.getKoinExchange ();

		goldExchangeSlider.onValueChanged.AddListener(delegate {
			OnGoldValueChangeCheck();
		});
		tfID.onValueChanged.AddListener(delegate {
			onDetectUserId();
		});
		tfValue.onValueChanged.AddListener(delegate {
			onExchangeGoldValueReceived();
		});
	}
	/// <summary>
	/// Looks up the typed user ID as the user edits it; the reply sets transferUserId in
	/// onGetUserInfoDone.
	/// </summary>
	void onDetectUserId(){
		// The focus check skips text set from code, such as a dealer button filling tfID, which
		// sends its own lookup instead.
		if (tfID.text.Trim().Length >= 1 && tfID.isFocused){
			userRequest _r = new userRequest();
			_r.userId = int.Parse(tfID.text.Trim());
			TemplateWarpRequestBuilder.getUserInfo(_r);
		}
	}
	/// <summary>
	/// Recomputes the net amount received from the typed transfer amount, clamping it to the user's
	/// gold.
	/// </summary>
	void onExchangeGoldValueReceived(){
		if (tfValue.text.Trim().Length > 0 && tfValue.isFocused && transferLoadDone == true) {
			if (decimal.Parse(tfValue.text) > Global._G.user.gold){
				tfValue.text = Global._G.user.gold.ToString();
			}
			inputGold = int.Parse(tfValue.text);
			// rateTransfer is 1 minus the server rate, so this is floor(input * serverRate); with
			// a server rate 0.5 and input 1000, transferGold is 500.
			transferGold = Convert.ToInt32(Math.Floor(inputGold * (1 - rateTransfer)));
			string str = Ultility.CoinToStringNoMark (transferGold);
			labelConvertGold.text = "Nhận " + str + " " + Global._G.goldName;
		} else {
			labelConvertGold.text = string.Empty;
		}
	}

	/// <summary>
	/// Runs queued network handlers first, then refreshes the chip preview for the exchange tab.
	/// </summary>
	void Update(){
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action();
		}
		// The preview is recomputed only on frames where a key or mouse button is held, which
		// covers typing into tfValueExchange.
		if (Input.anyKey) {
			if (tfValueExchange.text.Trim ().Length > 0 && exchangeLoadDone == true) {
				if (decimal.Parse(tfValueExchange.text) > Global._G.user.gold){
					tfValueExchange.text = Global._G.user.gold.ToString();
				}
				exchangeGold = int.Parse (tfValueExchange.text);
				// Chips come from gold times the server rate; 250 gold at a rate of 100 gives
				// 25000 chips.
				exchangeChip = Convert.ToInt64 (exchangeGold * rateGoldChip);
				labelChip.text = Ultility.CoinToStringNoMark (exchangeChip);
			} else {
				labelChip.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Assigns the callbacks with '=', not '+=', so calling this again from OnShow replaces them
	/// rather than adding duplicates.
	/// </summary>
	void addListener(){
		// Each handler is deferred through the queue because the client may invoke it off the main
		// thread, and the UI must only be touched from the main thread.
		TemplateWarpClient._wc.onGetKoinExchangeDone = (int status, RootTopup data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onGetKoinExchangeDone(status, data);
			});
		};
		TemplateWarpClient._wc.onCardTopupDone = (int status) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onCardTopupDone(status);
			});
		};
		TemplateWarpClient._wc.onGetConfigDone = (int status, RootConfig data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onGetConfigDone(status, data);
			});
		};
		TemplateWarpClient._wc.onGetUserInfoDone = (int status, RootUserInfo data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onGetUserInfoDone(status, data);
			});
		};
		TemplateWarpClient._wc.onTransferGoldDone = (int status, UserData data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onTransferGoldDone(status, data);
			});
		};
		TemplateWarpClient._wc.onConvertGoldToCoinDone = (int status, UserData data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onConvertGoldToCoinDone(status, data);
			});
		};
		TemplateWarpClient._wc.onGetDealerConfigureDone = (int status, JSONObject data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onGetDealerConfigureDone(status, data);
			});
		};
		TemplateWarpClient._wc.onIAPTopupDone = (int status) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onIAPTopupDone(status);
			});
		};
		TemplateWarpClient._wc.onCardProviderConfigDone = (int status, RootCardProvider data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onCardProviderConfigDone(status, data);
			});
		};
		TemplateWarpClient._wc.onGetSMSConfig = (int status, JSONObject data) => {
			ExecuteOnMainThread.Enqueue(()=>{
				onGetSMSConfig(status, data);
			});
		};
	}

	/// <summary>
	/// Clears the client callbacks so replies after a scene change are not queued for this popup.
	/// </summary>
	void removeListener(){
		TemplateWarpClient._wc.onGetKoinExchangeDone = null;
		TemplateWarpClient._wc.onCardTopupDone = null;
		TemplateWarpClient._wc.onGetConfigDone = null;
		TemplateWarpClient._wc.onGetUserInfoDone = null;
		TemplateWarpClient._wc.onTransferGoldDone = null;
		TemplateWarpClient._wc.onConvertGoldToCoinDone = null;
		TemplateWarpClient._wc.onIAPTopupDone = null;
		TemplateWarpClient._wc.onCardProviderConfigDone = null;
		TemplateWarpClient._wc.onGetSMSConfig = null;
	}

	/// <summary>
	/// Maps the slider fraction onto the user's gold and writes it into the exchange field; Update
	/// then derives the chip amount.
	/// </summary>
	void OnGoldValueChangeCheck(){
		// With 5000 gold and the slider at 0.4, currentValue is 2000; the cast truncates toward
		// zero.
		int currentValue = (int)(Global._G.user.gold * goldExchangeSlider.value);
		if (tfValueExchange.text.Trim().Length >= 0 && exchangeLoadDone == true) {
			if (decimal.Parse(tfValueExchange.text.Trim().Length > 0?tfValueExchange.text:"0") <= Global._G.user.gold){
				tfValueExchange.text = "" + currentValue;
			}
		}
	}

	/// <summary>
	/// Fills contentKoin with pairs of cells (money in VNĐ, then gold) for each entry of type
	/// "card"; other types are ignored.
	/// </summary>
	void onGetKoinExchangeDone(int resultCode, RootTopup data){
		List<ValueTopup> values = data.value;

		if (resultCode == ResultCode.Result.Ok){
			for (int i = 0; i < values.Count; i++){
				// Two cells are added per entry, so the content grid reads as rows of price and
				// reward.
				if (values[i].type == "card"){
					string strMoney = Ultility.CoinToStringNoMark((int)values[i].money)+" VNĐ";
					string strKoin = Ultility.CoinToStringNoMark(values[i].gold)+" "+Global._G.goldName;
					Text t1 = Instantiate (cellKoinExchange);
					t1.text = strMoney;
					t1.transform.SetParent (contentKoin.transform, false);
					Text t2 = Instantiate (cellKoinExchange);
					t2.text = strKoin;
					t2.transform.SetParent (contentKoin.transform, false);
				}
			}
		}
	}

	/// <summary>
	/// Only reports whether the request was accepted; the toast on success says the transaction is
	/// in progress.
	/// </summary>
	void onCardTopupDone(int resultCode){
		string _str = string.Empty;
		if (resultCode == ResultCode.Result.Ok) {
			_str = "Đang tiến hành giao dịch, vui lòng chờ trong giây lát";
		} else {
			_str = "Yêu cầu gửi không thành công, vui lòng thử lại";
		}
		UIHelper.Toast (_str, 0);
	}

	/// <summary>
	/// One handler serves two config requests; _data.type picks which tab's settings are updated (2
	/// for transfer, 0 for exchange).
	/// </summary>
	void onGetConfigDone(int resultCode, RootConfig _data){
		DataConfig data = _data.data;

		// For transfer, zero values from the server keep the current minimum and rate, and the fee
		// percentage in the text is floor(rateTransfer * 100).
		if (_data.type == 2) {
			transferLoadDone = true;
			if (data.min != 0)
				minimumTransfer = data.min;
			if (data.rate != 0)
				rateTransfer = 1 - data.rate;
			string content = string.Empty;
			content += "- Giá trị giao dịch tối thiếu "+ Ultility.CoinToStringNoMark(minimumTransfer)+" "+Global._G.goldName+" với phí giao dịch "+Math.Floor(rateTransfer * 100)+"% giá trị chuyển khoản \n";
			content += "- Không giới hạn giá trị tối đa và số lần giao dịch trong ngày\n";
			content += "- ID nhận là ID của tài khoản được nhận (tra cứu trong phần thông tin người chơi)\n";
			content += "- Các giao dịch chuyển nhầm tài khoản được tính hợp lệ và không được hoàn trả\n";
			labelContent.text = content;
		} else if (_data.type == 0) {
			exchangeLoadDone = true;
			rateGoldChip = data.rate;
			minimumExchange = data.min;
			labelExchange.text = "(Tỷ lệ: " + "1" + Global._G.goldName + " = " + Ultility.CoinToStringNoMark((int)rateGoldChip) + Global._G.chipName + ")";
		}
	}

	/// <summary>
	/// Shows the looked-up account name and, on success, records the ID used by OnTransfer; on
	/// failure it resets that ID to 0, which blocks OnTransfer.
	/// </summary>
	void onGetUserInfoDone(int resultCode, RootUserInfo data){
		if (resultCode == ResultCode.Result.Ok) {
			labelDisplayName.text = "Tên tài khoản: ";
			// Names longer than 13 characters are cut to their first 11 plus "..".
			if (data.user.displayName.Length > 13) {
				labelDisplayName.text += data.user.displayName.Substring (0, 11) + "..";
			} else {
				labelDisplayName.text += data.user.displayName;
			}
			// Parses tfID as it is now, which may have changed since the request was sent.
			transferUserId = int.Parse(tfID.text);
		} else {
			labelDisplayName.text = "Tài khoản không tồn tại";
			transferUserId = 0;
		}
	}

	/// <summary>
	/// On success, stores the new gold balance and updates both gold labels, the list_game label if
	/// present and a result popup.
	/// </summary>
	void onTransferGoldDone(int resultCode, UserData data){
		if (resultCode == ResultCode.Result.Ok) {
			Global._G.user.gold = data.gold;
			currentGold.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
			currentGoldExchange.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
			string title = "Chuyển " + Global._G.goldName;
			string content = "Chuyển "+Global._G.goldName+" thành công. Bạn hiện có "+Ultility.CoinToStringNoMark(Global._G.user.gold)+" "+Global._G.goldName;
			UIHelper.ShowPopup (title, content, string.Empty, null, string.Empty, null, string.Empty, null);
			if (list_game.instance != null){
				list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
			}
		} else {
			string str = string.Empty;
			// Codes 33, 34, 35 and 19 map to specific messages; any other code falls back to the
			// same text as 33.
			if (resultCode == 33){
				str = textContent.TRANSFER_IN_PLAY_MOD;
			}else if (resultCode == 34){
				str = textContent.TRANSFER_SMALLER_MIN_VALUE;
			}else if (resultCode == 35){
				str = textContent.TRANSFER_OVER_MAX_VALUE;
			}else if (resultCode == 19){
				str = textContent.INVALID_REG_USERNAME;
			}else{
				str = textContent.TRANSFER_IN_PLAY_MOD;
			}
			UIHelper.Toast (str, 0);
		}
	}

	/// <summary>
	/// On success, stores both new balances and refreshes the same labels as a transfer, plus the
	/// chip label in list_game.
	/// </summary>
	void onConvertGoldToCoinDone(int resultCode, UserData data){
		if (resultCode == ResultCode.Result.Ok) {
			Global._G.user.gold = data.gold;
			Global._G.user.koin = data.koin;
			currentGold.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
			currentGoldExchange.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
			string title = "Đổi " + Global._G.chipName;
			string content = "Đổi "+Global._G.chipName+" thành công. Bạn hiện có "+Ultility.CoinToStringNoMark(Global._G.user.gold)+" "+Global._G.goldName;
			content += " và "+Ultility.CoinToStringNoMark(Global._G.user.koin)+" "+Global._G.chipName;
			UIHelper.ShowPopup (title, content, string.Empty, null, string.Empty, null, string.Empty, null);
			if (list_game.instance != null){
				list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
				list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
			}
		} else {
			string str = "Đổi"+Global._G.chipName+" thất bại, vui lòng thử lại";
			UIHelper.Toast (str, 0);
		}
	}

	/// <summary>
	/// Rebuilds the dealer list from the reply; the parts before the result-code check run on any
	/// result.
	/// </summary>
	void onGetDealerConfigureDone(int resultCode, JSONObject _data){
		if (listDealer != null && listDealer.Length > 0) {
			RectTransform collectContent = (RectTransform)contentDealer.GetComponent (typeof(RectTransform));
			// Divides the height back by the previous row count, undoing the multiply below; 3
			// dealers at 80 each give 240, and dividing by 3 restores 80.
			collectContent.sizeDelta = new Vector2 (collectContent.sizeDelta.x, collectContent.sizeDelta.y / listDealer.Length);
			foreach (Transform child in contentDealer.transform)
			{
				Destroy(child.gameObject);
			}
			listDealer = null;
		}
		
		// Re-parses the "data" field from its string form into its own JSONObject.
		JSONObject msg = new JSONObject(_data["data"].ToString(), -2, false, false);
		
		if (resultCode == ResultCode.Result.Ok) {
			dealerConfigDone = true;
			JSONObject agent = new JSONObject(msg["agency"].ToString(), -2, false, false);
			int agentLength = 0;
            if (agent != null)
            {
                // Counts agencies by indexing until the indexer yields null; the same counting
                // loop is used for the SMS config.
                while (true)
                {
                    if (agent[agentLength] != null)
                    {
                        agentLength++;
                    }
                    else
                    {
                        break;
                    }
                }
            }
			// The dealer group is hidden when there are no agencies or the "locked" field reads
			// true.
			if (agent == null || agentLength <= 0 || msg["locked"].ToString() == "true") {
				alertDealer.text = "Chức năng đang tạm khóa";
				dealerGroup.SetActive(false);
			}else{
				alertDealer.text = String.Empty;
				dealerGroup.SetActive(true);
				RectTransform collectContent = (RectTransform)contentDealer.GetComponent (typeof(RectTransform));
				// The content height grows by one cell height per agency so every row fits in the
				// scroll area.
				collectContent.sizeDelta = new Vector2 (collectContent.sizeDelta.x, collectContent.sizeDelta.y * agentLength);
				listDealer = new GameObject[agentLength];
				for (int i = 0; i < agentLength; i++) {
					int index = i;
					listDealer[i] = Instantiate (cellDealer);
					listDealer[i].transform.SetParent (contentDealer.transform, false);
					Text[] ts = listDealer[i].GetComponentsInChildren<Text>();
					Button[] bs = listDealer[i].GetComponentsInChildren<Button>();
					JSONObject currAgent = new JSONObject(agent[i].ToString(), -2, false, false);
					ts [0].text = (index + 1).ToString ();
					ts [1].text = currAgent ["name"].ToString().Trim(new char[] { '\"' });
					ts [2].text = currAgent ["tel"].ToString().Trim(new char[] { '\"' });
					ts [3].text = currAgent ["add"].ToString().Trim(new char[] { '\"' });
					// Selecting a dealer fills tfID with that dealer's user ID, requests its info
					// and switches to tab 3.
					bs [0].onClick.AddListener (() => {
						// Values are read through ToString, which keeps JSON quotes, so they are
						// trimmed off before use.
						tfID.text = currAgent ["userId"].ToString().Trim(new char[] { '\"' });
						userRequest _r = new userRequest();
						_r.userId = int.Parse(tfID.text.Trim());
						TemplateWarpRequestBuilder.getUserInfo(_r);
						tabHandle(3);
						pm.CheckTabsIsOff(3);
					});
					// The second button's web target is set to the agency's "fb" value.
					bs [1].GetComponent<melderia_button_web> ().url = currAgent ["fb"].ToString ().Trim(new char[] { '\"' });
				}
			}
		}
	}

	/// <summary>
	/// Success needs no UI here; a failure shows a toast with the hotline.
	/// </summary>
	void onIAPTopupDone(int resultCode){
		if (resultCode == ResultCode.Result.Ok) {
		} else {
			UIHelper.Toast("Có lỗi xảy ra trong quá trình nạp "+Global._G.chipName+", vui lòng liên hệ "+Global._G.hotline+" để được hỗ trợ. Chân thành xin lỗi!!!", -130);
		}

	}

	void onCardProviderConfigDone(int resultCode, RootCardProvider data){

	}

	/// <summary>
	/// Builds one button per distinct provider found across all message groups, then shows the
	/// first provider's messages.
	/// </summary>
	void onGetSMSConfig(int resultCode, JSONObject _data){
		if (resultCode == ResultCode.Result.Ok ) {
			smsLoadDone =true;
			// The "value" field is an array of groups, and each group is an array of entries with
			// a "provider" field.
			JSONObject data = new JSONObject(_data["value"].ToString(), -2, false, false);

			if (data != null)
            {
                while (true)
                {
                    if (data[numOfType] != null)
                    {
                        numOfType++;
                    }
                    else
                    {
                        break;
                    }
                }
            }

			for (int i = 0; i < numOfType; i++) {
				int numOfProvider = 0;
				JSONObject providers = new JSONObject(data [i].ToString(), -2, false, false);
				if (providers != null) {
                    while (true)
                    {
                        if (providers[numOfProvider] != null)
                        {
                            numOfProvider++;
                        }
                        else
                        {
                            break;
                        }
                    }
					
				}
				// Adds a provider only if it is not in listProvider yet, so the first occurrence
				// fixes its button order.
				for (int j = 0; j < numOfProvider; j++) {
					if (listProvider.Count < 1) {
						JSONObject entry = new JSONObject (providers [j].ToString(), -2, false, false);
						listProvider.Add (entry ["provider"].str);
					} else {
						bool isNew = true;
						JSONObject entry = new JSONObject (providers [j].ToString(), -2, false, false);
						foreach (string s in listProvider) {
							if (s == entry["provider"].str) {
								isNew = false;
							}
						}
						if (isNew) {
							listProvider.Add (entry ["provider"].str);
						}
					}
				}
			}

			int index = 0;
			// Each provider code is matched against listTelco to pick its sprite; codes with no
			// match get a transparent image.
			listSMS = new Button[listProvider.Count];
			RectTransform collectContent = (RectTransform)contentSMS.GetComponent (typeof(RectTransform));
			collectContent.sizeDelta = new Vector2 (collectContent.sizeDelta.x, collectContent.sizeDelta.y * listProvider.Count);
			foreach (string s in listProvider) {
				int cardIndex = -1;
				// The loop does not stop at a match, so the last matching index wins.
				for (int i = 0; i < this.listTelco.Length; i++) {
					if (s == this.listTelco [i]) {
						cardIndex = i;
					}
				}
				listSMS[index] = Instantiate (cellCard);
				int handleIndex = index;
				listSMS[index].onClick.AddListener (() => {
					smsHandle(data, handleIndex);
				});
				listSMS[index].transform.SetParent (contentSMS.transform, false);
				if (cardIndex != -1) {
					listSMS [index].GetComponent<Image> ().sprite = ImageSheet.instance.iconDics ["card_" + listCardImage [cardIndex]];
				} else {
					listSMS [index].GetComponent<Image> ().color = new Color(0,0,0,0);
				}
				
				// The first button is highlighted, and a known provider also sets cardName and
				// telCoCode, the same fields OnTopup reads.
				if (index == 0) {
					listSMS [index].GetComponentsInChildren<Image> () [1].enabled = true;
					if (cardIndex != -1) {
						cardName.text = this.listCardName [cardIndex];
						telCoCode = this.listTelco [cardIndex];
					}
				}
				else {
					listSMS [index].GetComponentsInChildren<Image> () [1].enabled = false;
				}
				index++;
			}
			// Shows messages for provider 0 so the tab is not empty when it opens.
			smsHandle(data, 0);
		}
	}

	/// <summary>
	/// Loads the scene first and then clears the callbacks.
	/// </summary>
	void OnGotoScene(string _sceneName) {
		SceneManager.LoadScene (_sceneName);
		removeListener ();
	}

	/// <summary>
	/// Called when a tab is chosen; indices 1, 2, 3 and 5 start their config requests only while
	/// not yet loaded, and 0 and 4 request nothing.
	/// </summary>
	public void tabHandle(int index){
		if (index == 0) {

		} else if (index == 1) {
			if (!smsLoadDone){
				TemplateWarpRequestBuilder.getSMSConfig();
			}
		} else if (index == 2) {
			if (!dealerConfigDone) {
				StartCoroutine (TemplateWarpClient._wc.getDealerConfigure ());
			}
		} else if (index == 3) {
			if (!transferLoadDone) {
				currentGold.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
				configRequest r = new configRequest();
				r.type = 2;
				TemplateWarpRequestBuilder.getConfig(r);
			}
		} else if (index == 5) {
			if (!exchangeLoadDone) {
				currentGoldExchange.text = Ultility.CoinToStringNoMark (Global._G.user.gold);
				configRequest r = new configRequest();
				r.type = 0;
				TemplateWarpRequestBuilder.getConfig(r);
			}
		}
	}

	/// <summary>
	/// Builds one button per card type, scales the content height by that count and highlights the
	/// first, which also sets the default provider.
	/// </summary>
	void initCard () {
		listCard = new Button[listCardImage.Length];
		RectTransform collectContent = (RectTransform)contentCard.GetComponent (typeof(RectTransform));
		collectContent.sizeDelta = new Vector2 (collectContent.sizeDelta.x, collectContent.sizeDelta.y * listCardImage.Length);
		for (int i = 0; i < listCardImage.Length; i++) {
			int index = i;
			listCard[index] = Instantiate (cellCard);
			listCard[index].onClick.AddListener (() => {
				cardHandle(index);
			});
			listCard[index].transform.SetParent (contentCard.transform, false);
			if (!string.IsNullOrEmpty(listCardImage[index])) {
				listCard [index].GetComponent<Image> ().sprite = ImageSheet.instance.iconDics["card_" + listCardImage[index]];
			} else {
				listCard [index].GetComponent<Image> ().color = new Color(0,0,0,0);
			}
			
			// Child Image index 1 serves as the selection marker; it is enabled only on the
			// selected button.
			if (i == 0) {
				listCard [i].GetComponentsInChildren<Image> () [1].enabled = true;
				cardName.text = this.listCardName[i];
				telCoCode = this.listTelco[i];
			}
			else {
				listCard [i].GetComponentsInChildren<Image> () [1].enabled = false;
			}
		}
	}

	/// <summary>
	/// Moves the marker to the chosen card and sets the name and provider code the card top-up will
	/// send.
	/// </summary>
	void cardHandle(int index){
		for (int i = 0; i < this.listCardImage.Length; i++) {
			if (i == index) {
				listCard[i].GetComponentsInChildren<Image> () [1].enabled = true;
				cardName.text = this.listCardName[i];
				telCoCode = this.listTelco[i];
			} else {
				listCard[i].GetComponentsInChildren<Image> () [1].enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Moves the highlight to provider index, then rebuilds the message list with that provider's
	/// entries from every group.
	/// </summary>
	void smsHandle(JSONObject data, int index){
		// The loop runs up to the number of card types and is also bounded by listSMS.Length.
		for (int i = 0; i < this.listCardImage.Length; i++) {
			if (i < listSMS.Length) {
				if (i == index) {
					listSMS [i].GetComponentsInChildren<Image> () [1].enabled = true;
				} else {
					listSMS [i].GetComponentsInChildren<Image> () [1].enabled = false;
				}
			}
			
		}
		// Only the first call scales the content height by numOfType; later calls destroy the old
		// children and keep that height.
		if (listMessage == null) {
			RectTransform collectContent = (RectTransform)contentMessage.GetComponent (typeof(RectTransform));
			collectContent.sizeDelta = new Vector2 (collectContent.sizeDelta.x, collectContent.sizeDelta.y * numOfType);
		} else {
			foreach (Transform child in contentMessage.transform)
			{
				Destroy (child.gameObject);
			}
			listMessage = null;
		}
		listMessage = new Button[numOfType];
		for (int i = 0; i < numOfType; i++) {
			int numOfMess = 0;
			JSONObject messages = new JSONObject (data [i].ToString (), -2, false, false);
			if (messages != null) {
                while (true)
                {
                    if (messages[numOfMess] != null)
                    {
                        numOfMess++;
                    }
                    else
                    {
                        break;
                    }
                }
			}
			for (int j = 0; j < numOfMess; j++) {
				JSONObject message = new JSONObject (messages [j].ToString (), -2, false, false);
				// A message cell is created only for entries whose provider matches the selected
				// one; listMessage[i] holds the last one made for group i.
				if (listProvider [index] == message ["provider"].str) {
					listMessage [i] = Instantiate (cellSMS);
					listMessage [i].transform.SetParent (contentMessage.transform, false);
					Text[] ts = listMessage [i].GetComponentsInChildren<Text> ();
					string smoney = Ultility.CoinToStringNoMark(Convert.ToInt32(message ["money"].str));
					string sgold = Ultility.CoinToStringNoMark(Convert.ToInt32(message ["gold"].str));
					ts [0].text = "Nạp " + smoney + " Đồng được " + sgold + " " + Global._G.goldName;
					ts [1].text = message ["message"].str + " >> " + message ["shortCode"].str;
					listMessage [i].onClick.AddListener (() => {
						openSMS (message ["shortCode"].str, message ["message"].str);
					});
				}
			}
		}
	}

	/// <summary>
	/// Builds an "sms:" URI with the short code and body and passes it to the platform to open its
	/// messaging app.
	/// </summary>
	void openSMS(string number, string content){
		string requestStr = string.Format("sms:{0}?body={1}", number, content);
		Application.OpenURL(requestStr);
	}

	/// <summary>
	/// Both card code and serial must be non-empty, otherwise a toast asks for them; the provider
	/// is whichever card was last selected.
	/// </summary>
	void OnTopup(){
		if (string.IsNullOrEmpty (tfCode.text) || string.IsNullOrEmpty (tfSerial.text)) {
			UIHelper.Toast("Bạn cần nhập mã thẻ và số seri ",0);
		} else {
			topupRequest r = new topupRequest();
			r.pin = tfCode.text;
			r.serial = tfSerial.text;
			r.provider = telCoCode;
			TemplateWarpRequestBuilder.cardTopup(r);
		}
	}

	/// <summary>
	/// Uses exchangeGold as last computed in Update; zero exits silently, and below the minimum
	/// shows a toast.
	/// </summary>
	void OnExchange(){
		if (exchangeGold == 0) {
			return;
		}
		if (exchangeGold < minimumExchange) {
			string content = "Bạn cần đổi tối thiểu "+Ultility.CoinToStringNoMark(minimumExchange)+" "+Global._G.goldName;
			UIHelper.Toast(content,0);
		} else {
			string title = "Đổi "+Global._G.chipName;
			string content = "Bạn có muốn đổi "+Ultility.CoinToStringNoMark(exchangeChip)+" "+Global._G.chipName+" bằng ";
			content += Ultility.CoinToStringNoMark(exchangeGold)+" "+Global._G.goldName+"?";
			UIHelper.ShowPopup (title, content, "Hủy bỏ", null, "Đổi", delegate{
				onVerifyExchange();
			},string.Empty, null);
		}
	}

	/// <summary>
	/// Sends the gold amount; the chip result comes back through onConvertGoldToCoinDone.
	/// </summary>
	public void onVerifyExchange(){
		transferRequest r = new transferRequest();
		r.amount = exchangeGold;
		TemplateWarpRequestBuilder.convertGoldToCoin(r);
	}

	/// <summary>
	/// Needs a successful user lookup and a non-zero net amount; the confirm text shows both net
	/// and gross.
	/// </summary>
	public void OnTransfer(){
		if ((transferUserId != 0) && (transferGold != 0)) {
			string title = "Chuyển "+Global._G.goldName;
			string content = "Bạn có muốn chuyển "+Ultility.CoinToStringNoMark(transferGold)+" "+Global._G.goldName+" cho tài khoản có ID là ";
			content += transferUserId+" với giá "+Ultility.CoinToStringNoMark(inputGold)+" "+Global._G.goldName+"?";
			// Cancel returns selection to the transfer button.
			UIHelper.ShowPopup (title, content, "Hủy bỏ", delegate{
				btnTransfer.Select();
			}, "Chuyển "+Global._G.goldName, delegate {
				onVerifyTransfer();
			},string.Empty, null);
		}
	}

	/// <summary>
	/// Sends the gross typed amount (inputGold), not the net transferGold, together with the reason
	/// text.
	/// </summary>
	public void onVerifyTransfer(){
		transferRequest _r = new transferRequest();
		_r.amount = inputGold;
		_r.userId = transferUserId;
		_r.message = tfReason.text;
		TemplateWarpRequestBuilder.transferGold(_r);
	}
	
	/// <summary>
	/// Re-registers the callbacks, since removeListener may have cleared them, and picks which tabs
	/// are visible.
	/// </summary>
	public void OnShow(){
		addListener ();
		// When under review or outside location "VN", only tab 4 is shown and opened; otherwise
		// tabs 0 to 4 are shown and tab 0 opens.
		if (Global._G.underReview || Global._G.location != "VN") {
			pm.tabs [0].gameObject.SetActive (false);
			pm.tabs [1].gameObject.SetActive (false);
			pm.tabs [2].gameObject.SetActive (false);
			pm.tabs [3].gameObject.SetActive (false);
			pm.tabs [4].gameObject.SetActive (true);
			pm.tabs [5].gameObject.SetActive (false);
			pm.SetCellSize(1);
			pm.Show (4);
		} else {
			pm.tabs [0].gameObject.SetActive (true);
			pm.tabs [1].gameObject.SetActive (true);
			pm.tabs [2].gameObject.SetActive (true);
			pm.tabs [3].gameObject.SetActive (true);
			pm.tabs [4].gameObject.SetActive (true);
			pm.tabs [5].gameObject.SetActive (false);
			pm.SetCellSize (5);
			pm.Show (0);
		}
	}
}
