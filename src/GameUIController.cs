/*
 * The card table's screen (Ba Cay, Ba Cay Ga and Lieng share it; BacayUIController adds their
 * own parts). Awake stores the scene singleton in Instance, and the static entry points check it
 * for null, logging instead of acting once it is gone. The local player always sits in
 * currentUser; the other players take the gamers seats in the order they arrive and keep them
 * until they leave. GetPlayersOnBoard maps each seated user id to its seat. The manager of the
 * scene (CardGameManager or LIENG_GameManager) registers itself in gameManager and drives the
 * table: the local hand is laid out under cardsOnHandTransform, and other players' cards are shown
 * beside their seat when they are revealed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GameUIController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake. All static methods test it for null before use.
    /// </summary>
    public static GameUIController Instance;

    /// <summary>
    /// The scene's card manager; it sets itself here when it starts.
    /// </summary>
    [NonSerialized]
    public CardGameManager gameManager;

    /// <summary>
    /// The local player's seat.
    /// </summary>
    public Gamer_Script currentUser;
    /// <summary>
    /// The other players' seats.
    /// </summary>
    public Gamer_Script[] gamers;
    /// <summary>
    /// Chip-type icon by the local player's money, hidden in gold rooms (chipType 1).
    /// </summary>
    public Image chipTypeImg;
    public GameObject coinBusrtEfxPrefab;
    /// <summary>
    /// A Card; one copy per card on the table.
    /// </summary>
    public GameObject cardPrefab;
    public Transform cardsOnHandTransform;
    /// <summary>
    /// Distance between neighbouring cards of the local hand.
    /// </summary>
    public float cardSpacing = 60f;
    public GameObject popupUserPrefab;

    private RoomInfo roomData;
    private popup_userInfo popupUserInfo;
    private readonly Dictionary<int, Gamer_Script> playersOnBoard = new Dictionary<int, Gamer_Script>();
    /// <summary>
    /// Other players' cards shown beside their seats; ClearCards removes them.
    /// </summary>
    private readonly List<GameObject> shownCards = new List<GameObject>();

    #region STATIC FUNC
    /// <summary>
    /// Seats the room's users: users is the whole room. The local player goes to currentUser,
    /// others keep their seat or take the first free one, and seats whose user is no longer in
    /// the list are emptied. The local player's owner flag and money are copied into Global.user.
    /// </summary>
    public static void SetUsers(List<UserData> users)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUsers: Game UI Controller has been destroyed", true);
            return;
        }

        Instance.UpdateUIPlayers(users);
    }

    /// <summary>
    /// Shows or hides the table button whose object has this name (for example "BACAY_submit_btn").
    /// </summary>
    public static void SetButtonActive(string name, bool active)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetButtonActive: Game UI Controller has been destroyed", true);
            return;
        }

        Button button = Instance.GetComponentsInChildren<Button>(true).FirstOrDefault(x => x.gameObject.name == name);
        if (button == null)
        {
            UIHelper.Log("SetButtonActive: no button " + name, true);
            return;
        }

        button.gameObject.SetActive(active);
    }

    public static RoomInfo GetRoomData()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
            return null;
        }

        return Instance.roomData;
    }

    /// <summary>
    /// The seat of a user on the table, or null.
    /// </summary>
    public static Gamer_Script GetPlayer(int userId)
    {
        if (Instance == null)
        {
            UIHelper.Log("GetPlayer: Game UI Controller has been destroyed", true);
            return null;
        }

        Gamer_Script gamer;
        Instance.playersOnBoard.TryGetValue(userId, out gamer);
        return gamer;
    }

    public static void SetUserInfo(RootUserInfo data)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUserInfo: Game UI Controller has been destroyed", true);
            return;
        }

        // Only a popup opened by Avatar_Click is refreshed.
        if (Instance.popupUserInfo != null)
        {
            Instance.popupUserInfo.displayInfo(data);
        }
    }

    /// <summary>
    /// A user's money in the room's currency: gold in gold rooms (chipType 1), koin otherwise.
    /// </summary>
    public static long CoinOf(UserData user)
    {
        RoomInfo room = GetRoomData();
        return room != null && room.chipType == 1 ? user.gold : user.koin;
    }
    #endregion STATIC FUNC

    public virtual void Awake()
    {
        Instance = this;
        UIHelper.Init(gameObject);
        if (Global._G.currentRoom != null)
        {
            roomData = Global._G.currentRoom.room;
        }
        if (roomData != null)
        {
            chipTypeImg.gameObject.SetActive(roomData.chipType != 1);
        }
    }

    /// <summary>
    /// Keeps the room's latest state for GetRoomData; the chip-type icon is hidden in gold rooms.
    /// </summary>
    public virtual void UpdateRoom(RoomInfo room)
    {
        if (room == null)
        {
            return;
        }

        roomData = room;
        chipTypeImg.gameObject.SetActive(room.chipType != 1);
    }

    public Dictionary<int, Gamer_Script> GetPlayersOnBoard()
    {
        return playersOnBoard;
    }

    /// <summary>
    /// Empties the seat of a user who left.
    /// </summary>
    public void RemoveUser(int userId)
    {
        Gamer_Script gamer;
        if (playersOnBoard.TryGetValue(userId, out gamer))
        {
            playersOnBoard.Remove(userId);
            gamer.SetData(null);
        }
    }

    /// <summary>
    /// Puts one card of the local hand on the table, index places it from the left.
    /// </summary>
    public Card CreateCard(CardData data, int index)
    {
        GameObject obj = Instantiate(cardPrefab);
        obj.transform.SetParent(cardsOnHandTransform, false);
        obj.transform.localPosition = Vector3.right * cardSpacing * index;
        Card card = obj.GetComponent<Card>();
        card.SetData(data);
        return card;
    }

    /// <summary>
    /// Shows a player's cards beside their seat, laid along the seat's showCardDirection.
    /// </summary>
    public void ShowCards(Gamer_Script gamer, List<CardData> cards)
    {
        for (int i = 0; i < cards.Count; i++)
        {
            GameObject obj = Instantiate(cardPrefab);
            obj.transform.SetParent(transform, false);
            obj.transform.position = gamer.Position + gamer.showCardDirection * i;
            obj.GetComponent<Card>().SetData(cards[i]);
            shownCards.Add(obj);
        }
    }

    /// <summary>
    /// Removes the cards shown beside the seats.
    /// </summary>
    public void ClearCards()
    {
        foreach (GameObject obj in shownCards)
        {
            Destroy(obj);
        }
        shownCards.Clear();
    }

    /// <summary>
    /// Opens the info popup of the player in a seat and asks the server for their details, which
    /// SetUserInfo fills in when they arrive. The popup is created once and reused; its owner
    /// actions are offered when the local player owns the room.
    /// </summary>
    public void Avatar_Click(int userId)
    {
        Gamer_Script gamer;
        if (userId <= 0 || !playersOnBoard.TryGetValue(userId, out gamer))
        {
            return;
        }

        TemplateWarpRequestBuilder.getUserInfo(new userRequest() { userId = userId });
        if (popupUserInfo == null)
        {
            GameObject popupUser = Instantiate(popupUserPrefab);
            popupUserInfo = popupUser.GetComponent<popup_userInfo>();
        }
        popupUserInfo.displayInfo(new RootUserInfo() { user = gamer.playerUI.Data });
        popupUserInfo.displayType(true, Global._G.user.owner);
        popupUserInfo.OnShow(0);
        popupUserInfo.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
    }

    public void BackClick()
    {
        BuildWarpHelper.LeaveRoom(() =>
        {
            UIHelper.Log("Leave room is timeout", true);
        });
    }

    private void UpdateUIPlayers(List<UserData> users)
    {
        users = users.Where(x => x != null && x.id != 0).ToList();
        foreach (int id in playersOnBoard.Keys.ToList())
        {
            if (!users.Any(x => x.id == id))
            {
                RemoveUser(id);
            }
        }

        foreach (UserData user in users)
        {
            Gamer_Script gamer;
            if (user.id == Global._G.user.id)
            {
                gamer = currentUser;
                Global._G.user.owner = user.owner;
                Global._G.user.koin = user.koin;
                Global._G.user.gold = user.gold;
            }
            else if (!playersOnBoard.TryGetValue(user.id, out gamer))
            {
                gamer = gamers.FirstOrDefault(x => !playersOnBoard.ContainsValue(x));
                if (gamer == null)
                {
                    UIHelper.Log("SetUsers: no free seat for " + user.id, true);
                    continue;
                }
            }

            playersOnBoard[user.id] = gamer;
            gamer.SetData(user);
            gamer.SetReady(true);
            gamer.SetCoin(CoinOf(user));
        }

        foreach (Gamer_Script gamer in gamers)
        {
            if (!playersOnBoard.ContainsValue(gamer))
            {
                gamer.SetData(null);
            }
        }
    }
}
