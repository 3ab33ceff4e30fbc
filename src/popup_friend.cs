/*
 * Shows the player's friend list as a scrollable column of cells, with a detail panel for the
 * selected friend, and lets the player delete or message that friend. Awake and OnShow bind the
 * network client's friend callbacks, which only queue work; Update drains that queue so the
 * results are handled on Unity's main thread. onGetFriendsDone rebuilds every cell from the server
 * list, sorted by name, and selects the first one. Clicks go through OnCellHandle, and
 * currentSelected indexes the cells array for the delete and send-message actions. A successful
 * delete requests the list again, which rebuilds everything.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class popup_friend : MonoBehaviour
{
	public PopUpBehaviourScript pm;
	private Button[] cells;
	public GameObject listFriendGroup;
	public GameObject infoGroup;
	public GameObject scrollViewFriend;
	public Button friendCell;
	public Button btnDeleteFriend;
	public Button btnSendMess;
	public Text alert;
	public Text displayName;
	public Text assertGold;
	public Text assertChip;
	public Text status;
	public GameObject male;
	public GameObject female;
	public melderia_sendMess popupSendMess;
	private int friendSelected;
	private int currentSelected;
	/// <summary>
	/// Culture-sensitive comparison of display names, used to sort the fetched list before cells
	/// are built, so cell indexes follow alphabetical order.
	/// </summary>
	private static System.Comparison<UserData> byDisplayName = (x, y) => x.displayName.CompareTo (y.displayName);

	private void Awake ()
	{
		this.addListener ();
		TemplateWarpRequestBuilder.getFriends ();
		btnDeleteFriend.onClick.AddListener (delegate() {
			this.OnDeleteFriend ();
		});
		btnSendMess.onClick.AddListener (delegate() {
			this.OnSendMess ();
		});
	}

	private void Update ()
	{
		// Runs every queued callback in the frame it is seen, including any queued while this loop
		// runs.
		while (ExecuteOnMainThread.TryDequeue(out System.Action action)) {
			action.Invoke ();
		}
	}

	/// <summary>
	/// Static, so it is shared by every instance of this class; whichever instance's Update runs
	/// first executes all pending actions.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<System.Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<System.Action> ();
	private void addListener ()
	{
		// These handlers are assigned rather than added, so they replace any handler another
		// screen set on the client; OnShow calls this again to take the callbacks back.
		TemplateWarpClient._wc.onGetFriendsDone = (int status, RootFriend data) => {
			ExecuteOnMainThread.Enqueue (() => {
				this.onGetFriendsDone(status, data);
			});
		};

		TemplateWarpClient._wc.onDeleteFriendDone = (int status) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onDeleteFriendDone(status);
            });
		};
	}

	private void onGetFriendsDone (int resultCode,  RootFriend data)
	{
		List<UserData> lstFriend = new List<UserData> ();
		if (data != null && data.friends != null) {
			lstFriend = data.friends;
		}
		// Clearing the old cells resets the content height to one 128-unit row, so the multiply
		// below starts from a single row; for example, 3 friends give a height of 384.
		if (cells != null && cells.Length > 0) {
			RectTransform t = scrollViewFriend.GetComponent (typeof(RectTransform)) as RectTransform;
			t.sizeDelta = new Vector2 (492, 128);
			foreach (Transform child in scrollViewFriend.transform) {
				Destroy (child.gameObject);
			}
			cells = null;
		}
		if (lstFriend == null || lstFriend.Count < 1) {
			infoGroup.SetActive (false);
			alert.text = "Chưa có bạn bè";
		} else {
			infoGroup.SetActive (true);
			alert.text = "";
			listFriendGroup.SetActive (true);
			cells = new Button[lstFriend.Count];
			RectTransform t = scrollViewFriend.GetComponent (typeof(RectTransform)) as RectTransform;
			t.sizeDelta = new Vector2 (492, t.sizeDelta.y * lstFriend.Count);
			lstFriend.Sort (byDisplayName);
			for (int i = 0; i < lstFriend.Count; ++i) {
				cells [i] = Instantiate (friendCell);
				cells [i].GetComponent<melderia_friend> ().SetName (lstFriend [i].displayName);
				cells [i].GetComponent<melderia_friend> ().SetStatus (lstFriend [i].online.ToString ());
				// An id of four or more characters loads the Facebook profile picture into the
				// cell's avatar; otherwise the friend's avatar key picks a sprite from the shared
				// sheet.
				if (!string.IsNullOrEmpty (lstFriend [i].faceBookId) && lstFriend [i].faceBookId.Length > 3) {
					Ultility.GetFBProfilePicture (lstFriend [i].faceBookId, cells [i].GetComponent<melderia_friend> ().avatar);
				} else {
					cells [i].GetComponent<melderia_friend> ().avatar.sprite = ImageSheet.instance.avaDics [lstFriend [i].avatar];
				}
				cells [i].GetComponent<melderia_friend>().gold = Ultility.FormatNumber(lstFriend[i].gold);
				cells [i].GetComponent<melderia_friend>().chip = Ultility.FormatNumber(lstFriend[i].koin);
				cells [i].GetComponent<melderia_friend>().id = lstFriend[i].id; 
				cells [i].GetComponent<melderia_friend>().gender = lstFriend[i].gender; 
                if (lstFriend [i].online) {
					cells [i].GetComponent<melderia_friend> ().status = "Trên mạng";
				} else {
					cells [i].GetComponent<melderia_friend> ().status = "Rời mạng";
				}
				// Copies i so each click closure keeps its own index instead of the loop
				// variable's final value.
				int index = i;
				cells [i].onClick.AddListener (() => OnCellHandle (index));
				cells [i].onClick.AddListener (() => OnCellHandle (index));
				cells [i].transform.SetParent (scrollViewFriend.transform, false);
			}
			// For a non-empty list, the alphabetically first friend is preselected and its details
			// are copied into the panel, matching what OnCellHandle does for a click.
			cells [0].GetComponent<melderia_friend> ().SetSelected (true);
			currentSelected = 0;
			displayName.text = cells [0].GetComponent<melderia_friend> ().displayName.text;
			assertGold.text = cells [0].GetComponent<melderia_friend> ().gold;
			assertChip.text = cells [0].GetComponent<melderia_friend> ().chip;
			status.text = cells [0].GetComponent<melderia_friend> ().status;
			// Gender 1 shows the male icon; any other value shows the female one.
			if (cells [0].GetComponent<melderia_friend> ().gender == 1) {
				male.SetActive (true);
				female.SetActive (false);
			} else {
				male.SetActive (false);
				female.SetActive (true);
			}
		}
	}

	/// <summary>
	/// On success the list is fetched again, and the rebuild resets the selection to the first
	/// friend.
	/// </summary>
	private void onDeleteFriendDone (int resultCode)
	{
		string msg;
		if (resultCode == ResultCode.Result.Ok) {
			msg = "Đã xóa bạn thành công";
			TemplateWarpRequestBuilder.getFriends ();
		} else {
			msg = "Xóa bạn thất bại, vui lòng thử lại";
		}
		UIHelper.Toast (msg, 0, null);
	}

	/// <summary>
	/// Highlights only the clicked cell, records it as currentSelected for delete and send, and
	/// fills the detail panel from the values stored on that cell.
	/// </summary>
	void OnCellHandle (int index)
	{
		if (cells != null && cells.Length > 0) {
			for (int i = 0; i < cells.Length; i++) {
				if (i == index) {
					cells [i].GetComponent<melderia_friend> ().SetSelected (true);
				} else {
					cells [i].GetComponent<melderia_friend> ().SetSelected (false);
				}
			}
		}
		currentSelected = index;
		displayName.text = cells [index].GetComponent<melderia_friend> ().displayName.text;
		assertGold.text = cells [index].GetComponent<melderia_friend> ().gold;
		assertChip.text = cells [index].GetComponent<melderia_friend> ().chip;
		status.text = cells [index].GetComponent<melderia_friend> ().status;
		if (cells [index].GetComponent<melderia_friend> ().gender == 1) {
			male.SetActive (true);
			female.SetActive (false);
		} else {
			male.SetActive (false);
			female.SetActive (true);
		}
	}

	/// <summary>
	/// The id is read now and captured by the confirm callback, so the friend deleted is the one
	/// selected when the dialog opened.
	/// </summary>
	void OnDeleteFriend ()
	{
		string friendName = cells [currentSelected].GetComponent<melderia_friend> ().displayName.text;
		int delId = cells [currentSelected].GetComponent<melderia_friend> ().id;
		UIHelper.ShowPopup ("Xóa bạn bè", "Xác nhận muốn xóa " + friendName + " khỏi danh sách bạn bè?", "Hủy bỏ", null, "Xóa", () => {
			this.OnConfirmDeleteFriend(delId);
		});
	}

	void OnConfirmDeleteFriend (int id)
	{
		friendRequest req = new friendRequest ();
		req.friendId = id;
		TemplateWarpRequestBuilder.deleteFriend (req);
	}

	void OnSendMess ()
	{
		// Passes the selected friend's id to the shared send-message popup and clears its previous
		// input before showing it.
		popupSendMess.id = cells [currentSelected].GetComponent<melderia_friend> ().id;
		popupSendMess.OnClear ();
		popupSendMess.pm.Show ("Gửi tin nhắn");
	}

	/// <summary>
	/// Rebinds the client callbacks in case another screen replaced them after Awake, then shows
	/// the popup.
	/// </summary>
	public void OnShow ()
	{
		this.addListener ();
		pm.Show (0);
		pm.SetCellSize (1);
	}
}
