/*
 * Drives a chat panel. Show opens or closes it through an animator flag and a cover. SendChat
 * posts the input text to the current room, or through the roomless overload when there is no
 * room. FillData turns each received message into a row under the grid. The input box is cleared
 * when the sender's own message comes back through FillData. Rows are kept in arrival order in
 * objectList, capped at ten, and the grid height is recomputed from that count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class _ChatView_Helper : MonoBehaviour
{
    public GameObject chatListView;
    public GameObject chatView;
    public GridLayoutGroup contentListView;
    public GameObject chatNofity;
    public GameObject cover;

    private List<GameObject> objectList = new List<GameObject>();
    /// <summary>
    /// Tracks whether the panel is open; Show flips it, and it gates both the Enter key and the
    /// unread notice.
    /// </summary>
    private bool isShow;

    public Button sendchatButton;

    public InputField inputField;

    void OnDestroy()
    {
        Debug.Log("_ChatView_Helper was destroyed");
    }

    void FixedUpdate()
    {
        if (Input.GetKeyDown(KeyCode.Return) && isShow)
            SendChat();
    }

    public void Show()
    {
        isShow = !isShow;
        this.chatListView.GetComponent<Animator>().SetBool("isShow", isShow);

        this.cover.SetActive(isShow);

        if (isShow)
        {
            this.chatNofity.SetActive(false);
        }
    }

    public void Reset()
    {
        inputField.text = string.Empty;
    }

    public void SendChat()
    {
        if(!string.IsNullOrEmpty(inputField.text))
        {

            // Stays disabled until the send callback re-enables it.
            sendchatButton.enabled = false;

            var message = inputField.text;
            var curRoom = Global._G.currentRoom;

            // A room id above zero selects the room overload; with no room, or an id of 0, the
            // message goes through the roomless one.
            if (curRoom != null && curRoom.room != null && curRoom.room.id > 0)
            {
                BuildWarpHelper.SendChat(
                    curRoom.room.id, 
                    message, 
                    0,
                    string.Empty, 
                    () =>
                    {
                        sendchatButton.enabled = true;
                    });
            }
            else
            {
                BuildWarpHelper.SendChat(message,
                    () =>
                    {
                        sendchatButton.enabled = true;
                    });
            }
        }
    }

    public void FillData(RootChatData chatData, bool updateSizeListView)
    {
        if(string.IsNullOrEmpty(chatData.message))
        {
            Debug.LogError(this.GetType().Name + " - FillData: message is null or empty");
            return;
        }

        // The player's own message has echoed back, so the input is cleared.
        if(chatData.userId == Global._G.user.id)
        {
            Reset();
        }

        try
        {
            // The notice lights up only for messages that arrive while the panel is closed.
            chatNofity.SetActive(!isShow);
            var chatRow = GameObject.Instantiate(chatView);

            var NameTxt = chatRow.GetComponent<_ChatInListData>().NameTxt;
            var ChatTxt = chatRow.GetComponent<_ChatInListData>().ChatTxt;
            var TimeTxt = chatRow.GetComponent<_ChatInListData>().TimeTxt;
            var BackgroundImage = chatRow.GetComponent<_ChatInListData>().BackgroundImage;

            NameTxt.text = chatData.userName;
            ChatTxt.text = chatData.message;
            TimeTxt.text = string.Empty;

            if (chatData.userId == Global._G.user.id)
            {
                var myColor = new Color32(255, 200, 0, 255);
                NameTxt.color = myColor;
                ChatTxt.color = Color.white;
            }

            chatRow.transform.SetParent(contentListView.transform, false);
            objectList.Add(chatRow);


            // When the eleventh row arrives, the oldest row leaves the list at once and its object
            // is destroyed two seconds later, so at most ten rows are tracked.
            if (objectList.Count > 10)
            {
                var oldest = objectList.FirstOrDefault();
                Destroy(oldest, 2f);
                objectList.RemoveAt(0);
            }


            if (updateSizeListView)
            {
                UpdateSizeListView();
            }
        }
        catch (System.Exception ex)
        {
            UIHelper.Log("FillData(RootChatData chatData, bool updateSizeListView) throw ex: " + ex.Message, true);
        }
        
    }

    void UpdateSizeListView()
    {
        var sizeDelta = contentListView.GetComponent<RectTransform>().sizeDelta;
        var grid = contentListView.GetComponent<GridLayoutGroup>();

        // The height is one row more than the count: 10 rows, a cell of 40 and padding of 5 top
        // and 5 bottom give 11 * 50 = 550.
        sizeDelta.y = ((objectList.Count + 1) * ((grid.cellSize.y) + grid.padding.bottom + grid.padding.top));

        contentListView.GetComponent<RectTransform>().sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Adds a batch without resizing per row, then sizes the grid once; a null or empty list
    /// changes nothing.
    /// </summary>
    private void FillData(List<RootChatData> chatList)
    {
        if (chatList != null && chatList.Any())
        {
            foreach (var m in chatList)
                FillData(m, false);

            UpdateSizeListView();
        }
    }
}
