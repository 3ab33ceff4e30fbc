/*
 * Shows the player's inbox as a scrollable list and runs the read, reply, delete and reward-claim
 * actions through the TemplateWarp client. Requests go out via TemplateWarpRequestBuilder. The
 * client's completion callbacks are pushed onto the static ExecuteOnMainThread queue and run from
 * Update, so all UI work happens there. Each completed read, delete or claim ends by requesting
 * the message list again, and onGetMessagesDone rebuilds the rows from that reply. Opening a
 * message records its id and sender, and the delete and reply buttons act on those.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Globalization;
using DG.Tweening;

public class MessageDialog : MonoBehaviour {
	public GameObject content;
	public GameObject cellMess;
	public melderia_sendMess popupSendMess;
	public Button btnReceiveAll;
	public Button btnDeleteAll;
	public Button btnReply;
	public Button btnDelete;
	public Text alrert;
	/// <summary>
	/// Rows built by the last rebuild, indexed like allMessages. Its length is also used to undo
	/// the content height scaling.
	/// </summary>
	GameObject[] listMess;
	/// <summary>
	/// Set by ReadMessage. DeleteMessage and ReplyMessage act on these ids, so they hold 0 until a
	/// message has been opened.
	/// </summary>
	int selectdMessId;
	int selectdFriendId;
	/// <summary>
	/// Amount of the last single claim. 0 marks a claim-all, and onClaimRewardDone uses that to
	/// pick its text.
	/// </summary>
	float messageClaimValue = 0;
	List<Message> allMessages;
	[SerializeField] private GameObject detailMessDialog;
	[SerializeField] private Text titleMessage;
	[SerializeField] private Text contentMessage;
	[SerializeField] private PopupAnimator popupAnimator;

	/// <summary>
	/// Static, so every instance of this dialog shares one queue.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	// Use this for initialization
	void Awake () {
		// Callbacks are registered before the first request goes out, so its reply is caught.
		addListener ();
		getMessageRequest _params = new getMessageRequest ();
		_params.status = -1;
		_params.page = 0;
		TemplateWarpRequestBuilder.getMessages(_params);
		btnReceiveAll.onClick.AddListener (delegate {
			ClaimAllMessage();
		});
		btnDeleteAll.onClick.AddListener (delegate {
			DeleteAllMessage ();
		});
		btnDelete.onClick.AddListener (delegate {
			DeleteMessage ();
		});
		btnReply.onClick.AddListener (delegate {
			ReplyMessage ();
		});
	}

	void OnEnable () {
		addListener ();
	}

	void Update () {
		// Drains every queued callback each frame, so handlers run on the Unity main thread
		// whichever thread invoked the client callback.
		while (ExecuteOnMainThread.TryDequeue(out Action action))
		{
			action();
		}
	}

	private void addListener(){
		// These are plain assignments, so a later registration by another component replaces these
		// handlers. Calling this again on enable takes the slots back.
		TemplateWarpClient._wc.onGetMessagesDone = (int status, RootMessage data) => {ExecuteOnMainThread.Enqueue(() => onGetMessagesDone(status, data)); };
		TemplateWarpClient._wc.onReadMessageDone = (int status, RootMessage data) => {ExecuteOnMainThread.Enqueue(() => onReadMessageDone(status, data)); };
		TemplateWarpClient._wc.onDeleteMessagesDone = (int status) => {ExecuteOnMainThread.Enqueue(() => onDeleteMessagesDone(status)); };
		TemplateWarpClient._wc.onClaimRewardDone = (int status) => {ExecuteOnMainThread.Enqueue(() => onClaimRewardDone(status)); };
	}

	private void removeListener(){
		TemplateWarpClient._wc.onGetMessagesDone = null;
		TemplateWarpClient._wc.onReadMessageDone = null;
		TemplateWarpClient._wc.onDeleteMessagesDone = null;
		TemplateWarpClient._wc.onClaimRewardDone = null;
	}
	
	void onGetMessagesDone(int resultCode, RootMessage rootMessages){
		if (resultCode != ResultCode.Result.Ok) return;
		allMessages = rootMessages.messages;
		// With no messages, Delete All is hidden and the empty-list notice is shown instead.
		btnDeleteAll.gameObject.SetActive (allMessages.Count < 1 ? false : true);
		alrert.text = allMessages.Count >= 1 ? string.Empty : "Chưa có tin nhắn nào!";
		int _peding = 0;
		if (allMessages.Count >= 1) {
			for(int i = 0; i < allMessages.Count; i++){
				if(allMessages [i].type == Message.MessageType.REWARD){
					_peding++;
				}
			}
		}
		if(resultCode == ResultCode.Result.Ok){
			// Content height is scaled by the row count, so dividing by the old count restores one
			// row's height. Example: 100 with 5 rows became 500, and 500 / 5 gives 100 again.
			if (listMess != null && listMess.Length > 0) {//remove old msg
				RectTransform rt = (RectTransform)content.GetComponent(typeof(RectTransform));
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y / ((float)listMess.Length));
				foreach (Transform _child in content.transform)
					GameObject.Destroy (_child.gameObject);
				listMess = null;
			}
			
			RectTransform rContent = (RectTransform)content.GetComponent(typeof(RectTransform));
			// Max(1, count) keeps the height for an empty list. Example: 100 with 3 messages
			// becomes 300, and with 0 messages it stays 100.
			rContent.sizeDelta = new Vector2(rContent.sizeDelta.x, rContent.sizeDelta.y * Mathf.Max(1, allMessages.Count));
			listMess = new GameObject[allMessages.Count];
			for(int i = 0; i < allMessages.Count; i++){
				// Rows are created only for non-REWARD messages. listMess keeps null at the
				// indices of the others.
				if(allMessages[i].type != Message.MessageType.REWARD){
					listMess[i] = Instantiate(cellMess);
					string avatar = "1";
					if(allMessages[i].senderAvatar != null)
						avatar = allMessages[i].senderAvatar;
					// Read messages get SetTag(false). Unread rows keep whatever the cell prefab
					// shows by default.
					if(allMessages[i].status == Message.MessageStatus.READ) {
						listMess[i].GetComponent<melderia_message>().SetTag(false);
					}
					listMess[i].transform.SetParent(content.transform, false);
					string _text = string.Empty;
					if(allMessages[i].type == Message.MessageType.USER){
						_text = "Người gửi : ";
						string _senderName = string.Empty;
						string _fullSenderName = allMessages[i].senderName;
						// Example: a 35-character name becomes its first 28 characters plus "+". A
						// shorter name gets " - " appended.
						if(_fullSenderName.Length > 30){
							_senderName = _fullSenderName.Substring(0, 28) + "+";
						}else{
							_senderName = _fullSenderName + " - ";
						}
						string _title = string.Empty;
						if(allMessages[i].title == null){
							_text += "(Unknown Message)";
						}else{
							string _titleContent = allMessages[i].title;
							// Example: a 25-character title becomes "(" + 17 characters + "+)". A
							// title of 19 characters or fewer is wrapped in parentheses whole.
							if(_titleContent.Length > 19){
								_title = "(" + _titleContent.Substring(0, 17) + "+)";
							}else{
								_title = "(" + _titleContent + ")";
							}
						}
						_text += _senderName + _title;
						listMess[i].GetComponent<melderia_message>().SetIcon(avatar, ImageSheet.instance.avaDics);
						// Copies into locals so each row's click handler keeps its own message and
						// sender ids rather than the loop's final values.
						int _index = i;
						int _id = allMessages[_index].id;
						int _senderId = allMessages[_index].senderId;
						listMess[i].GetComponent<melderia_message>().readMess.onClick.AddListener(delegate {
							ReadMessage(1, _id, _senderId);
						});
					}else if(allMessages[i].type == Message.MessageType.REWARD && allMessages[i].status == Message.MessageStatus.UNREAD){
						listMess[i].GetComponent<melderia_message>().SetIcon("icon_claim_message", ImageSheet.instance.iconDics);
						_text = allMessages[i].title + " - " + allMessages[i].content;
						// Example: an 80-character text is cut to 63 characters plus "+", 64 in
						// all.
						if(_text.Length > 67){
							_text = _text.Substring(0, 63) + "+";
						}
						int _index = i;
						int _id = allMessages[_index].id;
						int _value = allMessages[_index].value;
						listMess[i].GetComponent<melderia_message>().readMess.onClick.AddListener(delegate {
							ClaimMessage(Message.MessageType.REWARD, _id, _value);
						});
					}
					string _dateText = "Ngày gửi: ";
					_dateText += allMessages[i].createdDate;
					listMess[i].GetComponent<melderia_message>().SetText(_text, _dateText);
				}
			}
		}
	}
	
	/// <summary>
	/// Fills and shows the detail panel, then refreshes the unread count and reloads the list so
	/// the row's read state updates.
	/// </summary>
	void onReadMessageDone(int resultCode, RootMessage rootMessage){
		if(resultCode == ResultCode.Result.Ok){
			Message _messageRead = rootMessage.message;
			detailMessDialog.SetActive(true);
			titleMessage.text = "Tiêu đề: " + _messageRead.title;
			contentMessage.text = "Nội dung: " + _messageRead.content;

			TemplateWarpRequestBuilder.getUserMessageCount();
			getMessageRequest _params = new getMessageRequest ();
			_params.status = -1;
			_params.page = 0;
			TemplateWarpRequestBuilder.getMessages(_params);
		}
	}

		public void closeDetailMessage(){
			detailMessDialog.SetActive(false);
		}

		public void closeReadMess(){
		 
		}
	
	/// <summary>
	/// Runs on success and on failure alike: the detail panel closes, a toast reports the result,
	/// and the count and list are reloaded.
	/// </summary>
	void onDeleteMessagesDone(int resultCode){
		TemplateWarpRequestBuilder.getUserMessageCount();
		string _message;
		if(resultCode == ResultCode.Result.Ok){
			_message = "Đã xóa tin nhắn thành công";
		}else{
			_message = "Xóa tin nhắn thất bại, vui lòng thử lại";
		}
		detailMessDialog.SetActive(false);
		UIHelper.Toast(_message, ResultCode.Error.NoError, null);
		getMessageRequest _params = new getMessageRequest ();
		_params.status = -1;
		_params.page = 0;
		TemplateWarpRequestBuilder.getMessages(_params);
	}
	
	/// <summary>
	/// The list is reloaded whatever the result. On success, the unread count and the user's info
	/// are also requested again.
	/// </summary>
	void onClaimRewardDone(int resultCode){
		string _content;
		if(resultCode == ResultCode.Result.Ok){
			TemplateWarpRequestBuilder.getUserMessageCount();
			if(messageClaimValue == 0)
				_content = "Nhận toàn bộ phần thưởng thành công.";
			else{
				// "N0" with vi-VN groups thousands with periods, so 1500000 shows as "1.500.000".
				string _chipValue = messageClaimValue.ToString("N0", CultureInfo.GetCultureInfo("vi-VN"));
				_content = "Nhận thưởng thành công. Phần thưởng là " + _chipValue + " " + Global._G.chipName;
			}
			userRequest _params = new userRequest ();
			_params.userId = Global._G.user.id;
			TemplateWarpRequestBuilder.getUserInfo(_params);
		}
		else if(resultCode == 26)
			_content = "Nhận thưởng thất bại";
		else if(resultCode == 27)
			_content = "Bạn đã nhận thưởng";
		else
			_content = "Nhận thưởng thất bại ("+resultCode+")";

		UIHelper.ShowPopup("Nhận thưởng", _content, string.Empty, null, string.Empty, null, string.Empty, null);

		getMessageRequest _getParams = new getMessageRequest ();
		_getParams.status = -1;
		_getParams.page = 0;
		TemplateWarpRequestBuilder.getMessages(_getParams);
	}
	
	/// <summary>
	/// The popup is shown at once, and the detail text is filled in later by onReadMessageDone.
	/// </summary>
	private void ReadMessage(int _type, int id, int senderId){
		messageRequest _params = new messageRequest ();
		_params.msgId = id;
		TemplateWarpRequestBuilder.readMessage(_params);
		selectdMessId = id;
		selectdFriendId = senderId;
		popupAnimator.show();
		
	}
	
	private void DeleteMessage(){
		deleteMessRequest _params = new deleteMessRequest ();
		_params.msgIds = selectdMessId.ToString ();
		onConfirmDelMess (_params);
	}
	
	/// <summary>
	/// Joins every id with commas. Example: ids 4, 7 and 9 give "4,7,9".
	/// </summary>
	private void DeleteAllMessage(){
		deleteMessRequest _params = new deleteMessRequest ();
		for (int i = 0; i < allMessages.Count; i++) {
			if(i < allMessages.Count - 1){
				_params.msgIds += allMessages[i].id + ",";
			}else if(i == allMessages.Count - 1){
				_params.msgIds += allMessages[i].id;
			}
		}
		onConfirmDelMess (_params);
	}
	
	/// <summary>
	/// Replies to the sender recorded by the last ReadMessage.
	/// </summary>
	private void ReplyMessage(){
		detailMessDialog.SetActive (false);
		popupSendMess.id = selectdFriendId;
		popupSendMess.OnClear();
		popupSendMess.pm.Show("Gửi tin nhắn", string.Empty, string.Empty,null,  string.Empty,null , true);
	}

	/// <summary>
	/// Nothing is sent unless the confirm button is pressed, which calls onConfirm with the same
	/// request.
	/// </summary>
	private void onConfirmDelMess(deleteMessRequest _params){
		UIHelper.ShowPopup("Xóa tin nhắn", "Bạn có đồng ý xóa tin nhắn ? Tin nhắn đã xóa không thể khôi phục", "Hủy bỏ", null, "Xóa", () => onConfirm(_params), string.Empty, null);
	}
	
	private void onConfirm(deleteMessRequest _params){
		TemplateWarpRequestBuilder.deleteMessages (_params);
	}
	
	/// <summary>
	/// The message id is sent as the claim value, while the reward amount is kept only for the
	/// result text.
	/// </summary>
	private void ClaimMessage(int _type, int id, int value){
		messageClaimValue = value;
		claimRequest _params = new claimRequest ();
		_params.type = _type;
		_params.value = id.ToString();
		TemplateWarpRequestBuilder.claimReward(_params);

	}
	
	private void ClaimAllMessage(){
		messageClaimValue = 0;
		claimRequest _params = new claimRequest ();
		_params.type = Message.MessageType.REWARD;
		_params.value = "all";
		TemplateWarpRequestBuilder.claimReward(_params);
	}
	
	//event
	public void OnShow() {
	}
	
	/// <summary>
	/// Lets list_game register its listeners again, since this dialog's assignments replaced the
	/// client's shared callback slots.
	/// </summary>
	public void OnHide() {
		if (list_game.instance != null) {
			list_game.instance.addListener();
		}
	}
	
	public void closeDialog() {
		gameObject.SetActive (false);
	}
}
