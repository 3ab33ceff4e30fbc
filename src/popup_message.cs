/*
 * Lists the player's inbox of user messages and reward notices, and handles reading, replying,
 * deleting and claiming rewards. Awake binds four client callbacks, which only queue work for
 * Update to run on the main thread, and requests the first page. Each completed read, delete or
 * claim asks for the list again, so onGetMessagesDone is the single place that rebuilds the rows.
 * ReadMessage records the opened message and its sender, and the Delete and Reply buttons then act
 * on those. messageClaimValue carries the claimed amount from ClaimMessage to the claim result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Globalization;

public class popup_message : MonoBehaviour
{
    public PopUpBehaviourScript pm;
    public PopUpBehaviourScript popup_readmess;
    public GameObject content;
    public GameObject cellMess;
    private GameObject[] listMess;
    public Button btnReceiveAll;
    public Button btnDeleteAll;
    public Button btnReply;
    public Button btnDelete;
	public Text alrert;
    public Text contentReadmess;
    private List<Message> allMessages;
    public melderia_sendMess popupSendMess;
    private int selectdMessId;
    private int selectdFriendId;

    private void Awake ()
    {
        addListener ();
        // The same status and page values are sent on every refresh in this class.
        getMessageRequest getParams = new getMessageRequest ();
        getParams.status = -1;
        getParams.page = 0;
        TemplateWarpRequestBuilder.getMessages (getParams);
	  	btnReceiveAll.onClick.AddListener (() => {
			this.ClaimAllMessage ();
		});

		btnDeleteAll.onClick.AddListener (delegate() {
			this.DeleteAllMessage ();
		});
		btnDelete.onClick.AddListener (delegate() {
			this.DeleteMessage ();
		});
		btnReply.onClick.AddListener (delegate() {
			this.ReplyMessage ();
		});
	}

    private void Update ()
    {
        while (ExecuteOnMainThread.TryDequeue(out Action action)) {
            action.Invoke ();
        }
    }

    /// <summary>
    /// Static, so shared by all instances. The handlers are replaced in the client, not added, so
    /// only the last screen to bind them receives results.
    /// </summary>
    public static readonly System.Collections.Concurrent.ConcurrentQueue<System.Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<System.Action> ();
    private void addListener ()
    {
        TemplateWarpClient._wc.onGetMessagesDone = (int status, RootMessage data) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onGetMessagesDone (status, data);
            });
        };

        TemplateWarpClient._wc.onReadMessageDone = (int status, RootMessage data) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onReadMessageDone (status, data);
            });
        };

        TemplateWarpClient._wc.onDeleteMessagesDone = (int status) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onDeleteMessagesDone (status);
            });
        };

        TemplateWarpClient._wc.onClaimRewardDone = (int status) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onClaimRewardDone (status);
            });
        };
    }

    /// <summary>
    /// Clears all four handlers so results stop reaching this popup.
    /// </summary>
    private void removeListener ()
    {
        TemplateWarpClient._wc.onGetMessagesDone = null;
        TemplateWarpClient._wc.onReadMessageDone = null;
        TemplateWarpClient._wc.onDeleteMessagesDone = null;
        TemplateWarpClient._wc.onClaimRewardDone = null;
    }

    private void onGetMessagesDone (int resultCode, RootMessage rootMessages)
    {
        if (resultCode != ResultCode.Result.Ok) return;
        allMessages = rootMessages.messages;
        // Delete-all appears when there is at least one message, and claim-all appears when at
        // least one message is a reward, whether or not it has been read.
        btnDeleteAll.gameObject.SetActive (allMessages.Count >= 1 ? true : false);
		alrert.text = allMessages.Count >= 1 ? "" : "Chưa có tin nhắn";
		int countClaim = 0;
		if (allMessages.Count >= 1) {
			for (int i = 0; i < allMessages.Count; i++) {
				if(allMessages[i].type == Message.MessageType.REWARD)
				    countClaim++;
			}
		}

		btnReceiveAll.gameObject.SetActive (countClaim >= 1 ? true : false);

        if (resultCode == ResultCode.Result.Ok) {
            // The content height is kept as row height times row count, so dividing by the old
            // count recovers one row's height before clearing. For example, 4 rows of 100 give
            // 400; a refresh with 2 messages gives 400/4 × 2 = 200, and an empty list keeps one
            // row of 100.
            if (listMess != null && listMess.Length > 0) {  
                RectTransform t = content.GetComponent (typeof(RectTransform)) as RectTransform;
                t.sizeDelta = new Vector2 (t.sizeDelta.x, t.sizeDelta.y / listMess.Length);
                foreach (Transform child in content.transform) {
                    Destroy (child.gameObject);
                }
                listMess = null;
            }          
            RectTransform rect = content.GetComponent (typeof(RectTransform)) as RectTransform;
            rect.sizeDelta = new Vector2 (rect.sizeDelta.x, rect.sizeDelta.y * Mathf.Max (1, allMessages.Count));
            listMess = new GameObject[allMessages.Count];
            for (int i = 0; i < allMessages.Count; i++) {
                listMess [i] = Instantiate (cellMess);
                string avatar = "1";
                if (allMessages [i].senderAvatar != null) {
                    avatar = allMessages [i].senderAvatar;
                }
                // Read messages have their tag turned off, while unread ones keep what the cell
                // prefab shows.
                if (allMessages [i].status == Message.MessageStatus.READ) {
                    listMess [i].GetComponent<melderia_message>().SetTag (false);
                }

                listMess [i].transform.SetParent (content.transform, false);
                string text = "";
				/* message and notificate content condition */
				if (allMessages [i].type == Message.MessageType.USER) {
					text = "Người gửi : ";
					string senderName = "";
					// Names over 30 characters are cut to 28 plus "+"; shorter names get " - "
					// appended before the title.
					if (allMessages [i].senderName.Length > 30) {
						senderName = allMessages [i].senderName.Substring (0,28) + "+";
					} else
						senderName = allMessages [i].senderName + " - ";

					string title = "";
					if (allMessages [i].title == null) {
						text += "(Unknown Message)";
					} else if (allMessages [i].title.Length > 19) {
						title = "(" + allMessages [i].title.Substring (0, 17) + "+)";
					} else {
						title = "(" + allMessages [i].title + ")";
					}
					text = text + senderName + title;		

					listMess [i].GetComponent<melderia_message> ().SetIcon (avatar, ImageSheet.instance.avaDics);
                    // Copied per message so each click closure opens its own message and remembers
                    // its sender for Reply.
                    int id = allMessages [i].id;
                    int senderId = allMessages [i].senderId;
                    listMess [i].GetComponent<melderia_message> ().readMess.onClick.AddListener (() => {
                        this.ReadMessage (1, id, senderId);
                    });
				} else if (allMessages [i].type == Message.MessageType.REWARD && allMessages [i].status == Message.MessageStatus.UNREAD) {
					listMess [i].GetComponent<melderia_message> ().SetIcon ("icon_claim_message", ImageSheet.instance.iconDics);
					text = allMessages [i].title + " - ";
					text = text + allMessages [i].content;
					// Combined title and content longer than 67 characters is cut to 63 plus "+".
					if (text.Length > 67) {
						text = text.Substring (0,63) + "+";
					}
					int id = allMessages [i].id;
					int value = allMessages [i].value;
					listMess [i].GetComponent<melderia_message> ().readMess.onClick.AddListener (() => {
						this.ClaimMessage (Message.MessageType.REWARD, id, value);
					});				
				}
				

				string createdDate = "Ngày gửi: ";
				createdDate += allMessages [i].createdDate;
				listMess [i].GetComponent<melderia_message> ().SetText (text, createdDate);
			}
		}
    }


    /// <summary>
    /// After the message is shown, the unread count and the list are requested again so the row's
    /// read state updates.
    /// </summary>
    private void onReadMessageDone (int resultCode, RootMessage rootMessage)
    {
        if (resultCode == ResultCode.Result.Ok) {
            Message message = rootMessage.message;
            string mess = "Tiêu đề: " + message.title + "\n";
            mess += "Nội dung: " + message.content;
            contentReadmess.text = mess;
            popup_readmess.SetCellSize (1);
            popup_readmess.Show (0);
            TemplateWarpRequestBuilder.getUserMessageCount ();
            getMessageRequest getParams = new getMessageRequest ();
            getParams.status = -1;
            getParams.page = 0;
            TemplateWarpRequestBuilder.getMessages (getParams);
        }
    }

    public void closeReadMess ()
    {
        popup_readmess.Hide ();
    }

    private void onDeleteMessagesDone (int resultCode)
    {
        // Runs whether or not the delete succeeded, and the list is reloaded either way.
        TemplateWarpRequestBuilder.getUserMessageCount ();
        string msg;
        if (resultCode == ResultCode.Result.Ok) {
            msg = "Đã xóa tin nhắn thành công";
        } else {
            msg = "Xóa tin nhắn thất bại, vui lòng thử lại";
        }
        UIHelper.Toast (msg, 0, null);
        getMessageRequest getParams = new getMessageRequest ();
        getParams.status = -1;
        getParams.page = 0;
        TemplateWarpRequestBuilder.getMessages (getParams);
    }

    private void onClaimRewardDone (int resultCode)
    {
        string msg;
        if (resultCode == ResultCode.Result.Ok) {
            TemplateWarpRequestBuilder.getUserMessageCount ();
            // A zero value marks a claim-all request from ClaimAllMessage. Otherwise the stored
            // amount is formatted with Vietnamese grouping, so 1500000 shows as "1.500.000",
            // followed by the chip name.
            if (messageClaimValue == 0) {
                msg = "Nhận toàn bộ phần thưởng thành công.";
            } else {
                string formatGold = messageClaimValue.ToString ("N0", CultureInfo.GetCultureInfo ("vi-VN"));
                msg = "Nhận thưởng thành công. Phần thưởng là " + formatGold + " " + Global._G.chipName;
            }
			// User info is fetched again so the balance reflects the reward.
			userRequest r = new userRequest ();
			r.userId = Global._G.user.id;
			TemplateWarpRequestBuilder.getUserInfo (r);
        } else if (resultCode == 26) {
            msg = "Nhận thưởng thất bại";
        } else if (resultCode == 27) {
            msg = "Bạn đã nhận thưởng";
        } else {
            msg = "Nhận thưởng thất bại (" + resultCode + ")";
        }
        UIHelper.ShowPopup ("Nhận thưởng", msg);
        getMessageRequest getParams = new getMessageRequest ();
        getParams.status = -1;
        getParams.page = 0;
        TemplateWarpRequestBuilder.getMessages (getParams);
    }

    /// <summary>
    /// Stores the opened message and sender ids. DeleteMessage and ReplyMessage act on these, not
    /// on a row selection.
    /// </summary>
    void ReadMessage (int _type, int id, int senderId)
    {
        messageRequest msgParams = new messageRequest ();
        msgParams.msgId = id;
        TemplateWarpRequestBuilder.readMessage (msgParams);
        selectdMessId = id;
        selectdFriendId = senderId;
    }

    void DeleteMessage ()
    {
        deleteMessRequest deleteParams = new deleteMessRequest ();
        deleteParams.msgIds = selectdMessId.ToString ();
        onConfirmDelMess (deleteParams);
    }

    /// <summary>
    /// Joins every loaded id with commas and no trailing comma, so ids 5, 8 and 9 give "5,8,9",
    /// then asks for confirmation.
    /// </summary>
    void DeleteAllMessage ()
    {
        deleteMessRequest deleteParams = new deleteMessRequest ();
        for (int i = 0; i < allMessages.Count; i++) {
            if (i < allMessages.Count - 1) {
                deleteParams.msgIds += allMessages [i].id + ",";
            } else if (i == (allMessages.Count - 1)) {
                deleteParams.msgIds += allMessages [i].id;
            }
        }
        onConfirmDelMess (deleteParams);
    }

    void ReplyMessage ()
    {
        popupSendMess.id = selectdFriendId;
        popupSendMess.OnClear ();
        popupSendMess.pm.Show ("Gửi tin nhắn");
    }

    /// <summary>
    /// Only the confirm button's callback sends the delete request.
    /// </summary>
    void onConfirmDelMess (deleteMessRequest _params)
    {
        UIHelper.ShowPopup ("Xóa tin nhắn", "Bạn có đồng ý xóa tin nhắn ? Tin nhắn đã xóa không thể khôi phục", "Hủy bỏ", null, "Xóa", () => {
            onConfirm (_params);
        });
    }

    void onConfirm (deleteMessRequest _params)
    {
        TemplateWarpRequestBuilder.deleteMessages (_params);
    }

    float messageClaimValue;

    /// <summary>
    /// The amount is kept for the result message, while the request carries the message id as a
    /// string.
    /// </summary>
    void ClaimMessage (int _type, int id, int value)
    {
        messageClaimValue = value;
        claimRequest claimParams = new claimRequest ();
        claimParams.type = _type;
        claimParams.value = id.ToString ();
        TemplateWarpRequestBuilder.claimReward (claimParams);
    }

    void ClaimAllMessage ()
    {
        messageClaimValue = 0;
        claimRequest claimParams = new claimRequest ();
        claimParams.type = Message.MessageType.REWARD;
        // Sends "all" instead of a message id, and the zero messageClaimValue tells the result
        // handler to report a claim of everything.
        claimParams.value = "all";
        TemplateWarpRequestBuilder.claimReward (claimParams);
    }

	public void OnShow ()
    {
        pm.Show (0);
        pm.SetCellSize (1);
    }

    /// <summary>
    /// Lets list_game bind its client listeners again when this popup closes.
    /// </summary>
    public void OnHide ()
    {
		if (list_game.instance != null) {
			list_game.instance.addListener ();
		}
    }
}
