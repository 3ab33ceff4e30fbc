/*
 * Shows one incoming table invitation and lets the player accept it, dismiss it, or toggle
 * blocking of later invites. The static data must be set before the popup is created, because
 * Start reads the inviter's name and the room fields from it once. Accepting joins the room only
 * if the balance in the table's currency covers ten times the stake. Otherwise the popup closes
 * and a low-balance prompt opens.
 */
using UnityEngine;
using UnityEngine.UI;

public class inviteMessage : MonoBehaviour {
    public Text notification;
    public Text userName;
    public int idRoom;
    public string name;
    public int chipType;
    public int valueTable;
    private string nameCoin;
    public static JSONObject data;
    public static inviteMessage ins;
    [SerializeField]
    GameObject popup_not_money;
    GameObject notMoneyPopup;
    [SerializeField]
    GameObject imgOn, imgOff;

    void Awake()
    {
        // Only one invitation popup lives at a time: a newer one destroys the older one.
        if (ins != null)  
            Destroy(ins.gameObject);
        ins = this;
        // The icons mirror the shared block flag held on list_game.
        if(list_game.blockInviteToPlay)
        {
            imgOn.SetActive(true);
            imgOff.SetActive(false);
        }
        else
        {
            imgOn.SetActive(false);
            imgOff.SetActive(true);
        }    
       
    }

    private void Start()
    {
        if(data != null)
        {      
            name = data["user"]["displayName"].ToString();
            chipType = int.Parse(data["room"]["chipType"].ToString());           
            valueTable = int.Parse(data["room"]["bet"].ToString());
            idRoom = int.Parse(data["room"]["id"].ToString());
            show();
            GetComponent<Animator>().enabled = true;
        }
    }

    public void show ()
    {
        // chipType 1 means a win table; any other value means a chip table.
        if(chipType == 1)
            nameCoin = textContent.winName;
        else
            nameCoin = textContent.chipName; 
        userName.text = name;
        notification.text = "Mời bạn chơi bàn : "+ valueTable.ToString() + " " +nameCoin + "\nBạn có muốn tham gia không?";
    }

    public void cancel()
    {
        GetComponent<Animator>().Play("popup_new_close");
        Destroy(gameObject, 1);
    }

    public void invite()
    {
        // chipType 0 is checked against koin and any other value against gold; for example, a
        // stake of 500 needs at least 5000.
        if(chipType == 0)
        {
            if(Global._G.user.koin < valueTable*10)
            {
                cancel();
                instancePopupNotMoney();
            }
            else
            {
                joinRoom();
            }
               
        }    
        else
        {
            if (Global._G.user.gold < valueTable * 10)
            {
                cancel();
                instancePopupNotMoney();             
            }
            else
            {
                joinRoom();
            }              
        }            
    }

    void joinRoom()
    {        
        joinRoomInviteToPlay request = new joinRoomInviteToPlay();
        request.roomId = idRoom;
        TemplateWarpRequestBuilder.joinRoomInviteToPlay(request);
    }

    public void blockInvite()
    {
        list_game.blockInviteToPlay = !list_game.blockInviteToPlay;
        if(list_game.blockInviteToPlay)
        {
            imgOn.SetActive(true);
            imgOff.SetActive(false);
        }
        else
        {
            imgOn.SetActive(false);
            imgOff.SetActive(true);
        }    
    }

    public void instancePopupNotMoney()
    {
        notMoneyPopup = Instantiate(popup_not_money);
        // Parented to this popup's parent, because cancel destroys this popup a second later.
        notMoneyPopup.transform.SetParent(transform.parent, false);
    }
}
