/*
 * Shows a cash-out popup where the player trades gold for rewards, and routes every network reply
 * through a queue that `Update` drains on Unity's frame loop. The flow is: `OnShow` asks for
 * config type 1; that reply saves the reward version and image link, then requests the reward
 * list. The reward-list reply asks for config type 3 and builds one button per card. A button
 * click confirms, checks gold locally and sends the cash-out; its reply updates gold and shows a
 * popup or toast. `rewardName` and `rewardGold` are set on confirmation and read when the cash-out
 * reply arrives, and `minimumGold` comes from config replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class popup_cashout : MonoBehaviour {
	public GameObject tabCard;

	public GameObject tabProduct;

	public GameObject tabHistory;

	public GameObject contentCard;

	public GameObject contentProduct;

	public GameObject contentHistory;

	public GameObject cellHistory;

	public PopUpBehaviourScript pm;

	public Button title;

	public Button cellButton;

	public Text currentGold;
	public Text currentGoldProduct;

	private Button[] listTabTitle;

	private GameObject[] listTabGroup;

	private GameObject[] listHistory;

	private Button[] listCard;

	private Button[] listProduct;

	private string[] titleName;

	/// <summary>
	/// Stays 0 until a config reply carries a positive `userMin`. `onVerifyCashout` adds it to the
	/// reward price when checking whether the player can afford the reward.
	/// </summary>
	private int minimumGold = 0;
	/// <summary>
	/// Holds the reward from the most recent confirmation. `onCashOutDone` puts it into its
	/// messages, so a reply is always described with the last reward the player picked.
	/// </summary>
	private string rewardName;
	private int rewardGold;

	[SerializeField]
	private GameObject loadFake;
	/// <summary>
	/// When true, `loadFake` is hidden as soon as a reward-list reply arrives, whatever its result
	/// code.
	/// </summary>
	public bool showLoadFake = false;

	/// <summary>
	/// Static, so all instances share it. Handlers may enqueue from any thread because the queue is
	/// concurrent, and the queued actions run only inside `Update`.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	/// <summary>
	/// Handlers are registered before the history request goes out, so that its reply has a
	/// receiver. Both gold labels start from the global user's gold.
	/// </summary>
	private void Awake() {
		addListener();
		TemplateWarpRequestBuilder.getCashoutHistory();
		currentGoldProduct.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
		currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);
	}

	private void Update() {
		// Runs every queued action this frame, including ones enqueued while the loop is running.
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action.Invoke();
		}
	}

	/// <summary>
	/// Plain assignment replaces whatever handler any other object had set on the client. Calling
	/// this twice, from `Awake` and then `OnShow`, simply overwrites the handlers with equivalent
	/// ones.
	/// </summary>
	private void addListener() {
		TemplateWarpClient._wc.onGetConfigDone = delegate (int status, RootConfig data) {
			ExecuteOnMainThread.Enqueue(delegate {
				onGetConfigDone(status, data);
			});
		};
		TemplateWarpClient._wc.onCashOutDone = delegate (int status, CashoutData data) {
			ExecuteOnMainThread.Enqueue(delegate {
				onCashOutDone(status, data);
			});
		};
		TemplateWarpClient._wc.onRewardListDone = delegate (int status, RootCashout data) {
			ExecuteOnMainThread.Enqueue(delegate {
				onRewardListDone(status, data);
			});
		};
		TemplateWarpClient._wc.onCashoutHistoryDone = delegate (int status, RootCashoutHistory data) {
			ExecuteOnMainThread.Enqueue(delegate {
				onCashoutHistoryDone(status, data);
			});
		};
	}

	/// <summary>
	/// Clears all four handlers, so later replies are no longer queued for this popup.
	/// </summary>
	private void removeListener() {
		TemplateWarpClient._wc.onGetConfigDone = null;
		TemplateWarpClient._wc.onCashOutDone = null;
		TemplateWarpClient._wc.onRewardListDone = null;
		TemplateWarpClient._wc.onCashoutHistoryDone = null;
	}

	private void onGetConfigDone(int resultCode, RootConfig _data) {
		DataConfig data = _data.data;
		if (!string.IsNullOrEmpty(data.version)) {
			// Drops the last four characters of the link. For example, a 20-character link keeps
			// its first 16.
			data.link = data.link.Substring(0, data.link.Length - 4);
			string savedVersion = PlayerPrefs.GetString("rewardVersion");
			int savedVersionNumber = 0;
			int.TryParse(savedVersion, out savedVersionNumber);
			// The server version is stored when nothing numeric is saved (`TryParse` leaves 0) or
			// when it is higher. Saved "3" with server "5" stores 5; saved "5" with server "3"
			// keeps 5.
			if (savedVersionNumber == 0 || (savedVersionNumber != 0 && savedVersionNumber < int.Parse(data.version))) {
				PlayerPrefs.SetString("rewardVersion", data.version);
				PlayerPrefs.SetString("rewardLink", data.link);
				PlayerPrefs.Save();
			}
			// Runs for every config reply that has a version, whether or not anything was stored.
			TemplateWarpRequestBuilder.getListReward();
		}

		// A `userMin` of zero or less leaves the previous minimum in place.
		if (data.userMin > 0) {
			minimumGold = data.userMin;
		}
	}

	/// <summary>
	/// On `Ok`, the global gold and the label are updated before any message is built. Statuses
	/// other than `RECEIVE`, `NEW`, `REJECT` and `ERROR` show nothing.
	/// </summary>
	private void onCashOutDone(int resultCode, CashoutData data) {
		string text = "Tin nhắn không xác định với mã " + resultCode;
		if (resultCode == ResultCode.Result.Ok) {
			Global._G.user.gold = data.gold;
			currentGold.text = Ultility.CoinToStringNoMark(Global._G.user.gold);

			if (data.status == (int)CastOutStatus.RECEIVE) {
				text = string.Empty;
				// Only the first card in the reply is shown to the player.
				if (data.card != null && data.card[0] != null) {
					text = "Serial và Mã " + rewardName + " của bạn là: \n";
					text += "Serial: " + data.card[0].serial + "\n";
					text += "Code  : " + data.card[0].code + "\n";
					text += "Thẻ của bạn sẽ hết hạn vào ngày  : " + data.card[0].expire;
					UIHelper.ShowPopup("Đổi thưởng", text, string.Empty, null, string.Empty, null, string.Empty, null);
				}
			} else if (data.status == (int)CastOutStatus.NEW) {
				if (Global._G.user.mobile != null && Global._G.user.mobile.Length >= 9) {
					text = "Yêu cầu đổi " + rewardName + " của bạn đã được chấp nhận. BQT sẽ liên hệ với bạn theo SDT và CMT/Hộ Chiếu mà bạn cung cấp";
					UIHelper.ShowPopup("Đổi thưởng", text, string.Empty, null, string.Empty, null, string.Empty, null);
				} else {
					text = "Cập nhật SDT và số CMT/Hộ Chiếu để BQT liên hệ trao vật phẩm";
					UIHelper.ShowPopup("Đổi thưởng", text, string.Empty, null, string.Empty, null, string.Empty, null);
				}
			} else if (data.status == (int)CastOutStatus.REJECT || data.status == (int)CastOutStatus.ERROR) {
				text = "Yêu cầu đổi " + rewardName + " của bạn đã bị từ chối hoặc xảy ra lỗi. Vui lòng thử lại hoặc gọi hotline để biết thêm chi tiết";
				UIHelper.ShowPopup("Đổi thưởng", text, string.Empty, null, string.Empty, null, string.Empty, null);
			}

			// The game list label uses `FormatNumber`, while this popup uses `CoinToStringNoMark`.
			if (list_game.instance != null) {
				list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
			}
			return;
		}

		// Codes 29 and 31 reuse the wording of the local checks in `onVerifyCashout`. Unlisted
		// codes get a generic message.
		string errorText = string.Empty;
		if (resultCode == 29) {
			errorText = "Bạn cần có " + Ultility.CoinToStringNoMark(rewardGold) + " " + Global._G.goldName + " để đổi thưởng";
		} else if (resultCode == 31) {
			errorText = "Bạn cần có " + Ultility.CoinToStringNoMark(minimumGold) + " " + Global._G.goldName + " để duy trì tài khoản";
		} else if (resultCode == 36) {
			errorText = "Chức năng đổi thưởng đang tạm bảo trì. Vui lòng đổi thưởng sau.";
		} else if (resultCode == 37) {
			errorText = "Thẻ cào bạn chọn đã hết. Vui lòng chọn thẻ khác.";
		} else if (resultCode == 38) {
			errorText = "Kho thẻ đã hết. Vui lòng đổi thưởng sau hoặc liên hệ đại lý để giao dịch.";
		} else if (resultCode == 39) {
			errorText = "Số iCash giao dịch đổi thưởng trong ngày vượt giới hạn.";
		} else if (resultCode == 40) {
			errorText = "Số iCash giao dịch nhỏ hơn quy định.";
		} else if (resultCode == 41) {
			errorText = "Số iCash giao dịch lớn hơn quy định.";
		} else {
			errorText = "Có lỗi xảy ra vui lòng thử lại.";
		}

		UIHelper.Toast(errorText, 0, null);
	}

	private void onRewardListDone(int resultCode, RootCashout _data) {
		if (showLoadFake == true) {
			loadFake.SetActive(value: false);
		}

		// `_data.data` is read before the result code is checked.
		var list = _data.data;

		var lCard = new List<CashoutProduct>();
		var lProduct = new List<CashoutProduct>();

		if (resultCode == ResultCode.Result.Ok) {
			// This reply comes back through `onGetConfigDone` again.
			configRequest configRequest = new configRequest();
			configRequest.type = 3;
			TemplateWarpRequestBuilder.getConfig(configRequest);


			for (int i = 0; i < list.Count; i++) {
				// Type 0 entries become card buttons; every other type goes to `lProduct`.
				if (list[i].type == 0) {
					lCard.Add(list[i]);
				} else {
					lProduct.Add(list[i]);
				}
			}

			lCard.Sort(new CashoutComparer());
			lProduct.Sort(new CashoutComparer());

			// The card grid is rebuilt only when the number of cards differs from the number of
			// buttons already built.
			if (listCard != null && listCard.Length == lCard.Count) {
				return;
			}

			foreach (Transform item in contentCard.transform) {
				UnityEngine.Object.Destroy(item.gameObject);
			}
			// The content width is kept as one cell width times the count. Dividing by the old
			// count restores the single-cell width before multiplying: 600 wide with 3 cards gives
			// 200, then 5 cards gives 1000. This assumes the starting width is one cell.
			if (listCard != null && listCard.Length > 0) {
				RectTransform rectTransform1 = contentCard.GetComponent(typeof(RectTransform)) as RectTransform;
				rectTransform1.sizeDelta = new Vector2(rectTransform1.sizeDelta.x / (float)listCard.Length, rectTransform1.sizeDelta.y);
			}
			listCard = null;
			listCard = new Button[lCard.Count];

			RectTransform rectTransform2 = contentCard.GetComponent(typeof(RectTransform)) as RectTransform;
			rectTransform2.sizeDelta = new Vector2(rectTransform2.sizeDelta.x * (float)lCard.Count, rectTransform2.sizeDelta.y);
			for (int k = 0; k < lCard.Count; k++) {
				// Copying `k` gives each click closure its own index instead of the loop variable.
				int index = k;
				listCard[k] = UnityEngine.Object.Instantiate<Button>(cellButton);
				listCard[k].transform.SetParent(contentCard.transform, worldPositionStays: false);
				listCard[k].onClick.AddListener(delegate {
					cashoutHandle(lCard[index].gold, lCard[index].name, lCard[index].id);
				});
				listCard[k].GetComponent<melderia_cashout>().gold.text = Ultility.CoinToStringNoMark(lCard[k].gold);
				string value = lCard[k].name;
				string[] words = value.Split(' ');
				value = string.Empty;
				// Words are joined with spaces except the last, which starts a new line. "Card ABC
				// 100k" becomes "Card ABC\n100k". A single word "Gift" becomes "\nGift", and
				// `Trim` removes the newline.
				for (int l = 0; l < words.Length; l++) {
					value += ((l != words.Length - 1) ? (" " + words[l]) : ("\n" + words[l]));
				}
				value = value.Trim();
				listCard[k].GetComponent<melderia_cashout>().displayName.text = value;
				// The image URL is the stored reward link plus the item's image name and ".png".
				string url = PlayerPrefs.GetString("rewardLink") + "/" + lCard[index].image + ".png";
				ZenDownloadHelper.GetImageFromUrl(listCard[index].GetComponent<melderia_cashout>().reward, url);
			}
			return;
		}
	}

	/// <summary>
	/// The height grows as the prefab height times the row count. Each row needs at least seven
	/// `Text` components, filled in child order. An unknown status leaves the status cell empty.
	/// </summary>
	private void onCashoutHistoryDone(int resultCode, RootCashoutHistory _data) {
		var list = _data.data;
		if (resultCode == ResultCode.Result.Ok) {
			listHistory = new GameObject[list.Count];
			RectTransform rectTransform = contentHistory.GetComponent(typeof(RectTransform)) as RectTransform;
			rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y * (float)list.Count);
			for (int i = 0; i < list.Count; i++) {
				int index = i;
				listHistory[i] = UnityEngine.Object.Instantiate(cellHistory);
				listHistory[i].transform.SetParent(contentHistory.transform, worldPositionStays: false);
				Text[] rowTexts = listHistory[i].GetComponentsInChildren<Text>(true);
				rowTexts[0].text = (index + 1).ToString();
				rowTexts[1].text = list[index].code;
				rowTexts[2].text = list[index].item;
				rowTexts[3].text = Ultility.CoinToStringNoMark(list[index].gold);
				string text = string.Empty;
				if (list[index].status == (int)CastOutStatus.NEW) {
					text = "Chưa xử lý";
				} else if (list[index].status == (int)CastOutStatus.ACCEPT) {
					text = "Được chấp nhận";
				} else if (list[index].status == (int)CastOutStatus.RECEIVE) {
					text = "Đã nhận thưởng";
				} else if (list[index].status == (int)CastOutStatus.REJECT) {
					text = "Bị từ chối";
				} else if (list[index].status == (int)CastOutStatus.ERROR) {
					text = "Lỗi";
				}
				rowTexts[4].text = text;
				rowTexts[5].text = list[index].requestDate;
				rowTexts[6].text = list[index].processDate;
			}
		}
	}

	/// <summary>
	/// Caches one sprite per URL in a shared dictionary. A null entry marks a download in progress,
	/// so a second caller waits frame by frame until the sprite is stored, then uses it.
	/// </summary>
	private IEnumerator LoadPNGFromWeb(string url, Image img) {
		if (ImageSheet.instance.webSpriteDics.ContainsKey(url)) {
			while (ImageSheet.instance.webSpriteDics[url] == null) {
				yield return 0;
			}

			img.sprite = ImageSheet.instance.webSpriteDics[url];
		} else {
			Sprite nullSp = null;
			ImageSheet.instance.webSpriteDics.Add(url, nullSp);

			WWW www = new WWW(url);
			yield return www;

			Texture2D texture2D = new Texture2D(1, 1);
			www.LoadImageIntoTexture(texture2D);

			Sprite sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0.5f, 0.5f));
			ImageSheet.instance.webSpriteDics[url] = sprite;
			img.sprite = sprite;
		}
	}

	/// <summary>
	/// The reward is remembered first, and only the confirm button goes on to `onVerifyCashout`.
	/// </summary>
	private void cashoutHandle(int _rewardGold, string _rewardName, int id) {
		rewardName = _rewardName;
		rewardGold = _rewardGold;
		string text = "Bạn có chắc muốn đổi " + _rewardName + " với giá " + Ultility.CoinToStringNoMark(rewardGold) + " ";
		text += Global._G.goldName + "?";
		UIHelper.ShowPopup("Đổi thưởng", text, "Hủy bỏ", null, "Đổi", delegate {
			onVerifyCashout(id);
		}, string.Empty, null);
	}

	private void onVerifyCashout(int id) {
		string text = string.Empty;
		// With a reward of 100 and a minimum of 80: gold 90 fails the first check, gold 150 fails
		// the second because 150 < 180, and gold 200 sends a request for one unit.
		if (Global._G.user.gold < rewardGold) {
			text = "Bạn cần có " + Ultility.CoinToStringNoMark(rewardGold) + " " + Global._G.goldName + " để đổi thưởng";
		} else if (Global._G.user.gold < rewardGold + minimumGold) {
			text = "Bạn cần có " + Ultility.CoinToStringNoMark(minimumGold) + " " + Global._G.goldName + " để duy trì tài khoản";
		} else {
			cashoutRequest cashoutRequest = new cashoutRequest();
			cashoutRequest.id = id;
			cashoutRequest.quantity = 1;
			TemplateWarpRequestBuilder.cashOut(cashoutRequest);
		}
		if (text != string.Empty) {
			UIHelper.Toast(text, -130, null);
		}
	}

	/// <summary>
	/// Handlers are registered again in case another object replaced or cleared them. The config
	/// request is sent from the show callback.
	/// </summary>
	public void OnShow() {
		addListener();
		pm.Show(0, delegate {
			configRequest configRequest = new configRequest();
			configRequest.type = 1;
			TemplateWarpRequestBuilder.getConfig(configRequest);
		});
	}

	/// <summary>
	/// Puts nulls first, then sorts by gold ascending, with ties broken by id. Gold 100 with id 7
	/// comes before gold 100 with id 9.
	/// </summary>
	public class CashoutComparer : IComparer<CashoutProduct> {
		public int Compare(CashoutProduct x, CashoutProduct y) {
			if (x == null) {
				if (y == null) {
					return 0;
				}
				return -1;
			}
			if (y == null) {
				return 1;
			}
			int result = x.gold.CompareTo(y.gold);
			if (result != 0) {
				return result;
			}
			return x.id.CompareTo(y.id);
		}
	}

}
