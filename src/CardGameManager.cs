/*
 * Routes the shared network client's card-table events into the table screen (GameUIController,
 * BacayUIController and the seats) for Ba Cay and Ba Cay Ga; LIENG_GameManager adds Lieng's
 * betting turns. AddListener subscribes every handler and RemoveListener, also run on scene
 * change, unsubscribes them. Room snapshots (room info, a player joining) seat the users and
 * refresh the room; leaving, kicks and owner changes update the seats. START_MATCH deals the local
 * hand into cardsOnHand, shows its points (the cards' sum mod 10, 10/J/Q/K counting 0) in
 * valueCardTxt and three hidden cards on every other seat; a shown hand
 * (SUBMIT_TURN) is laid open beside its seat; END_MATCH opens every hand and shows each seat's
 * result and money. Bets (BACAY) go on the seats, and the chicken pot (BACAY_GA) into the room.
 * The user-info callback is deferred through a static queue that FixedUpdate drains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CardGameManager : GameManager
{
    public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

    /// <summary>
    /// The local hand, keyed "card_face". Cards marked isSelected are the ones GetSubmitCards
    /// sends.
    /// </summary>
    public Dictionary<string, Card> cardsOnHand = new Dictionary<string, Card>();

    /// <summary>
    /// Players whose hand is already open beside their seat in this hand.
    /// </summary>
    private readonly HashSet<int> shownHands = new HashSet<int>();

    public override void Start()
    {
        if (GameUIController.Instance != null)
        {
            GameUIController.Instance.gameManager = this;
        }
        SetActionButtons(false);
        base.Start();
    }

    private void FixedUpdate()
    {
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
    }

    public override void OnGotoScene(string sceneName)
    {
        RemoveListener();
        DOTween.KillAll(false, Minigame.MinigameTweenId);
        SceneManager.LoadScene(sceneName);
    }

    public override void AddListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo += _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnJoinRoom += _wc_OnJoinRoom;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnKickUser += _wc_OnKickUser;
        TemplateWarpClient._wc.OnPassOwner += _wc_OnPassOwner;
        TemplateWarpClient._wc.OnChipChanged += _wc_OnChipChanged;
        TemplateWarpClient._wc.OnStartMatch += _wc_OnStartMatch;
        TemplateWarpClient._wc.OnSubmitTurn += _wc_OnSubmitTurn;
        TemplateWarpClient._wc.OnSubmitFailed += _wc_OnSubmitFailed;
        TemplateWarpClient._wc.OnEndMatch += _wc_OnEndMatch;
        TemplateWarpClient._wc.OnNotifySetBet += _wc_OnNotifySetBet;
        TemplateWarpClient._wc.OnNotifyChickenBet += _wc_OnNotifyChickenBet;
        TemplateWarpClient._wc.OnReconnected += _wc_OnReconnected;

        // An assignment, not a subscription: it replaces any earlier callback, and the handler
        // runs in FixedUpdate.
        TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => ExecuteOnMainThread.Enqueue(() => onGetUserInfoDone(status, data));
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo -= _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnJoinRoom -= _wc_OnJoinRoom;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnKickUser -= _wc_OnKickUser;
        TemplateWarpClient._wc.OnPassOwner -= _wc_OnPassOwner;
        TemplateWarpClient._wc.OnChipChanged -= _wc_OnChipChanged;
        TemplateWarpClient._wc.OnStartMatch -= _wc_OnStartMatch;
        TemplateWarpClient._wc.OnSubmitTurn -= _wc_OnSubmitTurn;
        TemplateWarpClient._wc.OnSubmitFailed -= _wc_OnSubmitFailed;
        TemplateWarpClient._wc.OnEndMatch -= _wc_OnEndMatch;
        TemplateWarpClient._wc.OnNotifySetBet -= _wc_OnNotifySetBet;
        TemplateWarpClient._wc.OnNotifyChickenBet -= _wc_OnNotifyChickenBet;
        TemplateWarpClient._wc.OnReconnected -= _wc_OnReconnected;

        TemplateWarpClient._wc.onGetUserInfoDone = null;
    }

    /// <summary>
    /// The cards of the local hand marked isSelected.
    /// </summary>
    public List<CardData> GetSubmitCards()
    {
        return cardsOnHand.Values.Where(x => x.isSelected).Select(x => x.cardData).ToList();
    }

    /// <summary>
    /// Shows or hides the buttons of the local player's move: showing the hand in Ba Cay, folding,
    /// calling and raising in Lieng.
    /// </summary>
    protected virtual void SetActionButtons(bool active)
    {
        GameUIController.SetButtonActive("BACAY_submit_btn", active);
    }

    protected static int ChipType()
    {
        RoomInfo room = GameUIController.GetRoomData();
        return room != null && room.chipType == 1 ? 1 : 0;
    }

    private void onGetUserInfoDone(int status, RootUserInfo data)
    {
        if (status == 0)
        {
            GameUIController.SetUserInfo(data);
        }
    }

    private void _wc_OnReconnected(int resultCode)
    {
        if (resultCode == (int)ResultCode.NOT_CONNECTED)
        {
            UIHelper.Log($"CardGameManager  Instance_OnReconnected  resultCode:{resultCode}", true);
            TemplateWarpClient._wc.onLostConnection((int)ResultCode.NOT_CONNECTED);
        }
        else if (Global._G.currentRoom != null)
        {
            BuildWarpHelper.GetRoomInfo(Global._G.currentRoom, () => { UIHelper.Log("GetRoomInfo is time out.", true); });
        }
    }

    /// <summary>
    /// The room info reply is a Room: the room's state and all its users.
    /// </summary>
    public void _wc_OnGetRoomInfo(int requestType, int resultCode, byte[] payLoad)
    {
        if (resultCode != 0)
        {
            UIHelper.Log($"{GetType().Name} - Instance_OnGetRoomInfo: Error(resultCode: {resultCode})", true);
            return;
        }

        SetRoom(ZenMessagePack.DeserializeObject<Room>(payLoad, 3));
    }

    /// <summary>
    /// Another player sat down: the notify carries the room and all its users.
    /// </summary>
    public void _wc_OnJoinRoom(Room data)
    {
        SetRoom(data);
    }

    private void SetRoom(Room data)
    {
        if (data == null)
        {
            UIHelper.Log($"{GetType().Name} SetRoom: data is null!", true);
            return;
        }
        // Seats first: the room update reads them (the chicken pot flies from every seat).
        if (data.users != null && data.users.Any())
        {
            GameUIController.SetUsers(data.users);
        }
        if (data.room != null && GameUIController.Instance != null)
        {
            GameUIController.Instance.UpdateRoom(data.room);
        }
    }

    public void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        if (resultCode == 0)
        {
            if (Global._G.user.id == userId)
            {
                OnGotoScene(Global._G.list_game);
            }
            else if (GameUIController.Instance != null)
            {
                GameUIController.Instance.RemoveUser(userId);
            }
        }
        else if (resultCode == (int)ResultCode.NOT_CONNECTED)
        {
            UIHelper.Log($"Card _wc_OnLeaveRoom  resultCode:{resultCode}", true);
            TemplateWarpClient._wc.onLostConnection((int)ResultCode.NOT_CONNECTED);
        }
    }

    public void _wc_OnKickUser(int userId)
    {
        if (Global._G.user.id == userId)
        {
            UIHelper.Toast("Bạn đã bị mời ra khỏi phòng");
            OnGotoScene(Global._G.list_game);
        }
        else if (GameUIController.Instance != null)
        {
            GameUIController.Instance.RemoveUser(userId);
        }
    }

    /// <summary>
    /// userId is the new owner of the room.
    /// </summary>
    public void _wc_OnPassOwner(TurnData data)
    {
        if (GameUIController.Instance == null)
        {
            return;
        }

        foreach (var item in GameUIController.Instance.GetPlayersOnBoard())
        {
            item.Value.playerUI.Data.owner = item.Key == data.userId;
            item.Value.SetOwner(item.Key == data.userId);
        }
        Global._G.user.owner = Global._G.user.id == data.userId;
        // The bet slider is offered to players who do not own the room.
        GameUIController.Instance.UpdateRoom(GameUIController.GetRoomData());
    }

    /// <summary>
    /// Money changed for the users listed; only their seats are updated.
    /// </summary>
    public void _wc_OnChipChanged(List<UserData> users)
    {
        foreach (UserData user in users)
        {
            SetMoney(user);
        }
    }

    protected static void SetMoney(UserData user)
    {
        if (user == null)
        {
            return;
        }
        if (user.id == Global._G.user.id)
        {
            Global._G.user.koin = user.koin;
            Global._G.user.gold = user.gold;
        }
        Gamer_Script gamer = GameUIController.GetPlayer(user.id);
        if (gamer != null)
        {
            SetSeatMoney(gamer, user);
            gamer.SetCoin(GameUIController.CoinOf(user));
        }
    }

    /// <summary>
    /// Keeps the seat's user data (read by the info popup) in step with the money shown.
    /// </summary>
    private static void SetSeatMoney(Gamer_Script gamer, UserData user)
    {
        if (gamer.playerUI.Data != null && gamer.playerUI.Data.id == user.id)
        {
            gamer.playerUI.Data.koin = user.koin;
            gamer.playerUI.Data.gold = user.gold;
        }
    }

    /// <summary>
    /// A TurnData: cards is the local player's hand and room the room now playing. Every seated
    /// player is dealt as many cards.
    /// </summary>
    public void _wc_OnStartMatch(byte[] payLoadBytes)
    {
        TurnData turn = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
        if (turn == null || GameUIController.Instance == null)
        {
            UIHelper.Log($"{GetType().Name} _wc_OnStartMatch: data is null", true);
            return;
        }

        ClearHand();
        GameUIController.Instance.ClearCards();
        shownHands.Clear();
        List<CardData> cards = turn.cards ?? new List<CardData>();
        for (int i = 0; i < cards.Count; i++)
        {
            CardData data = cards[i];
            cardsOnHand[data.card + "_" + data.face] = GameUIController.Instance.CreateCard(data, i);
        }
        BacayUIController.Instance.valueCardTxt.text = cards.Any() ? (cards.Sum(x => x.card >= 10 ? 0 : x.card) % 10).ToString() : string.Empty;

        foreach (var item in GameUIController.Instance.GetPlayersOnBoard())
        {
            item.Value.Reset();
            item.Value.SetReady(true);
            if (item.Key != Global._G.user.id)
            {
                item.Value.SetRemainCard(cards.Count);
            }
        }

        GameUIController.Instance.UpdateRoom(turn.room);
        OnDealt();
    }

    /// <summary>
    /// In Ba Cay the local player may show the hand as soon as it is dealt.
    /// </summary>
    protected virtual void OnDealt()
    {
        SetActionButtons(cardsOnHand.Any());
    }

    /// <summary>
    /// userId showed the hand in cards.
    /// </summary>
    public void _wc_OnSubmitTurn(TurnData data)
    {
        if (data == null || GameUIController.Instance == null)
        {
            return;
        }

        if (data.userId == Global._G.user.id)
        {
            SetActionButtons(false);
            UnselectHand();
            return;
        }

        Gamer_Script gamer = GameUIController.GetPlayer(data.userId);
        if (gamer != null && data.cards != null && data.cards.Any() && shownHands.Add(data.userId))
        {
            gamer.SetRemainCard(0);
            GameUIController.Instance.ShowCards(gamer, data.cards);
        }
    }

    /// <summary>
    /// The server refused the hand (it has shown the toast): the hand goes back unselected.
    /// </summary>
    public void _wc_OnSubmitFailed()
    {
        UnselectHand();
    }

    /// <summary>
    /// A CardResultData: every hand is opened beside its seat and the seat shows what it won or
    /// lost and the money left; the room returns to waiting for the next hand.
    /// </summary>
    public void _wc_OnEndMatch(byte[] payLoadBytes)
    {
        CardResultData result = ZenMessagePack.DeserializeObject<CardResultData>(payLoadBytes, 3);
        if (result == null || GameUIController.Instance == null)
        {
            UIHelper.Log($"{GetType().Name} _wc_OnEndMatch: data is null", true);
            return;
        }

        // The room first: a chicken pot change would offer the hand again, which is over now.
        GameUIController.Instance.UpdateRoom(result.room);
        SetActionButtons(false);
        UnselectHand();
        foreach (Gamer_Script gamer in GameUIController.Instance.GetPlayersOnBoard().Values)
        {
            gamer.SetTurn(false);
        }

        int chipType = ChipType();
        foreach (HandResult hand in result.hands ?? new List<HandResult>())
        {
            if (hand.user == null)
            {
                continue;
            }
            Gamer_Script gamer = GameUIController.GetPlayer(hand.user.id);
            if (gamer == null)
            {
                continue;
            }
            if (hand.user.id == Global._G.user.id)
            {
                Global._G.user.koin = hand.user.koin;
                Global._G.user.gold = hand.user.gold;
            }
            else if (hand.cards != null && shownHands.Add(hand.user.id))
            {
                gamer.SetRemainCard(0);
                GameUIController.Instance.ShowCards(gamer, hand.cards);
            }
            SetSeatMoney(gamer, hand.user);
            gamer.SetChipChange(hand.chip, hand.user, chipType);
            gamer.SetEffect(hand.chip > 0 ? "Thắng" : hand.chip < 0 ? "Thua" : "Hòa", true, hand.chip > 0);
        }
    }

    /// <summary>
    /// A BACAY bet: user put bet on the hand.
    /// </summary>
    public void _wc_OnNotifySetBet(CasinoTurnData data)
    {
        if (data == null || data.user == null)
        {
            return;
        }

        Gamer_Script gamer = GameUIController.GetPlayer(data.user.id);
        if (gamer != null)
        {
            gamer.SetBACAYBet(data.bet, ChipType());
        }
        if (data.user.id == Global._G.user.id && BacayUIController.Instance != null)
        {
            BacayUIController.Instance.currentBet = data.bet;
        }
    }

    /// <summary>
    /// The chicken pot (BACAY_GA) took the users' stakes: their money and the room's pot change.
    /// </summary>
    public void _wc_OnNotifyChickenBet(CasinoTurnData data)
    {
        if (data == null)
        {
            return;
        }

        if (data.users != null)
        {
            foreach (UserData user in data.users)
            {
                SetMoney(user);
            }
        }
        SetMoney(data.user);
        if (data.room != null && GameUIController.Instance != null)
        {
            GameUIController.Instance.UpdateRoom(data.room);
        }
    }

    private void UnselectHand()
    {
        foreach (Card card in cardsOnHand.Values)
        {
            card.isSelected = false;
        }
    }

    private void ClearHand()
    {
        foreach (Card card in cardsOnHand.Values)
        {
            Destroy(card.gameObject);
        }
        cardsOnHand.Clear();
    }
}
