/*
 * Keeps one long-lived client for a game server, combining a framed binary socket protocol for
 * live requests and notifications with several HTTP form calls used for setup and account actions.
 * Update drives the socket each frame: it retries connecting, polls received bytes no faster than
 * recieveDelay, and sends keep-alives whose unanswered count moves the state from CONNECTED to
 * RECOVERING and, if recovery also fails, to a lost-connection popup. Incoming bytes are buffered
 * by ResponseData, cut into response and notification frames, decoded with ZenMessagePack, and
 * dispatched by OnResponse and OnNotify to events for room and game updates or to single-slot
 * callback fields for request results. Outgoing requests pass through Send, which can register a
 * per-key timeout coroutine that StopTimeOut cancels when the matching reply arrives, and which
 * drops a second send under a key whose timeout is still running. The status and dataJSON fields
 * are scratch state shared by every handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// MonoBehaviour kept across scene loads; the static _wc field holds the most recently awakened
/// instance, and every public handler and coroutine here reports through the events and callback
/// fields declared below.
/// </summary>
public class TemplateWarpClient : MonoBehaviour
{
    /// <summary>
    /// Minimum number of seconds between two socket_recv polls in Update; with the default of 1,
    /// bytes are pulled from the channel at most about once a second whatever the frame rate.
    /// </summary>
    public float recieveDelay = 1f;

    /// <summary>
    /// Default timeout in seconds used by the Send overloads whenever they are called with the -1
    /// duration sentinel, so a caller that passes no duration waits 10 seconds by default.
    /// </summary>
    public float recieveTimeOut = 10f;

    /// <summary>
    /// Singleton handle assigned in Awake; a newer instance destroys the GameObject of the older
    /// one and takes its place here, and checkLocation starts its follow-up coroutine through it.
    /// </summary>
    public static TemplateWarpClient _wc;

    [HideInInspector]
    public string currentGame;

    /// <summary>
    /// Set to true by serverCloseSocket and by sendTimeOut; nothing in this class sets it back to
    /// false.
    /// </summary>
    [HideInInspector]
    public bool getKickedOut;

    /// <summary>
    /// Stamped with Time.time when the server closes the socket or when recovery gives up; this
    /// class only writes it.
    /// </summary>
    [HideInInspector]
    public float timeToRecovery;

    /// <summary>
    /// Seconds spent in CONNECTING without a connected socket; Update adds deltaTime each frame,
    /// shows a warning toast when the total reaches 2 and resets it to zero, so the toast repeats
    /// roughly every two seconds.
    /// </summary>
    [HideInInspector]
    public float timeToConnecting;

    [HideInInspector]
    public bool isInGame;

    /// <summary>
    /// Token returned by getAPIToken and sent as the token header by forgotPassword, register and
    /// getDealerConfigure, so getAPIToken has to finish before any of those is started.
    /// </summary>
    [HideInInspector]
    public string apiToken;

    [HideInInspector]
    public bool getApiFailed;

    /// <summary>
    /// Keep-alives sent while CONNECTED that have not yet been answered; any KEEP_ALIVE response
    /// resets it, and incrementKeepAlives compares it with
    /// WarpConfig.pendingKeepAliveIntervalsLimit to decide when to start recovery.
    /// </summary>
    [HideInInspector]
    public int countPendingKeepAlives;

    /// <summary>
    /// Keep-alives sent while RECOVERING; Update uses it to pick every third attempt for
    /// socket_recovering, and incrementKeepAlives gives up through sendTimeOut once it passes
    /// WarpConfig.recoveryInterval.
    /// </summary>
    private int countPendingRecovery;

    /// <summary>
    /// Raised by serverCloseSocket and sendTimeOut and cleared only by the next successful LOGIN
    /// response.
    /// </summary>
    private bool isRecovery;

    /// <summary>
    /// Parsed body of the latest HTTP reply, shared by all HTTP coroutines; each writes it and
    /// reads it within the same frame with no yield in between, so one coroutine's value is not
    /// seen by another.
    /// </summary>
    private JSONObject dataJSON;

    /// <summary>
    /// Refreshed both when a keep-alive is sent and whenever any response or notification arrives,
    /// so steady traffic from the server postpones the next keep-alive.
    /// </summary>
    private float tcpLastSendTime;

    /// <summary>
    /// Time of the last socket_recv poll; compared with recieveDelay in Update.
    /// </summary>
    private float recieveLastTime;

    /// <summary>
    /// Key and secret stored by initialize and posted by getAPIToken to obtain apiToken.
    /// </summary>
    private string apiKey;

    private string secretKey;

    /// <summary>
    /// Last result code, shared by the HTTP coroutines and OnResponse; 0 means success, and 100 is
    /// the value the HTTP coroutines use for a transport error.
    /// </summary>
    private int status;

    /// <summary>
    /// Maps a timeout key string to its running coroutine; the Send overloads add entries,
    /// StopTimeOut stops and removes them, and IsWorking on a key blocks duplicate sends while an
    /// entry exists.
    /// </summary>
    private TimeOutHelper timeOutHelper;

    /// <summary>
    /// Raised from the KEEP_ALIVE branch of OnResponse when a keep-alive answer ends recovery, with
    /// that response's result code.
    /// </summary>
    public event ReconnectedDelegate OnReconnected;

    /// <summary>
    /// Raised for notification 20 with decoded chat data; OnWorldChat below is the same for
    /// notification 53.
    /// </summary>
    public event ChatDelegate OnChat;

    public event WorldChatDelegate OnWorldChat;

    public event HeadlineDelegate OnHeadline;

    /// <summary>
    /// Raised for notification 5 with only the kicked user's id taken from the decoded TurnData.
    /// </summary>
    public event KickUserDelegate OnKickUser;

    /// <summary>
    /// Raised for notification 1 with the decoded Room that was joined.
    /// </summary>
    public event JoinRoomDelegate OnJoinRoom;

    /// <summary>
    /// Raised for notifications 2 and 19 with the leaving user's id and result code 0, and for the
    /// LEAVE_ROOM response with the local user's id and the server's result code.
    /// </summary>
    public event LeaveRoomDelegate OnLeaveRoom;

    /// <summary>
    /// Raised for the GET_ROOM_INFO response with the request type, result code and raw payload,
    /// leaving decoding to subscribers.
    /// </summary>
    public event GetRoomInfoDelegate OnGetRoomInfo;

    /// <summary>
    /// Receives the raw START_MATCH payload; OnEndMatch below likewise gets the raw bytes of
    /// notification 10, so subscribers do their own decoding.
    /// </summary>
    public event StartMatchDelegate OnStartMatch;

    public event EndMatchDelegate OnEndMatch;

    /// <summary>
    /// Set, pass and submit turn correspond to notifications 13, 12 and 11; each cancels its
    /// pending timeout before checking for subscribers.
    /// </summary>
    public event SetTurnDelegate OnSetTurn;

    public event PassTurnDelegate OnPassTurn;

    public event SubmitTurnDelegate OnSubmitTurn;

    /// <summary>
    /// Raised for notification 22 with decoded TurnData.
    /// </summary>
    public event WhiteWinDelegate OnWhiteWin;

    /// <summary>
    /// OnReady and OnUnready are raised for the SET_READY and SET_UNREADY notifications after their
    /// timeouts are cleared.
    /// </summary>
    public event SetReadyDelegate OnReady;

    public event SetUnreadyDelegate OnUnready;

    /// <summary>
    /// Raised for notification 17 with decoded TurnData.
    /// </summary>
    public event PassOwnerDelegate OnPassOwner;

    /// <summary>
    /// Raised for notification 16 only when the decoded room has at least one user; an empty or
    /// missing list is logged instead.
    /// </summary>
    public event ChipChangedDelegate OnChipChanged;

    /// <summary>
    /// Raised for notification 55 with one user id; OnThoi3Bich is raised for notification 56 with
    /// loser id first and winner id second.
    /// </summary>
    public event Dut3BichDelegate OnDut3Bich;

    public event Thoi3BichDelegate OnThoi3Bich;

    /// <summary>
    /// Raised after the invalid-move toast when a GAME_REQUEST is rejected with BAD_REQUEST and the
    /// rejected type is the TLMN submit-turn request.
    /// </summary>
    public event SubmitTurnFailedDelegate OnSubmitFailed;

    /// <summary>
    /// Request, cancel turn and red alert correspond to notifications 26, 27 and 28; the first two
    /// clear their SAM timeouts.
    /// </summary>
    public event RequestTurnDelegate OnRequestTurn;

    public event CancelTurnDelegate OnCancelTurn;

    public event RedAlertDelegate OnRedAlert;

    /// <summary>
    /// Shares notification 38 with OnNotifySetBet, but only one of the two fires: OnSetBet takes
    /// the notification whenever it has any subscriber.
    /// </summary>
    public event NotifyUserSetBetDelegate OnSetBet;

    /// <summary>
    /// Raised for notification 58 after the XOCDIA clear-bet timeout is cleared.
    /// </summary>
    public event NotifyUserClearBetDelegate OnClearBet;

    /// <summary>
    /// Raised for notification 14 with the raw payload and the value 3; notification 14 also
    /// reaches onActionsInLobbyDone earlier in OnNotify, so both can fire for one frame.
    /// </summary>
    public event RoomStateChangedDelegate OnRoomStateChanged;

    /// <summary>
    /// Raised when a successful GAME_REQUEST outside the SLOT lobby decodes to the
    /// GET_PLAYERS_IN_ROOM type, with that reply's user list.
    /// </summary>
    public event GetPlayerDelegate OnGetPlayers;

    /// <summary>
    /// Raised in the SLOT lobby for a successful GAME_REQUEST whose payload type field is SLOT
    /// START_MATCH, with the untyped JSON.
    /// </summary>
    public event SlotStartMatchDelegate OnSlotStart;

    /// <summary>
    /// Jackpot history and user history share one delegate type and are chosen by the payload's
    /// type field in the SLOT branch of OnResponse.
    /// </summary>
    public event SlotHuHistoryDelegate OnSlotHuHistory;

    public event SlotHuHistoryDelegate OnSlotUserHistory;

    /// <summary>
    /// Raised when a GAME_REQUEST fails with INVALID_CHIP_MIN_BET or INVALID_CHIP and the rejected
    /// request was the SLOT start.
    /// </summary>
    public event SlotStartFailed OnSlotStartFailed;

    /// <summary>
    /// Notification 32 goes to this event in lobbies whose name contains MAUBINH, and to
    /// OnPHOMUserSubmitSuite in lobbies whose name contains PHOM.
    /// </summary>
    public event UserSubmitSuiteDelegate OnUserSubmitSuite;

    /// <summary>
    /// Raised for notification 44 and OnCompareChi for notification 45; both payloads are decoded
    /// before the subscriber check.
    /// </summary>
    public event UserCancelSubmitSuiteDelegate OnUserCancelSubmitSuite;

    public event CompareChiDelegate OnCompareChi;

    /// <summary>
    /// Get card, take card and attach card correspond to notifications 29, 30 and 31, each clearing
    /// the matching PHOM timeout and passing PHOM_TurnData.
    /// </summary>
    public event UserGetCardDelegate OnUserGetCard;

    public event UserTakeCardDelegate OnUserTakeCard;

    public event AttachCardToSuiteDelegate OnAttachCardToSuite;

    public event PHOM_UserSubmitSuiteDelegate OnPHOMUserSubmitSuite;

    /// <summary>
    /// Cards changed, set submit suite, set key turn, cancel key turn, U K and show hand correspond
    /// to notifications 33, 36, 37, 34, 48 and 35, none of which cancel a timeout.
    /// </summary>
    public event CardsChangedDelegate OnCardsChanged;

    public event SetSubmitSuiteDelegate OnSetSubmitSuite;

    public event SetKeyTurnDelegate OnSetKeyTurn;

    public event CancelKeyTurnDelegate OnCancelKeyTurn;

    public event UKDelegate OnUK;

    public event ShowHandDelegate OnShowHand;

    public event NotifySetBetDelegate OnNotifySetBet;

    /// <summary>
    /// Raised for notification 39; the payload is decoded even when nobody listens.
    /// </summary>
    public event NotifyOnChickenBetDelegate OnNotifyChickenBet;

    /// <summary>
    /// Raise, call and fold correspond to notifications 40, 41 and 42, each clearing its LIENG
    /// timeout; OnCalculatePot is notification 43.
    /// </summary>
    public event UserRaiseDelegate OnUserRaise;

    public event UserCallDelegate OnUserCall;

    public event UserFoldDelegate OnUserFold;

    public event CalculatePotDelegate OnCalculatePot;

    /// <summary>
    /// Raised for successful mini-game responses, and on BAD_REQUEST with a synthetic Mini_RootData
    /// whose type is 24.
    /// </summary>
    public event MinigameResponseDelegate OnMinigameResponse;

    /// <summary>
    /// Raised for notification 62 with decoded Mini_RootData.
    /// </summary>
    public event MiniRoomChangedDelegate OnMiniRoomChanged;

    /// <summary>
    /// The callbacks from here on are plain Action fields rather than events: assigning one
    /// replaces any earlier listener, and each is skipped when it is null at the moment its reply
    /// arrives.
    /// </summary>
    public System.Action<int> onReconnectDone;

    /// <summary>
    /// Receives the parsed status field of the forgotPassword reply, or 100 on a transport error.
    /// </summary>
    public System.Action<int> onForgotPasswordDone;

    /// <summary>
    /// Receives the register status and the whole parsed reply, or 100 and null on a transport
    /// error.
    /// </summary>
    public System.Action<int, JSONObject> onRegisterDone;

    /// <summary>
    /// Receives the status and a JSONObject rebuilt from the reply's data field, or an empty
    /// JSONObject when the call failed or had no data, never null.
    /// </summary>
    public System.Action<int, JSONObject> onGetVersionConfigureDone;

    public System.Action<int, JSONObject> onGetDealerConfigureDone;

    /// <summary>
    /// Receives 0 and the parsed reply of checkLocation, or 100 and null on a transport error.
    /// </summary>
    public System.Action<int, JSONObject> onCheckLocation;

    /// <summary>
    /// Receives the LOGIN result code and the decoded user data, or null when the code is not zero.
    /// </summary>
    public System.Action<int, RootUserData> onLoginDone;

    public System.Action<int> onSignOutDone;

    public System.Action<int, RootUserInfo> onGetUserInfoDone;

    public System.Action<int> onUpdateAvatarDone;

    public System.Action<int> onClaimRewardDone;

    /// <summary>
    /// Invoked only for a successful GET_CONFIG, so listeners always see status 0 and a decoded
    /// RootConfig.
    /// </summary>
    public System.Action<int, RootConfig> onGetConfigDone;

    /// <summary>
    /// Status-only callbacks such as this one receive the server's result code for their request
    /// type unchanged.
    /// </summary>
    public System.Action<int> onJoinLobbyDone;

    public System.Action<int, RootRoom> onSubscribeLobbyDone;

    public System.Action<int> onUnsubscribeLobbyDone;

    public System.Action<int> onLeaveLobbyDone;

    public System.Action<int, RootLobby> onListLobbiesDone;

    public System.Action<int, Room> onJoinRoomDone;

    public System.Action<int, RootRoomSlot> onGetRoomsDone;

    public System.Action<int, RootAchievement> onGetUserAchievementDone;

    public System.Action<int> onAddFriendsDone;

    public System.Action<int, RootFriend> onGetFriendsDone;

    public System.Action<int> onSentMessageDone;

    public System.Action<int, RootMessage> onGetMessagesDone;

    public System.Action<int> onChangePasswordDone;

    public System.Action<int> onUpdateUserInfoDone;

    public System.Action<int> onChangeOwnerDone;

    public System.Action<int, RootMessage> onReadMessageDone;

    public System.Action<int> onDeleteMessagesDone;

    public System.Action<int, RootSystemMessage> onGetSystemMessageDone;

    public System.Action<int, JSONObject> onGetSMSConfig;

    public System.Action<int> onCardTopupDone;

    public System.Action<int, RootTopup> onGetKoinExchangeDone;

    /// <summary>
    /// A failed GET_USER_STAT delivers an empty RootStat here instead of null.
    /// </summary>
    public System.Action<int, RootStat> onGetUserStatDone;

    public System.Action<int, RootAchievement> onGetDailyMissionDone;

    public System.Action<int, Reward> onGetDailyBonusDone;

    public System.Action<int, Reward> onGetAchievementBonusDone;

    public System.Action<int, UserMessageCount> onUserMessageCountDone;

    public System.Action<int, JSONObject> onGetCurrentDailyLoginDone;

    public System.Action<int, PromotionConfig> onGetPromotionConfigureDone;

    public System.Action<int> onFeedbackDone;

    public System.Action<int> onIAPTopupDone;

    public System.Action<int> onDeleteFriendDone;

    public System.Action<int, UserData> onConvertGoldToCoinDone;

    public System.Action<int, CashoutData> onCashOutDone;

    /// <summary>
    /// Shared by GET_TOP_GOLD, GET_TOP_LEVEL and GET_TOP_LEVEL_BY_GAME, so the arguments alone do
    /// not tell a listener which ranking arrived.
    /// </summary>
    public System.Action<int, RootTopUser> onTopUserDone;

    public System.Action<int, RootCashoutHistory> onCashoutHistoryDone;

    public System.Action<int, RootCashout> onRewardListDone;

    public System.Action<int, RootGame> onListGameDone;

    public System.Action<int> onSubGameDone;

    public System.Action<int> onUnsubGameDone;

    /// <summary>
    /// Receives the result code, the decoded TaiXiuData and the raw payload; the payload is decoded
    /// whatever the result code is.
    /// </summary>
    public System.Action<int, TaiXiuData, byte[]> onTaiXiuRequestDone;

    public System.Action<int, UserData> onTransferGoldDone;

    public System.Action<int> onGiftCodeDone;

    public System.Action<int, RootCardProvider> onCardProviderConfigDone;

    /// <summary>
    /// Raised for notification 14 with a decoded SlotJacpot.
    /// </summary>
    public System.Action<SlotJacpot> onActionsInLobbyDone;

    /// <summary>
    /// Raised for notification 59, and onNewHeadLine below for notification 60.
    /// </summary>
    public System.Action<TaiXiuData> onTaiXiuNotifyDone;

    public System.Action<SystemMessage> onNewHeadLine;

    /// <summary>
    /// Holds a WarpConnectionState value as an int; this class sets DISCONNECTED, RECOVERING and
    /// CONNECTED, and Update also acts on CONNECTING.
    /// </summary>
    public int connectionState = (int)WarpConnectionState.DISCONNECTED;

    /// <summary>
    /// Received bytes not yet consumed by the frame parser; an incomplete frame stays here until a
    /// later ResponseData call appends the rest.
    /// </summary>
    private byte[] currentData;

    /// <summary>
    /// Bytes consumed from the current buffer snapshot during one parse pass; reset to 0 once
    /// currentData has been trimmed or dropped.
    /// </summary>
    private int readedCount;

    /// <summary>
    /// Reader over a copy of currentData; non-null only while ResponseData(byte[]) is running a
    /// parse.
    /// </summary>
    private BinaryReader reader;

    /// <summary>
    /// Ends the session and returns to the login scene with a popup. status chooses the text: 3 for
    /// an expired session, 2 for a connection timeout, 4 for a generic error, and any other value,
    /// such as the 0 from serverCloseSocket, keeps the default lost-connection message.
    /// </summary>
    public void onLostConnection(int status)
    {
        UIHelper.Loading(false);
        string messageError = "Mất kết nối với máy chủ, Vui lòng kiểm tra lại đường truyền";
        if (status == 3)
        {
            messageError = "Phiên làm việc hết hạn, Vui lòng đăng nhập lại";
        }
        else if (status == 2)
        {
            messageError = "Quá thời gian kết nối, Vui lòng đăng nhập lại";
        }
        else if (status == 4)
        {
            messageError = "Có lỗi xảy ra. Vui lòng đăng nhập lại";
        }
        UIHelper.Log(status + " Lost Connection", true);
        // Disconnects the channel and zeroes session_id, so any frame sent before the next
        // successful LOGIN carries session 0.
        WarpChannel.Channel.socket_disconnect();
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        WarpConfig.session_id = 0;
        Global._G.goChosser = false;
        // The login scene is loaded only when another scene is active, so a loss on the login
        // screen does not reload it.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != Global._G.login)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(Global._G.login);
        }
        UIHelper.ShowPopup("Thông báo", messageError, string.Empty, null, string.Empty, null, string.Empty, null);
    }

    /// <summary>
    /// Only true does anything: it ends the session with the timeout text via status 2.
    /// </summary>
    public void sendTimeOutError(bool status)
    {
        if (status)
        {
            onLostConnection(2);
        }
    }

    /// <summary>
    /// Called by OnResponse for any response carrying INVALID_SESSION, ending the session with the
    /// expired-session text.
    /// </summary>
    public void onSessionExpired()
    {
        onLostConnection(3);
    }

    /// <summary>
    /// Handles a socket closed by the server: clears the keep-alive count, marks recovery and
    /// kicked-out, shows the lost-connection popup with status 0, and closes the socket last.
    /// </summary>
    public void serverCloseSocket()
    {
        Debug.Log(" **************** SERVER CLOSED SOCKET *****************");
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        countPendingKeepAlives = 0;
        timeToRecovery = Time.time;
        isRecovery = true;
        WarpChannel.Channel.isConnected = false;
        getKickedOut = true;
        onLostConnection(0);
        WarpChannel.Channel.socket_close();
    }

    /// <summary>
    /// Applies a balance push from notification 8: the server's total replaces the local balance of
    /// the named chip type, the game-list labels are refreshed when that screen exists, and a popup
    /// states the amount and where it came from.
    /// </summary>
    public void onUpdatedMoneyDone(UpdatedMoneyData data)
    {
        string chipTypeName = string.Empty;
        string messageNoti = string.Empty;
        string moneyValue = Ultility.CoinToStringNoMark(data.change);
        // Chip type 0 updates koin and is named with chipName; every other chip type updates gold
        // and is named with goldName.
        if (data.chipType == 0)
        {
            chipTypeName = Global._G.chipName;
            Global._G.user.koin = data.total;
        }
        else
        {
            chipTypeName = Global._G.goldName;
            Global._G.user.gold = data.total;
        }
        // Skipped when no list_game instance exists, in which case only Global._G.user is updated.
        if (list_game.instance != null)
        {
            list_game.instance.gold.text = Ultility.FormatNumber(Global._G.user.gold);
            list_game.instance.koin.text = Ultility.FormatNumber(Global._G.user.koin);
        }
        // A positive change picks its text by data.type, falling back to a generic top-up text for
        // unknown types; a zero or negative change takes the deduction text.
        if (data.change > 0)
        {
            if (data.type == (int)UpdateMoneyTypeCode.VIDEO_ADS)
            {
                messageNoti = "Xem video thành công, nhận thưởng " + moneyValue + " " + chipTypeName;
            }
            else if (data.type == (int)UpdateMoneyTypeCode.INVITE_FB)
            {
                messageNoti = "Mời bạn thành công, nhận thưởng " + moneyValue + chipTypeName;
            }
            else if (data.type == (int)UpdateMoneyTypeCode.SMS)
            {
                messageNoti = "Tài khoản vừa nạp thành công " + moneyValue + " " + chipTypeName + " từ giao dịch tin nhắn SMS.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.CARD)
            {
                messageNoti = "Tài khoản vừa nạp thành công " + moneyValue + " " + chipTypeName + " từ giao dịch thẻ cào.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.IAP)
            {
                messageNoti = "Tài khoản vừa nạp thành công " + moneyValue + " " + chipTypeName + " từ giao dịch IAP.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.ADMIN)
            {
                messageNoti = "Tài khoản vừa nạp thành công " + moneyValue + " " + chipTypeName + " từ hệ thống.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.TRANSFER_GOLD)
            {
                messageNoti = "Tài khoản vừa được nhận " + moneyValue + " " + chipTypeName + " từ giao dịch chuyển Win.";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.NORDETIA_CHARGING)
            {
                messageNoti = "Tài khoản vừa được nạp thành công " + moneyValue + " " + chipTypeName + " từ cổng thanh toán" + Global._G.gameName + ".";
            }
            else if (data.type == (int)UpdateMoneyTypeCode.BY_GIFT_CODE)
            {
                messageNoti = "Nhận thưởng thành công " + moneyValue + " " + chipTypeName + " từ Giftcode!";
            }
            else
            {
                messageNoti = "Tài khoản vừa nạp thành công " + moneyValue + " " + chipTypeName;
            }
        }
        else
        {
            messageNoti = "Tài khoản vừa bị trừ " + moneyValue + " " + chipTypeName + ". Liên hệ hotline để biết thêm chi tiết.";
        }
        UIHelper.ShowPopup("Thông báo", messageNoti, string.Empty, null, string.Empty, null, string.Empty, null);
    }

    /// <summary>
    /// Shows the server's text from notification 25 unchanged in a popup.
    /// </summary>
    public void onGeneralMessageNotificationDone(GeneralMessage dataObject)
    {
        UIHelper.ShowPopup("Thông báo", dataObject.message, string.Empty, null, string.Empty, null, string.Empty, null);
    }

    /// <summary>
    /// Destroys the GameObject of any earlier instance so only the newest client remains, then
    /// marks this one to survive scene loads, including the login-scene loads done by
    /// onLostConnection.
    /// </summary>
    private void Awake()
    {
        if (_wc != null)
        {
            UnityEngine.Object.Destroy(_wc.gameObject);
        }
        _wc = this;
        UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
        timeOutHelper = new TimeOutHelper();
        // Starting the receive timer here makes the first socket poll wait a full recieveDelay.
        recieveLastTime = Time.time;
    }

    private void Start()
    {
    }

    /// <summary>
    /// Runs three independent steps each frame: connect retry, throttled receive polling, and
    /// keep-alive timing with escalation to recovery.
    /// </summary>
    private void Update()
    {
        // socket_connect is called on every frame spent CONNECTING without a socket;
        // timeToConnecting only paces the warning toast.
        if (!WarpChannel.Channel.isConnected && connectionState == (int)WarpConnectionState.CONNECTING)
        {
            timeToConnecting += Time.deltaTime;
            WarpChannel.Channel.socket_connect();
            if (timeToConnecting >= 2f)
            {
                UIHelper.Toast("Không thể kết nối với máy chủ", -130);
                timeToConnecting = 0f;
            }
        }
        // Example: with recieveDelay 1 and 60 frames per second, roughly one frame in sixty calls
        // socket_recv.
        if (WarpChannel.Channel.isConnected && Time.time - recieveLastTime > recieveDelay)
        {
            WarpChannel.Channel.socket_recv();
            recieveLastTime = Time.time;
        }
        // Because every incoming frame also refreshes tcpLastSendTime, t is the time since the
        // last keep-alive sent or the last frame received.
        float t = Time.time - tcpLastSendTime;
        // CONNECTED sends a keep-alive after more than 4 seconds of quiet; RECOVERING retries
        // after more than 2 seconds.
        if ((connectionState == (int)WarpConnectionState.CONNECTED && t > 4f) || (connectionState == (int)WarpConnectionState.RECOVERING && t > 2f))
        {
            if (connectionState == (int)WarpConnectionState.RECOVERING)
            {
                // Passes true when countPendingRecovery modulo 3 is 1, that is on counts 1, 4, 7
                // and so on; the keep-alive below is sent on every attempt either way.
                WarpChannel.Channel.socket_recovering(countPendingRecovery % 3 == 1);
                UIHelper.Toast("Mất kết nối tới máy chủ, đang thử lại ..", -130);
            }
            // The KEEP_ALIVE response resets both counters in OnResponse and, while RECOVERING,
            // completes the reconnect.
            TemplateWarpRequestBuilder.sendKeepAlive();
            tcpLastSendTime = Time.time;
            incrementKeepAlives();
        }
    }

    /// <summary>
    /// Counts one unanswered keep-alive and escalates: too many while CONNECTED closes the socket
    /// and switches to RECOVERING, too many while RECOVERING gives up through sendTimeOut. Example,
    /// if pendingKeepAliveIntervalsLimit were 3: with no answers, keep-alives after about 4, 8, 12
    /// and 16 quiet seconds push the count to 4, which exceeds 3 and starts recovery.
    /// </summary>
    private void incrementKeepAlives()
    {
        if (connectionState == (int)WarpConnectionState.RECOVERING)
        {
            UIHelper.Log("recovering++" + countPendingRecovery, true);
            countPendingRecovery++;
            // The counter is zeroed before sendTimeOut so a later recovery starts counting from
            // zero.
            if (countPendingRecovery > WarpConfig.recoveryInterval)
            {
                countPendingRecovery = 0;
                sendTimeOut();
            }
        }
        else
        {
            countPendingKeepAlives++;
            if (countPendingKeepAlives > WarpConfig.pendingKeepAliveIntervalsLimit)
            {
                UIHelper.Log("reach limit keepalive", true);
                countPendingKeepAlives = 0;
                countPendingRecovery = 0;
                UIHelper.Log("set status to RECOVERING", true);
                // Closing the socket and clearing isConnected before switching state stops the
                // receive step in Update from polling the dead socket.
                WarpChannel.Channel.socket_close();
                WarpChannel.Channel.isConnected = false;
                connectionState = (int)WarpConnectionState.RECOVERING;
            }
        }
    }

    /// <summary>
    /// Last step of a failed recovery: the same reset as serverCloseSocket, then the timeout popup
    /// through sendTimeOutError(true), then a socket close whose exception is only logged.
    /// </summary>
    private void sendTimeOut()
    {
        Debug.Log("**************** SEND TIME OUT, RESET THE GAME ************");
        connectionState = (int)WarpConnectionState.DISCONNECTED;
        countPendingKeepAlives = 0;
        countPendingRecovery = 0;
        timeToRecovery = Time.time;
        isRecovery = true;
        WarpChannel.Channel.isConnected = false;
        getKickedOut = true;
        sendTimeOutError(true);
        try
        {
            WarpChannel.Channel.socket_close();
        }
        catch (Exception e)
        {
            UIHelper.Log(GetType().Name + " -- sendTimeOut: " + e.Message, true);
        }
    }

    /// <summary>
    /// Closes the socket first and calls signOut afterwards.
    /// </summary>
    private void OnApplicationQuit()
    {
        WarpChannel.Channel.socket_close();
        UIHelper.Log("Application ending after " + Time.time + " seconds", true);
        TemplateWarpRequestBuilder.signOut();
    }

    /// <summary>
    /// Stores the key and secret that getAPIToken posts, so it has to run before getAPIToken.
    /// </summary>
    public void initialize(string _api, string _secret, string _host)
    {
        apiKey = _api;
        secretKey = _secret;
    }

    /// <summary>
    /// Posts the API key and secret and stores the reply's data field in apiToken. The callback
    /// always runs, with 0 on success or 100 on a transport error.
    /// </summary>
    public IEnumerator getAPIToken(Action<int> callback)
    {
        string url = HttpURL.API_INITIALIZE;
        WWWForm form = new WWWForm();
        form.AddField("api_key", apiKey);
        form.AddField("api_secret", secretKey);
        using (WWW www = new WWW(url, form))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error " + www.error);
                status = 100;
            }
            else
            {
                dataJSON = new JSONObject(www.text);
                status = 0;
                // ToString of a JSON string keeps its surrounding double quotes; Trim removes
                // them, so "abc" is stored as abc.
                apiToken = dataJSON["data"].ToString().Trim('\"');
            }
        }
        callback(status);
    }

    /// <summary>
    /// Sends username and mobile as a form with the token header and reports the reply's status
    /// field, or 100 on a transport error, through onForgotPasswordDone.
    /// </summary>
    public IEnumerator forgotPassword(Hashtable _params)
    {
        string url = HttpURL.FORGOT_PASSWORD;
        WWWForm form = new WWWForm();
        string _username = _params["username"].ToString();
        form.AddField("username", _username);
        // Every leading zero is stripped, so a mobile value of 00123 is sent as 123.
        string _mobile = _params["mobile"].ToString().TrimStart(new char[1] { '0' });
        form.AddField("mobile", _mobile);
        // Starts from the form's own header set, overrides Content-Type and adds token; the body
        // is then sent as the raw form.data bytes.
        Dictionary<string, string> headers = form.headers;
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["token"] = apiToken;
        using (WWW www = new WWW(url, form.data, headers))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                status = 100;
            }
            else
            {
                dataJSON = new JSONObject(www.text);
                string statusStr = dataJSON["status"].ToString();
                status = int.Parse(statusStr);
            }
        }
        if (onForgotPasswordDone != null)
        {
            onForgotPasswordDone(status);
        }
    }

    /// <summary>
    /// Reads osType, version and providerCode from _params with ToString, so all three keys have to
    /// be present, and posts them without a token header.
    /// </summary>
    public IEnumerator getVersionConfigure(Hashtable _params)
    {
        string _osType = _params["osType"].ToString();
        string _version = _params["version"].ToString();
        string _providerCode = _params["providerCode"].ToString();
        string url = HttpURL.VERSION_CONFIGURE;
        WWWForm form = new WWWForm();
        form.AddField("os_type", _osType);
        form.AddField("version", _version);
        form.AddField("providerCode", _providerCode);
        using (WWW www = new WWW(url, form))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                status = 100;
                dataJSON = null;
            }
            else
            {
                dataJSON = new JSONObject(www.text);
                status = 0;
            }
        }
        // The JSONObject is rebuilt from the data field's text, and an empty one is passed when
        // the request failed or the reply had no data.
        if (onGetVersionConfigureDone != null)
        {
            JSONObject dataObject = new JSONObject();
            if (dataJSON != null && dataJSON["data"] != null)
            {
                dataObject = new JSONObject(dataJSON["data"].ToString());
            }
            onGetVersionConfigureDone(status, dataObject);
        }
    }

    /// <summary>
    /// Registers an account with the supplied username, password and optional mobile, plus
    /// provider, version, platform, model, device id and referral values from Global._G, and hands
    /// the status field and whole reply to onRegisterDone.
    /// </summary>
    public IEnumerator register(Hashtable _params)
    {
        string _username = _params["username"].ToString();
        string _password = _params["password"].ToString();
        string _mobile = string.Empty;
        // mobile is optional in _params; when the key is missing an empty mobile field is sent.
        if (_params["mobile"] != null)
        {
            _mobile = _params["mobile"].ToString();
        }
        string url = HttpURL.REGISTER;
        WWWForm form = new WWWForm();
        form.AddField("username", _username);
        form.AddField("password", _password);
        if (_mobile != string.Empty)
        {
            form.AddField("mobile", _mobile);
        }
        else
        {
            form.AddField("mobile", string.Empty);
        }
        form.AddField("provider_code", Global._G.providerCode);
        form.AddField("client_version", Global._G.clientVersion);
        form.AddField("platform", Global._G.platform);
        form.AddField("model", Global._G.model);
        form.AddField("device_uuid", Global._G.deviceId);
        form.AddField("refCode", Global._G.refCode);
        Dictionary<string, string> headers = form.headers;
        headers["Content-Type"] = "application/x-www-form-urlencoded";
        headers["token"] = apiToken;
        using (WWW www = new WWW(url, form.data, headers))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                status = 100;
                dataJSON = null;
            }
            else
            {
                Debug.Log("REGISTER: " + www.text);
                dataJSON = new JSONObject(www.text);
                string statusStr = dataJSON["status"].ToString();
                status = int.Parse(statusStr);
            }
        }
        if (onRegisterDone != null)
        {
            onRegisterDone(status, dataJSON);
        }
    }

    /// <summary>
    /// Requests the dealer configuration with only the token header and passes the status field and
    /// parsed reply, or 100 and null, to onGetDealerConfigureDone.
    /// </summary>
    public IEnumerator getDealerConfigure()
    {
        string url = HttpURL.DEALER_CONFIG;
        Dictionary<string, string> header = new Dictionary<string, string>();
        header.Add("token", apiToken);
        using (WWW www = new WWW(url, null, header))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log(www.error);
                status = 100;
                dataJSON = null;
            }
            else
            {
                Debug.Log("REGISTER: " + www.text);
                dataJSON = new JSONObject(www.text);
                string statusStr = dataJSON["status"].ToString();
                status = int.Parse(statusStr);
            }
        }
        if (onGetDealerConfigureDone != null)
        {
            onGetDealerConfigureDone(status, dataJSON);
        }
    }

    /// <summary>
    /// Fetches a JSON document from a fixed URL, stores its country field without quotes in
    /// Global._G.location, reports through onCheckLocation, and then, whether or not that
    /// succeeded, starts getVersionConfigure with the OS type, client version and provider code,
    /// chaining the two startup requests.
    /// </summary>
    public IEnumerator checkLocation()
    {
        string url = "http://ipinfo.io/geo";
        using (WWW www = new WWW(url))
        {
            yield return www;
            if (string.IsNullOrEmpty(www.error))
            {
                dataJSON = new JSONObject(www.text);
                status = 0;
                Global._G.location = dataJSON["country"].ToString().Trim('\"');
            }
            else
            {
                Debug.Log(www.error);
                status = 100;
                dataJSON = null;
            }
        }
        if (onCheckLocation != null)
        {
            onCheckLocation(status, dataJSON);
        }
        Hashtable _params = new Hashtable();
        _params.Add("osType", Global._G.osType.ToString());
        _params.Add("version", Global._G.clientVersion);
        _params.Add("providerCode", Global._G.providerCode);
        StartCoroutine(_wc.getVersionConfigure(_params));
    }

    /// <summary>
    /// Appends newly received bytes to currentData and, unless a parse is already running, parses a
    /// copy of the whole buffer. StartCoroutine runs the frame parser synchronously up to its first
    /// yield, and that parser yields only at its very end, so every complete frame has been
    /// dispatched before the finally block closes the reader.
    /// </summary>
    public void ResponseData(byte[] data)
    {
        // Null or empty input appends nothing, but any bytes left over from earlier calls are
        // still parsed.
        if (data != null && data.Length > 0)
        {
            if (currentData == null)
            {
                currentData = data;
            }
            else
            {
                // Concat builds a new array on every call; the buffer keeps growing until the
                // parser trims consumed bytes off its front.
                currentData = currentData.Concat(data).ToArray();
            }
        }
        if (currentData == null || currentData.Length <= 0)
        {
            return;
        }
        // A non-null reader marks a parse already in progress; the new bytes then stay buffered
        // for the next call.
        if (reader == null)
        {
            try
            {
                // Parsing a copy lets currentData be trimmed or dropped while the stream is still
                // being read.
                byte[] source = new byte[currentData.Length];
                Array.Copy(currentData, source, currentData.Length);
                reader = new BinaryReader(new MemoryStream(source));
                StartCoroutine(ResponseData(reader));
            }
            catch (Exception ex)
            {
                UIHelper.Log("ResponseData(byte[] data) throw: " + ex.Message, true);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                // Cleared so the next call starts a fresh parse from the start of the trimmed
                // buffer.
                reader = null;
            }
        }
    }

    /// <summary>
    /// Reads one frame and recurses for the next. A response frame has a 9-byte header: type,
    /// request type, result code, reserved, payload type and a 4-byte length. A notification frame
    /// has an 8-byte header: type, notify type, payload type, reserved and the length. readedCount
    /// totals the bytes consumed, and the innermost call trims them off currentData.
    /// </summary>
    private IEnumerator ResponseData(BinaryReader reader)
    {
        byte calltype = reader.ReadByte();
        if (calltype == (byte)WarpMessageTypeCode.RESPONSE)
        {
            byte requestType = reader.ReadByte();
            byte resultCode = reader.ReadByte();
            byte reserved = reader.ReadByte();
            byte payloadType = reader.ReadByte();
            // The length is big-endian on the wire; reversing the four bytes before BitConverter
            // yields the right value on a little-endian machine, for example 00 00 01 02 becomes
            // 258.
            byte[] lengthBytes = reader.ReadBytes(4).Reverse().ToArray();
            int payLoadLength = BitConverter.ToInt32(lengthBytes, 0);
            int length = (int)reader.BaseStream.Length;
            // Dispatches only when the whole payload is buffered. Example: in a 30-byte buffer a
            // 12-byte payload needs 0 + 12 + 9 = 21 bytes, which fits, so it is handled and
            // readedCount becomes 21; a 25-byte payload would need 34 and waits for more data,
            // leaving the buffer untouched.
            if (readedCount + payLoadLength + 9 <= length)
            {
                byte[] payLoadBytes = reader.ReadBytes(payLoadLength);
                OnResponse(requestType, resultCode, payLoadBytes);
                readedCount += payLoadLength + 9;
                // Another frame is parsed only when more than 9 bytes remain; in the 30-byte
                // example exactly 9 remain, so parsing stops there.
                if (length - readedCount > 9)
                {
                    StartCoroutine(ResponseData(reader));
                }
            }
        }
        else if (calltype == (byte)WarpMessageTypeCode.UPDATE)
        {
            byte notifyType = reader.ReadByte();
            byte payloadType = reader.ReadByte();
            byte reserved = reader.ReadByte();
            byte[] lengthBytes = reader.ReadBytes(4).Reverse().ToArray();
            int payLoadLength = BitConverter.ToInt32(lengthBytes, 0);
            int length = (int)reader.BaseStream.Length;
            // Same completeness test with the 8-byte notification header; a 10-byte payload needs
            // 18 buffered bytes counted from readedCount.
            if (readedCount + payLoadLength + 8 <= length)
            {
                byte[] payLoadBytes = reader.ReadBytes(payLoadLength);
                OnNotify(notifyType, payLoadBytes);
                readedCount += payLoadLength + 8;
                if (length - readedCount > 8)
                {
                    StartCoroutine(ResponseData(reader));
                }
            }
        }
        else
        {
            // Any other first byte means the buffer no longer lines up with the framing, so all
            // buffered bytes are discarded.
            currentData = null;
            readedCount = 0;
        }
        // After recursion the innermost call has already trimmed and reset readedCount, so outer
        // calls skip this block and the trim happens once. Example: frames of 21 and 9 bytes in a
        // 35-byte buffer leave currentData holding only the last 5 bytes.
        if (readedCount > 0)
        {
            if (currentData != null && currentData.Length > 0)
            {
                currentData = currentData.Skip(readedCount).ToArray();
            }
            readedCount = 0;
        }
        // The only yield, placed last, keeps the whole body synchronous inside StartCoroutine.
        yield return 0;
    }

    /// <summary>
    /// Dispatches one notification by its type number. The checks form several separate if chains,
    /// so one type can match more than one: 14 reaches both onActionsInLobbyDone and
    /// OnRoomStateChanged. Any exception from decoding or from a handler is caught and logged with
    /// the type, so the remaining frames in the same buffer are still parsed.
    /// </summary>
    private void OnNotify(int notifyType, byte[] payLoadBytes)
    {
        try
        {
            // Any incoming notification counts as traffic and delays the next keep-alive.
            tcpLastSendTime = Time.time;
            if (notifyType == 8)
            {
                UpdatedMoneyData respData = ZenMessagePack.DeserializeObject<UpdatedMoneyData>(payLoadBytes, 3);
                onUpdatedMoneyDone(respData);
            }
            else if (notifyType == 14 && onActionsInLobbyDone != null)
            {
                // Decoded only when onActionsInLobbyDone is set; type 14 is tested again further
                // down for OnRoomStateChanged.
                SlotJacpot respData = ZenMessagePack.DeserializeObject<SlotJacpot>(payLoadBytes, 3);
                onActionsInLobbyDone(respData);
            }
            if (notifyType == 25)
            {
                GeneralMessage respData = ZenMessagePack.DeserializeObject<GeneralMessage>(payLoadBytes, 3);
                onGeneralMessageNotificationDone(respData);
            }
            if (notifyType == 59 && onTaiXiuNotifyDone != null)
            {
                TaiXiuData respData = ZenMessagePack.DeserializeObject<TaiXiuData>(payLoadBytes, 3);
                onTaiXiuNotifyDone(respData);
            }
            // The main chain starts here; 25 and 59 above are independent ifs, so they also fall
            // through to this chain without matching it.
            if (notifyType == 60)
            {
                if (onNewHeadLine != null)
                {
                    SystemMessage respData = ZenMessagePack.DeserializeObject<SystemMessage>(payLoadBytes, 3);
                    onNewHeadLine(respData);
                }
            }
            else if (notifyType == 1)
            {
                UIHelper.Log("------------JOIN_ROOM---------------");
                if (OnJoinRoom != null)
                {
                    Room respData = ZenMessagePack.DeserializeObject<Room>(payLoadBytes, 3);
                    OnJoinRoom(respData);
                }
            }
            else if (notifyType == 2)
            {
                UIHelper.Log("------------LEAVE_ROOM---------------");
                if (OnLeaveRoom != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnLeaveRoom(respData.userId, 0);
                }
            }
            else if (notifyType == 21)
            {
                // An invitation: the raw JSON is stored in inviteMessage.data, and the invite
                // prompt is created only when invites are not blocked and the room's chipType is
                // 1.
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                inviteMessage.data = ZenMessagePack.DeserializeObject(payLoadBytes);
                if (list_game.blockInviteToPlay == false && int.Parse(inviteMessage.data["room"]["chipType"].ToString()) == 1)
                {
                    list_game.instance.instanceMessage();
                }
            }
            else if (notifyType == 19)
            {
                UIHelper.Log("------------USER_UNSUBSCRIBE_ROOM---------------");
                if (OnLeaveRoom != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnLeaveRoom(respData.userId, 0);
                }
            }
            else if (notifyType == 5)
            {
                UIHelper.Log("----------------KICK_USER----------------------");
                if (OnKickUser != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnKickUser(respData.userId);
                }
            }
            else if (notifyType == (int)WarpNotifyTypeCode.SET_READY)
            {
                // SET_READY, SET_UNREADY and START_MATCH cancel their pending timeouts before the
                // subscriber check, so the wait ends even when nobody listens.
                StopTimeOut(WarpNotifyTypeCode.SET_READY);
                UIHelper.Log("------------SET_READY---------------");
                if (OnReady != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnReady(respData);
                }
            }
            else if (notifyType == (int)WarpNotifyTypeCode.SET_UNREADY)
            {
                StopTimeOut(WarpNotifyTypeCode.SET_UNREADY);
                UIHelper.Log("------------SET_UNREADY---------------");
                if (OnUnready != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnUnready(respData);
                }
            }
            else if (notifyType == 17)
            {
                UIHelper.Log("------------PASS_OWNER---------------");
                if (OnPassOwner != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnPassOwner(respData);
                }
            }
            else if (notifyType == (int)WarpNotifyTypeCode.START_MATCH)
            {
                StopTimeOut(WarpNotifyTypeCode.START_MATCH);
                UIHelper.Log("------------START_MATCH---------------");
                if (OnStartMatch != null)
                {
                    OnStartMatch(payLoadBytes);
                }
            }
            else if (notifyType == 16)
            {
                UIHelper.Log("------------CHIP_CHANGE---------------");
                if (OnChipChanged != null)
                {
                    Room respData = ZenMessagePack.DeserializeObject<Room>(payLoadBytes, 3);
                    // OnChipChanged is raised only for a room with at least one user; an empty or
                    // null list is logged instead.
                    if (respData.users != null && respData.users.Any())
                    {
                        OnChipChanged(respData.users);
                    }
                    else
                    {
                        UIHelper.Log("CHIP_CHANGE: users is null or empty", true);
                    }
                }
            }
            else if (notifyType == 10)
            {
                // StopTimeOut keys by the enum member's name, so this clears whichever timeout was
                // registered under a code named END_MATCH.
                StopTimeOut(GameNotifyTypesCode_TLMNDL.END_MATCH);
                UIHelper.Log("------------END_MATCH---------------");
                if (OnEndMatch != null)
                {
                    OnEndMatch(payLoadBytes);
                }
            }
            else if (notifyType == 13)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.SET_TURN);
                UIHelper.Log("------------SET_TURN---------------");
                if (OnSetTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnSetTurn(respData);
                }
            }
            else if (notifyType == 12)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.PASS_TURN);
                UIHelper.Log("------------PASS_TURN---------------");
                if (OnPassTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnPassTurn(respData);
                }
            }
            else if (notifyType == 11)
            {
                StopTimeOut(GameNotifyTypesCode_TLMNDL.SUBMIT_TURN);
                UIHelper.Log("------------SUBMIT_TURN---------------");
                if (OnSubmitTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnSubmitTurn(respData);
                }
            }
            else if (notifyType == 22)
            {
                UIHelper.Log("------------WHITE_WIN---------------");
                if (OnWhiteWin != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnWhiteWin(respData);
                }
            }
            else if (notifyType == 20)
            {
                if (OnChat != null)
                {
                    RootChatData respData = ZenMessagePack.DeserializeObject<RootChatData>(payLoadBytes, 3);
                    OnChat(respData);
                }
            }
            else if (notifyType == 53)
            {
                if (OnWorldChat != null)
                {
                    RootWorldChat respData = ZenMessagePack.DeserializeObject<RootWorldChat>(payLoadBytes, 3);
                    OnWorldChat(respData);
                }
            }
            else if (notifyType == 55)
            {
                UIHelper.Log("------------DUT_3_BICH---------------");
                if (OnDut3Bich != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnDut3Bich(respData.userId);
                }
            }
            else if (notifyType == 56)
            {
                UIHelper.Log("------------THOI_3_BICH---------------");
                if (OnThoi3Bich != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnThoi3Bich(respData.loserId, respData.winnerId);
                }
            }
            else if (notifyType == 26)
            {
                StopTimeOut(GameNotifyTypesCode_SAM.REQUEST_TURN);
                UIHelper.Log("------------REQUEST_TURN---------------");
                if (OnRequestTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnRequestTurn(respData);
                }
            }
            else if (notifyType == 27)
            {
                StopTimeOut(GameNotifyTypesCode_SAM.CANCEL_TURN);
                UIHelper.Log("------------CANCEL_TURN---------------");
                if (OnCancelTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnCancelTurn(respData);
                }
            }
            else if (notifyType == 28)
            {
                UIHelper.Log("------------RED_ALERT---------------");
                if (OnRedAlert != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnRedAlert(respData);
                }
            }
            // A separate if that starts the last chain: notification 32 is routed by lobby name,
            // and types 44 through 43 below chain from it.
            if (notifyType == 32)
            {
                // MAUBINH is tested first, so a lobby name containing both MAUBINH and PHOM takes
                // the MAUBINH path; a name containing neither handles nothing.
                if (Global._G.lobbyName.Contains("MAUBINH"))
                {
                    StopTimeOut(GameRequestTypesCode_MAUBINH.SUBMIT_SUITE);
                    UIHelper.Log("----------------USER_SUBMIT_SUITE----------------------");
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    if (OnUserSubmitSuite != null)
                    {
                        OnUserSubmitSuite(respData);
                    }
                }
                else if (Global._G.lobbyName.Contains("PHOM"))
                {
                    UIHelper.Log("------------PHOM_USER_SUBMIT_SUITE---------------");
                    StopTimeOut(GameRequestTypesCode_PHOM.SUBMIT_SUITE);
                    if (OnPHOMUserSubmitSuite != null)
                    {
                        // The PHOM payload is read as untyped JSON: each entry of suites is an
                        // array of card objects, each printed back to JSON text and parsed into
                        // CardData with JsonUtility.
                        JSONObject data = ZenMessagePack.DeserializeObject(payLoadBytes);
                        if (data != null)
                        {
                            try
                            {
                                // Example: a suites value of [[c1,c2,c3]] becomes one list holding
                                // one list of three CardData, with userId read as a number; a
                                // parse failure is logged and the event is not raised.
                                PHOM_TurnData turnData = new PHOM_TurnData();
                                turnData.userId = (int)data["userId"].n;
                                turnData.suites = data["suites"].list.Select((JSONObject x) => {
                                    List<CardData> cards = new List<CardData>();
                                    for (int i = 0; i < x.list.Count; i++)
                                    {
                                        cards.Add(JsonUtility.FromJson<CardData>(x[i].Print()));
                                    }
                                    return cards;
                                }).ToList();
                                OnPHOMUserSubmitSuite(turnData);
                            }
                            catch (Exception ex)
                            {
                                UIHelper.Log("PHOM_USER_SUBMIT_SUITE data in parsing: " + ex.Message, true);
                            }
                        }
                        else
                        {
                            UIHelper.Log("PHOM_USER_SUBMIT_SUITE data is null", true);
                        }
                    }
                }
            }
            else if (notifyType == 44)
            {
                StopTimeOut(GameRequestTypesCode_MAUBINH.CANCEL_SUBMIT_SUITE);
                UIHelper.Log("----------------NOTIFY_CANCEL_SUBMIT_SUITE----------------------");
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                if (OnUserCancelSubmitSuite != null)
                {
                    OnUserCancelSubmitSuite(respData);
                }
            }
            else if (notifyType == 45)
            {
                UIHelper.Log("----------------NOTIFY_COMPARE_CHI----------------------");
                MAUBINH_Chi respData = ZenMessagePack.DeserializeObject<MAUBINH_Chi>(payLoadBytes, 3);
                if (OnCompareChi != null)
                {
                    OnCompareChi(respData);
                }
            }
            else if (notifyType == 29)
            {
                UIHelper.Log("------------USER_GET_CARD---------------");
                StopTimeOut(GameRequestTypesCode_PHOM.GET_CARD);
                if (OnUserGetCard != null)
                {
                    PHOM_TurnData respData = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes, 3);
                    OnUserGetCard(respData);
                }
            }
            else if (notifyType == 30)
            {
                UIHelper.Log("------------USER_TAKE_CARD---------------");
                StopTimeOut(GameRequestTypesCode_PHOM.TAKE_CARD);
                if (OnUserTakeCard != null)
                {
                    PHOM_TurnData respData = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes, 3);
                    OnUserTakeCard(respData);
                }
            }
            else if (notifyType == 31)
            {
                UIHelper.Log("------------ATTACH_CARD_TO_SUITE---------------");
                StopTimeOut(GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE);
                if (OnAttachCardToSuite != null)
                {
                    PHOM_TurnData respData = ZenMessagePack.DeserializeObject<PHOM_TurnData>(payLoadBytes, 3);
                    OnAttachCardToSuite(respData);
                }
            }
            else if (notifyType == 33)
            {
                UIHelper.Log("------------CARDS_CHANGE---------------");
                if (OnCardsChanged != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnCardsChanged(respData);
                }
            }
            else if (notifyType == 36)
            {
                UIHelper.Log("------------SET_SUBMIT_SUITE---------------");
                if (OnSetSubmitSuite != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnSetSubmitSuite(respData);
                }
            }
            else if (notifyType == 37)
            {
                UIHelper.Log("------------SET_KEY_TURN---------------");
                if (OnSetKeyTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnSetKeyTurn(respData);
                }
            }
            else if (notifyType == 34)
            {
                UIHelper.Log("------------CANCEL_KEY_TURN---------------");
                if (OnCancelKeyTurn != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnCancelKeyTurn(respData);
                }
            }
            else if (notifyType == 48)
            {
                UIHelper.Log("------------U_K---------------");
                if (OnUK != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnUK(respData);
                }
            }
            else if (notifyType == 35)
            {
                UIHelper.Log("------------SHOW_HAND---------------");
                if (OnShowHand != null)
                {
                    TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                    OnShowHand(respData);
                }
            }
            else if (notifyType == 38)
            {
                UIHelper.Log("------------NOTIFY_USER_SET_BET---------------");
                // With an OnSetBet subscriber the bet clears the XOCDIA set-bet timeout and goes
                // there; otherwise OnNotifySetBet gets it after the BACAY set-bet timeout is
                // cleared.
                if (OnSetBet != null)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                    CasinoTurnData respData = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes, 3);
                    OnSetBet(respData);
                }
                else if (OnNotifySetBet != null)
                {
                    CasinoTurnData respData = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes, 3);
                    StopTimeOut(GameRequestTypesCode_BACAY.USER_SET_BET);
                    OnNotifySetBet(respData);
                }
            }
            else if (notifyType == 58)
            {
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_CLEAR_BET);
                UIHelper.Log("------------NOTIFY_USER_CLEAR_BET---------------");
                if (OnClearBet != null)
                {
                    CasinoTurnData respData = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes, 3);
                    OnClearBet(respData);
                }
            }
            else if (notifyType == 14)
            {
                UIHelper.Log("------------ROOM_STATE_CHANGED---------------");
                if (OnRoomStateChanged != null)
                {
                    // The payload is passed undecoded together with the value 3.
                    OnRoomStateChanged(payLoadBytes, 3);
                }
            }
            else if (notifyType == 62)
            {
                UIHelper.Log("------------NOTIFY_MINI_ROOM_CHANGED---------------");
                if (OnMiniRoomChanged != null)
                {
                    Mini_RootData respData = ZenMessagePack.DeserializeObject<Mini_RootData>(payLoadBytes, 3);
                    OnMiniRoomChanged(respData);
                }
            }
            else if (notifyType == 39)
            {
                UIHelper.Log("----------------NOTIFY_ON_CHICKEN_BET----------------------");
                CasinoTurnData respData = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoadBytes, 3);
                if (OnNotifyChickenBet != null)
                {
                    OnNotifyChickenBet(respData);
                }
            }
            else if (notifyType == 40)
            {
                UIHelper.Log("----------------USER_RAISE----------------------");
                StopTimeOut(GameRequestTypesCode_LIENG.USER_RAISE);
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                if (OnUserRaise != null)
                {
                    OnUserRaise(respData);
                }
            }
            else if (notifyType == 41)
            {
                UIHelper.Log("----------------USER_CALL----------------------");
                StopTimeOut(GameRequestTypesCode_LIENG.USER_CALL);
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                if (OnUserCall != null)
                {
                    OnUserCall(respData);
                }
            }
            else if (notifyType == 42)
            {
                UIHelper.Log("----------------USER_FOLD----------------------");
                StopTimeOut(GameRequestTypesCode_LIENG.USER_FOLD);
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                if (OnUserFold != null)
                {
                    OnUserFold(respData);
                }
            }
            else if (notifyType == 43)
            {
                UIHelper.Log("----------------CALCULATE_POT----------------------");
                TurnData respData = ZenMessagePack.DeserializeObject<TurnData>(payLoadBytes, 3);
                if (OnCalculatePot != null)
                {
                    OnCalculatePot(respData);
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is swallowed after logging so parsing of later frames continues.
            UIHelper.Log("notifyType: " + notifyType + "---throw Exception: " + ex.Message, true);
        }
    }

    /// <summary>
    /// Dispatches one response frame by request type: most branches cancel the request's timeout,
    /// copy resultCode into status, decode the payload on success and pass code and data to the
    /// matching callback field or event, handing null on failure. GAME_REQUEST and mini-game
    /// responses are handled after the main chain, with per-game toasts for error codes.
    /// </summary>
    private void OnResponse(int requestType, int resultCode, byte[] payLoad)
    {
        // Every response refreshes the keep-alive timer, just as notifications do.
        tcpLastSendTime = Time.time;
        // Checked before dispatch; the expired-session teardown runs and the response is then
        // still dispatched below.
        if (resultCode == (int)WarpResponseResultCode.INVALID_SESSION)
        {
            Debug.Log("Session Expired: INVALID_SESSION from sendKeepAlive");
            onSessionExpired();
        }

        if (requestType == (int)WarpRequestTypeCode.LOGIN)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            status = resultCode;
            RootUserData response;
            // On success the session id from the reply is saved, and SendRequest stamps it on
            // every later frame.
            if (status == 0)
            {
                response = ZenMessagePack.DeserializeObject<RootUserData>(payLoad, 3);
                WarpConfig.session_id = response.sessionid;
                // A successful login ends the recovery flag set by serverCloseSocket or
                // sendTimeOut.
                if (isRecovery)
                {
                    isRecovery = false;
                }
            }
            else
            {
                // A failed login marks the channel disconnected and hands onLoginDone a null
                // response.
                WarpChannel.Channel.isConnected = false;
                connectionState = (int)WarpConnectionState.DISCONNECTED;
                response = null;
            }
            if (onLoginDone != null)
            {
                onLoginDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.SIGN_OUT)
        {
            // In this and most later branches status is updated only when a listener exists, so an
            // unheard reply leaves status unchanged.
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSignOutDone != null)
            {
                status = resultCode;
                if (resultCode == 0)
                {
                    Debug.Log("SIGNOUT DONE");
                }
                onSignOutDone(resultCode);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_USER_INFO)
        {
            // Typical branch: clear the timeout, and if a listener exists copy resultCode into
            // status, decode on 0 and pass null otherwise.
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetUserInfoDone != null)
            {
                status = resultCode;
                RootUserInfo response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootUserInfo>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetUserInfoDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.UPDATE_AVATAR)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUpdateAvatarDone != null)
            {
                status = resultCode;
                onUpdateAvatarDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CLAIM_REWARD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onClaimRewardDone != null)
            {
                status = resultCode;
                onClaimRewardDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_CONFIG)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            // The callback runs only for result 0, so a failed GET_CONFIG reaches no listener.
            if (onGetConfigDone != null && resultCode == 0)
            {
                status = resultCode;
                RootConfig response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootConfig>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetConfigDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.JOIN_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onJoinLobbyDone != null)
            {
                status = resultCode;
                onJoinLobbyDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.SUBSCRIBE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSubscribeLobbyDone != null)
            {
                status = resultCode;
                RootRoom response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootRoom>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onSubscribeLobbyDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.UNSUBSCRIBE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUnsubscribeLobbyDone != null)
            {
                status = resultCode;
                onUnsubscribeLobbyDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.LEAVE_LOBBY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onLeaveLobbyDone != null)
            {
                status = resultCode;
                onLeaveLobbyDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.LIST_LOBBIES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onListLobbiesDone != null)
            {
                status = resultCode;
                RootLobby response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootLobby>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onListLobbiesDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.LIST_ROOMS)
        {
            // LIST_ROOMS cancels no timeout and sends decoded rooms straight to list_game.instance
            // instead of a callback field.
            status = resultCode; listRooms response;
            if (status == 0)
            {
                response = ZenMessagePack.DeserializeObject<listRooms>(payLoad, 3);
                list_game.instance.InitRoomNew(response);
            }
            else
            {
                response = null;
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_LOBBY_USERS)
        {
            // Lobby users are stored untyped in InviteFriend.data and that panel is shown
            // directly, whatever resultCode is.
            StopTimeOut((WarpRequestTypeCode)requestType);
            InviteFriend.data = ZenMessagePack.DeserializeObject(payLoad);
            InviteFriend.ins.show();
        }
        else if (requestType == (int)WarpRequestTypeCode.JOIN_ROOM)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onJoinRoomDone != null)
            {
                status = resultCode;
                Room response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<Room>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onJoinRoomDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_ROOMS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetRoomsDone != null)
            {
                status = resultCode;
                RootRoomSlot response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootRoomSlot>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetRoomsDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.KEEP_ALIVE)
        {
            // A keep-alive answer shows the link is alive, so both pending counters reset. In
            // RECOVERING, buffered input is dropped, the state returns to CONNECTED, a login is
            // sent again through onLogin(true), and OnReconnected is raised.
            StopTimeOut((WarpRequestTypeCode)requestType);
            countPendingKeepAlives = 0;
            countPendingRecovery = 0;
            if (connectionState == (int)WarpConnectionState.RECOVERING)
            {
                // Closing and nulling the parse reader here means the finally block in
                // ResponseData(byte[]) finds null and skips its own Close.
                reader.Close();
                reader = null;
                currentData = null;
                UIHelper.Log("RECOVERING: Done!", true);
                connectionState = (int)WarpConnectionState.CONNECTED;
                TemplateWarpRequestBuilder.onLogin(true);
                if (OnReconnected != null)
                {
                    OnReconnected(resultCode);
                }
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_USER_ACHIEVEMENT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetUserAchievementDone != null)
            {
                status = resultCode;
                RootAchievement response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootAchievement>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetUserAchievementDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.ADD_FRIEND)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onAddFriendsDone != null)
            {
                status = resultCode;
                onAddFriendsDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_FRIENDS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetFriendsDone != null)
            {
                status = resultCode;
                RootFriend response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootFriend>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetFriendsDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.SEND_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSentMessageDone != null)
            {
                status = resultCode;
                onSentMessageDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_MESSAGES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetMessagesDone != null)
            {
                status = resultCode;
                RootMessage response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootMessage>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetMessagesDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CHANGE_PASSWORD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onChangePasswordDone != null)
            {
                status = resultCode;
                onChangePasswordDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.UPDATE_USER_INFO)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUpdateUserInfoDone != null)
            {
                status = resultCode;
                onUpdateUserInfoDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CHANGE_OWNER)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onChangeOwnerDone != null)
            {
                status = resultCode;
                onChangeOwnerDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.READ_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onReadMessageDone != null)
            {
                status = resultCode;
                RootMessage response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootMessage>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onReadMessageDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.DELETE_MESSAGES)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onDeleteMessagesDone != null)
            {
                status = resultCode;
                onDeleteMessagesDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_SYSTEM_MESSAGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetSystemMessageDone != null)
            {
                status = resultCode;
                RootSystemMessage response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootSystemMessage>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetSystemMessageDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_SMS_CONFIG)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetSMSConfig != null)
            {
                status = resultCode;
                JSONObject response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject(payLoad);
                }
                else
                {
                    response = null;
                }
                onGetSMSConfig(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CARD_TOPUP)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCardTopupDone != null)
            {
                status = resultCode;
                onCardTopupDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_KOIN_EXCHANGE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetKoinExchangeDone != null)
            {
                status = resultCode;
                RootTopup response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootTopup>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetKoinExchangeDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_TOP_GOLD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onTopUserDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_CASHOUT_HISTORY)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCashoutHistoryDone != null)
            {
                status = resultCode;
                RootCashoutHistory response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootCashoutHistory>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onCashoutHistoryDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_USER_STAT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetUserStatDone != null)
            {
                status = resultCode;
                RootStat response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootStat>(payLoad, 3);
                }
                else
                {
                    // An empty RootStat rather than null is passed for a failed request.
                    response = new RootStat();
                }
                onGetUserStatDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_DAILY_MISSION)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetDailyMissionDone != null)
            {
                status = resultCode;
                RootAchievement response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootAchievement>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetDailyMissionDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CLAIM_DAILY_QUEST_BONUS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetDailyBonusDone != null)
            {
                status = resultCode;
                Reward response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<Reward>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetDailyBonusDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CLAIM_ACHIEVEMENT_BONUS)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetAchievementBonusDone != null)
            {
                status = resultCode;
                Reward response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<Reward>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetAchievementBonusDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_USER_MESSAGE_COUNT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUserMessageCountDone != null)
            {
                status = resultCode;
                UserMessageCount response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<UserMessageCount>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onUserMessageCountDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_CURRENT_DAILY_LOGIN)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetCurrentDailyLoginDone != null)
            {
                status = resultCode;
                JSONObject response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject(payLoad);
                    Debug.Log("DATA: " + response);
                }
                else
                {
                    response = null;
                }
                onGetCurrentDailyLoginDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_PROMOTION_CONFIG)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGetPromotionConfigureDone != null)
            {
                status = resultCode;
                PromotionConfig response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<PromotionConfig>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onGetPromotionConfigureDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.FEEDBACK)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onFeedbackDone != null)
            {
                Debug.Log("FEEDBACK DONE");
                status = resultCode;
                onFeedbackDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.IAP_TOPUP)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onIAPTopupDone != null)
            {
                status = resultCode;
                onIAPTopupDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.DELETE_FRIEND)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onDeleteFriendDone != null)
            {
                status = resultCode;
                onDeleteFriendDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_TOP_LEVEL)
        {
            // GET_TOP_LEVEL reports through the same onTopUserDone as GET_TOP_GOLD and
            // GET_TOP_LEVEL_BY_GAME.
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onTopUserDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CONVERT_GOLD_TO_COIN)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onConvertGoldToCoinDone != null)
            {
                status = resultCode;
                UserData response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<UserData>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onConvertGoldToCoinDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.CASH_OUT)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCashOutDone != null)
            {
                status = resultCode;
                CashoutData response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<CashoutData>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onCashOutDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_TOP_LEVEL_BY_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTopUserDone != null)
            {
                status = resultCode;
                RootTopUser response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootTopUser>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onTopUserDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_LIST_REWARD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onRewardListDone != null)
            {
                status = resultCode;
                RootCashout response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootCashout>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onRewardListDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_LIST_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onListGameDone != null)
            {
                status = resultCode;
                RootGame response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootGame>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onListGameDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.SUB_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onSubGameDone != null)
            {
                status = resultCode;
                onSubGameDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.UNSUB_GAME)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onUnsubGameDone != null)
            {
                status = resultCode;
                onUnsubGameDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.TAIXIU)
        {
            // TaiXiuData is decoded even for a non-zero resultCode, and the raw payload is
            // forwarded as well.
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTaiXiuRequestDone != null)
            {
                status = resultCode;
                TaiXiuData taiXiuData = ZenMessagePack.DeserializeObject<TaiXiuData>(payLoad, 3);
                onTaiXiuRequestDone(status, taiXiuData, payLoad);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.TRANSFER_GOLD)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onTransferGoldDone != null)
            {
                status = resultCode;
                UserData response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<UserData>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onTransferGoldDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GIFT_CODE)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onGiftCodeDone != null)
            {
                status = resultCode;
                onGiftCodeDone(status);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_CARD_PROVIDER_CONFIG)
        {
            Debug.Log("GET_CARD_PROVIDER_CONFIG");
            StopTimeOut((WarpRequestTypeCode)requestType);
            if (onCardProviderConfigDone != null)
            {
                status = resultCode;
                RootCardProvider response;
                if (status == 0)
                {
                    response = ZenMessagePack.DeserializeObject<RootCardProvider>(payLoad, 3);
                }
                else
                {
                    response = null;
                }
                onCardProviderConfigDone(status, response);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.GET_ROOM_INFO)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            UIHelper.Log("------------GET_ROOM_INFO---------------");
            if (OnGetRoomInfo != null)
            {
                OnGetRoomInfo(requestType, resultCode, payLoad);
            }
        }
        else if (requestType == (int)WarpRequestTypeCode.LEAVE_ROOM)
        {
            StopTimeOut((WarpRequestTypeCode)requestType);
            UIHelper.Log("------------LEAVE_ROOM_request---------------");
            if (OnLeaveRoom != null)
            {
                // The response path reports the local user's id, taken from Global._G.user, with
                // the server's result code.
                OnLeaveRoom(Global._G.user.id, resultCode);
            }
        }
        // A separate if, not part of the chain above; GAME_REQUEST matches none of those types, so
        // its frames are handled only here.
        if (requestType == (int)WarpRequestTypeCode.GAME_REQUEST)
        {
            if (resultCode == 0)
            {
                // Only the exact lobby name SLOT reads the reply as untyped JSON, whose numeric
                // type field selects spin start, jackpot history or user history.
                if (Global._G.lobbyName == "SLOT")
                {
                    JSONObject slotData = ZenMessagePack.DeserializeObject(payLoad);
                    if (slotData == null)
                    {
                        UIHelper.Log("OnResponse: slot data is null", true);
                    }
                    else if ((int)slotData["type"].n == (int)GameRequestTypesCode_SLOT.START_MATCH)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.START_MATCH);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.START_MATCH---------------");
                        if (OnSlotStart != null)
                        {
                            OnSlotStart(slotData);
                        }
                    }
                    else if ((int)slotData["type"].n == (int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY---------------");
                        SLOT_ResultData respData = ZenMessagePack.DeserializeObject<SLOT_ResultData>(payLoad, 3);
                        if (OnSlotHuHistory != null)
                        {
                            OnSlotHuHistory(respData);
                        }
                    }
                    else if ((int)slotData["type"].n == (int)GameRequestTypesCode_SLOT.GET_USER_HISTORY)
                    {
                        StopTimeOut(GameRequestTypesCode_SLOT.GET_USER_HISTORY);
                        UIHelper.Log("------------GameRequestTypesCode_SLOT.GET_USER_HISTORY---------------");
                        SLOT_ResultData respData = ZenMessagePack.DeserializeObject<SLOT_ResultData>(payLoad, 3);
                        if (OnSlotUserHistory != null)
                        {
                            OnSlotUserHistory(respData);
                        }
                    }
                }
                else
                {
                    // Outside SLOT, only a reply of type GET_PLAYERS_IN_ROOM is acted on; other
                    // successful game replies are decoded and left unused here.
                    UpdatePeerData response = ZenMessagePack.DeserializeObject<UpdatePeerData>(payLoad, 3);
                    if (response.type == (int)WarpRequestTypeCode.GET_PLAYERS_IN_ROOM)
                    {
                        StopTimeOut(WarpRequestTypeCode.GET_PLAYERS_IN_ROOM);
                        UIHelper.Log("------------GET_PLAYERS_IN_ROOM---------------");
                        if (OnGetPlayers != null)
                        {
                            OnGetPlayers(response.users);
                        }
                    }
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.MAX_BET_DOORS)
            {
                // Error replies carry a BadData payload whose type names the rejected request; the
                // XOCDIA bet timeout is cleared first regardless of that type, and the door-limit
                // toast shows only for a rejected XOCDIA bet.
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                if (respData.type == (int)GameRequestTypesCode_XOCDIA.USER_SET_BET)
                {
                    UIHelper.Toast("Bạn không thể đặt quá 3 cửa", -130);
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.BAD_REQUEST)
            {
                UIHelper.Log("------------BAD_REQUEST---------------");
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                if (respData.type == (int)WarpRequestTypeCode.SET_UNREADY)
                {
                    StopTimeOut(WarpRequestTypeCode.SET_UNREADY);
                    UIHelper.Toast("Đang trong ván chơi, không thể bỏ sẵn sàng", -130);
                }
                else if (respData.type == (int)GameRequestTypesCode_TLMN.SUBMIT_TURN)
                {
                    StopTimeOut(GameNotifyTypesCode_TLMNDL.SUBMIT_TURN);
                    UIHelper.Toast("Đánh bài không hợp lệ", -130);
                    if (OnSubmitFailed != null)
                    {
                        OnSubmitFailed();
                    }
                }
                else if (respData.type == (int)GameRequestTypesCode_TLMN.PASS_TURN)
                {
                    StopTimeOut(GameNotifyTypesCode_TLMNDL.PASS_TURN);
                    UIHelper.Toast("Không thể bỏ lượt", -130);
                }
                else if (respData.type == 202)
                {
                    // Type 202 is matched by number; a desc containing enough selects the
                    // not-enough-players toast, anything else the players-not-ready toast.
                    StopTimeOut(WarpNotifyTypeCode.START_MATCH);
                    if (respData.desc.Contains("enough"))
                    {
                        UIHelper.Toast("Chưa đủ người chơi", -130);
                    }
                    else
                    {
                        UIHelper.Toast("Người chơi chưa sẵn sàng", -130);
                    }
                }
                else if (respData.type == (int)GameRequestTypesCode_PHOM.TAKE_CARD || respData.type == 20)
                {
                    // The PHOM take-card type and type 20 both give the cannot-take toast.
                    StopTimeOut(GameRequestTypesCode_PHOM.TAKE_CARD);
                    UIHelper.Toast("Không thể ăn được", -130);
                }
                else if (respData.type == (int)GameRequestTypesCode_PHOM.GET_CARD)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.GET_CARD);
                    UIHelper.Toast("Không thể bốc được", -130);
                }
                else if (respData.type == (int)GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.ATTACH_CARD_TO_SUITE);
                    UIHelper.Toast("Không thể gửi được", -130);
                }
                else if (respData.type == (int)GameRequestTypesCode_PHOM.SUBMIT_SUITE)
                {
                    StopTimeOut(GameRequestTypesCode_PHOM.SUBMIT_SUITE);
                    UIHelper.Toast("Phỏm ko hợp lệ", -130);
                }
                else
                {
                    // Any other rejected type is logged with its desc and shows a generic retry
                    // toast with the type number in parentheses.
                    UIHelper.Log("BAD_REQUEST: (" + respData.type + ")" + respData.desc, true);
                    UIHelper.Toast("Có lỗi xảy ra, vui lòng thử lại (" + respData.type + ")", -130);
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.ROOM_STARTED)
            {
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                UIHelper.Log("------------ROOM_STARTED---------------");
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                if (respData.type == (int)GameRequestTypesCode_XOCDIA.USER_SET_BET)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                    UIHelper.Toast("Hiện tại chưa thể đặt cửa", -130);
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.INVALID_CHIP_MAX_BET)
            {
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                UIHelper.Log("------------INVALID_CHIP_MAX_BET---------------");
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                if (respData.type == (int)GameRequestTypesCode_XOCDIA.USER_SET_BET)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                    UIHelper.Toast("Không đủ tiền", -130);
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.INVALID_CHIP_MIN_BET || resultCode == (int)WarpResponseResultCode.INVALID_CHIP)
            {
                // Both min-bet and invalid-chip errors show the not-enough-money toast for a
                // rejected XOCDIA bet, and the second check also ends a slot spin through
                // OnSlotStartFailed when the rejected request was SLOT START_MATCH.
                StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                UIHelper.Log("------------INVALID_CHIP_MIN_BET | INVALID_CHIP---------------");
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                if (respData.type == (int)GameRequestTypesCode_XOCDIA.USER_SET_BET)
                {
                    StopTimeOut(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET);
                    UIHelper.Toast("Không đủ tiền", -130);
                }
                if (respData.type == (int)GameRequestTypesCode_SLOT.START_MATCH)
                {
                    StopTimeOut(GameRequestTypesCode_SLOT.START_MATCH);
                    UIHelper.Toast("Không đủ tiền", -130);
                    if (OnSlotStartFailed != null)
                    {
                        OnSlotStartFailed();
                    }
                }
            }
        }
        else if (requestType == (int)MINIGAME_ID.MINI_POKER || requestType == (int)MINIGAME_ID.MINI_SPIN || requestType == (int)MINIGAME_ID.MINI_TAIXIU)
        {
            // Mini-game replies use the mini-game id as request type; their timeouts are keyed by
            // the MINIGAME name of the reply's inner type field.
            if (resultCode == 0)
            {
                Mini_RootData respData = ZenMessagePack.DeserializeObject<Mini_RootData>(payLoad, 3);
                StopTimeOut((MINIGAME)respData.type);
                if (OnMinigameResponse != null)
                {
                    OnMinigameResponse(respData);
                }
            }
            else if (resultCode == (int)WarpResponseResultCode.INVALID_CHIP_MIN_BET)
            {
                BadData respData = ZenMessagePack.DeserializeObject<BadData>(payLoad, 3);
                // Toasts in this branch are reparented to UIHelper.instance.currentCanvas so they
                // appear on the canvas currently in use.
                UIHelper.Toast("Không đủ tiền", -130).gameObject.transform.SetParent(UIHelper.instance.currentCanvas.transform);
                StopTimeOut((MINIGAME)respData.type);
            }
            else if (resultCode == (int)WarpResponseResultCode.BAD_REQUEST)
            {
                // A synthetic response of type 24 is raised so subscribers learn of the failure,
                // then the error toast is shown.
                Mini_RootData errorData = new Mini_RootData();
                errorData.type = 24;
                if (OnMinigameResponse != null)
                {
                    OnMinigameResponse(errorData);
                }
                UIHelper.Toast("Có lỗi xảy ra. Vui lòng thử lại...", -130).gameObject.transform.SetParent(UIHelper.instance.currentCanvas.transform);
            }
            else
            {
                UIHelper.Log(string.Concat(new object[]
                {
                    "MINIGAME requestType: ",
                    (MINIGAME_ID)requestType,
                    "    resultCode: ",
                    resultCode
                }), true);
            }
        }
    }

    /// <summary>
    /// Builds one request frame with a 16-byte header: call type (1 byte), request type (1),
    /// session id (4), request id (4), reserved (1), payload type (1) and payload length (4), then
    /// the payload. Multi-byte fields are written big-endian by reversing BitConverter's
    /// little-endian bytes. Example: a 5-byte payload yields a 21-byte frame whose length field is
    /// 00 00 00 05. Exceptions are logged and swallowed.
    /// </summary>
    private void SendRequest(int calltype, int requestType, int requestId, long sessionId, int reserved, int payloadType, MemoryStream stream)
    {
        try
        {
            // Nothing is sent without a connected socket; the request is only logged and no retry
            // is queued.
            if (WarpChannel.Channel.client_socket != null && WarpChannel.Channel.client_socket.isConnected)
            {
                BinaryWriter writerStream = new BinaryWriter(new MemoryStream());
                byte[] payload = stream.ToArray();
                writerStream.Write((byte)calltype);
                writerStream.Write((byte)requestType);
                // Only the low 32 bits of the long session id reach the wire.
                writerStream.Write(BitConverter.GetBytes((int)sessionId).Reverse().ToArray());
                writerStream.Write(BitConverter.GetBytes(requestId).Reverse().ToArray());
                writerStream.Write((byte)reserved);
                writerStream.Write((byte)payloadType);
                writerStream.Write(BitConverter.GetBytes(payload.Length).Reverse().ToArray());
                writerStream.Write(payload);
                byte[] dataSend = (writerStream.BaseStream as MemoryStream).ToArray();
                WarpChannel.Channel.socket_send(dataSend);
            }
            else
            {
                Debug.Log("Socket write failed with error:  " + WarpChannel.Channel.client_socket.isConnected);
            }
        }
        catch (Exception e)
        {
            UIHelper.Log("Socket write failed with Exception:  " + e.Message, true);
        }
    }

    /// <summary>
    /// Fills in request id 0, reserved 0, the current session id and the MessagePack payload type,
    /// so callers supply only the request code and payload.
    /// </summary>
    private void SendRequest(int requestTypeCode, MemoryStream stream)
    {
        int requestId = 0;
        int reserved = 0;
        // A null stream is replaced by a one-entry map, so every frame carries a payload.
        if (stream != null)
        {
            SendRequest((int)WarpMessageTypeCode.REQUEST, requestTypeCode, requestId, WarpConfig.session_id, reserved, (int)WarpContentTypeCode.MESSAGE_PACK, stream);
        }
        else
        {
            ZenDictionary extData = new ZenDictionary();
            extData.Add("z", string.Empty);
            SendRequest((int)WarpMessageTypeCode.REQUEST, requestTypeCode, requestId, WarpConfig.session_id, reserved, (int)WarpContentTypeCode.MESSAGE_PACK, extData.ToStream());
        }
    }

    /// <summary>
    /// Waits timeOutDuration seconds of scaled game time, then runs onTimeOut; stopping the
    /// coroutine before then cancels the action.
    /// </summary>
    private IEnumerator CreateTimeOut(float timeOutDuration, Action onTimeOut)
    {
        yield return new WaitForSeconds(timeOutDuration);
        onTimeOut();
    }

    /// <summary>
    /// Cancels and forgets the timeout stored under requestType's string form, which for an enum
    /// value is its member name. The loading indicator is hidden on every call, even when no
    /// timeout was registered.
    /// </summary>
    private void StopTimeOut(object requestType)
    {
        UIHelper.Loading(false);
        Coroutine coroutine;
        // Keys are plain strings, so members of different enums with the same name share one slot,
        // for example WarpNotifyTypeCode.START_MATCH and GameRequestTypesCode_SLOT.START_MATCH
        // both map to START_MATCH.
        if (timeOutHelper.TryGetValue(requestType + string.Empty, out coroutine))
        {
            StopCoroutine(coroutine);
            timeOutHelper.Remove(requestType + string.Empty);
        }
    }

    /// <summary>
    /// Formats a debug line: a non-negative resultCode reads as a response, a negative one as a
    /// notification; formatting errors are logged instead of thrown.
    /// </summary>
    private void PrintDebug(int type, int resultCode, byte[] payLoadBytes)
    {
        try
        {
            string message = string.Empty;
            if (resultCode >= 0)
            {
                message = string.Format("OnRequest resultCode:{0} type:{1}", resultCode, type);
            }
            else
            {
                message = string.Format("OnNotify type:{0}", type);
            }
            UIHelper.Log("---------------" + message);
        }
        catch (Exception e)
        {
            UIHelper.Log("---------------PrintDebug: " + e.Message, true);
        }
    }

    /// <summary>
    /// Sends a request whose answer is a response of the same type, keyed by requestTypeCode. The
    /// send is dropped while a timeout under that key is still running. With onTimeOutAction, a
    /// coroutine waits timeOutDuration, or recieveTimeOut when left at -1, then clears the key and
    /// runs the action unless a matching StopTimeOut ran first. Example: with the default 10, the
    /// action runs 10 seconds after sending if no reply cleared the key.
    /// </summary>
    public void Send(object requestTypeCode, MemoryStream data, Action onTimeOutAction, float timeOutDuration = -1f)
    {
        if (timeOutHelper.IsWorking(requestTypeCode.ToString()))
        {
            UIHelper.Log(requestTypeCode.ToString() + " is requesting...", true);
            return;
        }
        if (onTimeOutAction != null)
        {
            object timeOutKey = requestTypeCode;
            IEnumerator timeOut = CreateTimeOut((timeOutDuration == -1f) ? recieveTimeOut : timeOutDuration, delegate
            {
                StopTimeOut(timeOutKey);
                onTimeOutAction();
            });
            timeOutHelper.Start(requestTypeCode.ToString(), StartCoroutine(timeOut));
        }
        SendRequest((int)requestTypeCode, data);
    }

    /// <summary>
    /// Same duplicate guard but registers no timeout, so this send never blocks later sends of the
    /// same code.
    /// </summary>
    public void Send(object requestTypeCode, MemoryStream data)
    {
        if (timeOutHelper.IsWorking(requestTypeCode.ToString()))
        {
            UIHelper.Log(requestTypeCode.ToString() + " is requesting...", true);
            return;
        }
        SendRequest((int)requestTypeCode, data);
    }

    /// <summary>
    /// For requests answered by a notification: the duplicate guard and timeout use notifyTypeCode
    /// as key, so the notification handler's StopTimeOut for that code ends the wait, while
    /// requestTypeCode is what goes on the wire.
    /// </summary>
    public void Send(object requestTypeCode, object notifyTypeCode, MemoryStream data, Action onTimeOutAction, float timeOutDuration = -1f)
    {
        if (timeOutHelper.IsWorking(notifyTypeCode.ToString()))
        {
            UIHelper.Log(notifyTypeCode.ToString() + " is requesting..", true);
            return;
        }
        if (onTimeOutAction != null)
        {
            object timeOutKey = notifyTypeCode;
            IEnumerator timeOut = CreateTimeOut((timeOutDuration == -1f) ? recieveTimeOut : timeOutDuration, delegate
            {
                StopTimeOut(timeOutKey);
                onTimeOutAction();
            });
            timeOutHelper.Start(notifyTypeCode.ToString(), StartCoroutine(timeOut));
        }
        SendRequest((int)requestTypeCode, data);
    }

    public delegate void AttachCardToSuiteDelegate(PHOM_TurnData turn);

    public delegate void CalculatePotDelegate(TurnData turn);

    public delegate void CancelKeyTurnDelegate(TurnData turn);

    public delegate void CancelTurnDelegate(TurnData turn);

    public delegate void CardsChangedDelegate(TurnData turn);

    public delegate void ChatDelegate(RootChatData data);

    public delegate void ChipChangedDelegate(List<UserData> data);

    public delegate void CompareChiDelegate(MAUBINH_Chi data);

    /// <summary>
    /// Dut3Bich and KickUser pass only the user id taken from decoded TurnData.
    /// </summary>
    public delegate void Dut3BichDelegate(int userId);

    /// <summary>
    /// EndMatch and StartMatch receive raw payload bytes; decoding is left to subscribers.
    /// </summary>
    public delegate void EndMatchDelegate(byte[] payLoadBytes);

    public delegate void GetPlayerDelegate(List<UserData> users);

    public delegate void GetRoomInfoDelegate(int requestType, int resultCode, byte[] payLoad);

    public delegate void HeadlineDelegate(RootChatData data);

    public delegate void JoinRoomDelegate(Room data);

    public delegate void KickUserDelegate(int userId);

    /// <summary>
    /// resultCode is 0 for leave and unsubscribe notifications, and the server's code for the
    /// LEAVE_ROOM response.
    /// </summary>
    public delegate void LeaveRoomDelegate(int userId, int resultCode);

    public delegate void LoginDelegate(byte[] data);

    public delegate void MiniRoomChangedDelegate(Mini_RootData data);

    public delegate void MinigameResponseDelegate(Mini_RootData data);

    public delegate void NotifyOnChickenBetDelegate(CasinoTurnData turn);

    public delegate void NotifySetBetDelegate(CasinoTurnData turn);

    public delegate void NotifyUserClearBetDelegate(CasinoTurnData casinoTurn);

    public delegate void NotifyUserSetBetDelegate(CasinoTurnData casinoTurn);

    public delegate void PHOM_UserSubmitSuiteDelegate(PHOM_TurnData turn);

    public delegate void PassOwnerDelegate(TurnData data);

    public delegate void PassTurnDelegate(TurnData data);

    public delegate void ReconnectedDelegate(int resultCode);

    public delegate void RedAlertDelegate(TurnData turn);

    public delegate void RequestTurnDelegate(TurnData turn);

    /// <summary>
    /// payloadType receives the value 3 from OnNotify.
    /// </summary>
    public delegate void RoomStateChangedDelegate(byte[] payloads, int payloadType);

    public delegate void SetKeyTurnDelegate(TurnData turn);

    public delegate void SetReadyDelegate(TurnData data);

    public delegate void SetSubmitSuiteDelegate(TurnData turn);

    public delegate void SetTurnDelegate(TurnData data);

    public delegate void SetUnreadyDelegate(TurnData data);

    public delegate void ShowHandDelegate(TurnData turn);

    public delegate void SlotHuHistoryDelegate(SLOT_ResultData data);

    public delegate void SlotStartFailed();

    public delegate void SlotStartMatchDelegate(JSONObject data);

    public delegate void SlotUserHistoryDelegate(SLOT_ResultData data);

    public delegate void StartMatchDelegate(byte[] payLoadBytes);

    public delegate void SubmitTurnDelegate(TurnData data);

    public delegate void SubmitTurnFailedDelegate();

    /// <summary>
    /// Arguments arrive as loser then winner, taken from respData.loserId and respData.winnerId.
    /// </summary>
    public delegate void Thoi3BichDelegate(int loserId, int winnerId);

    public delegate void UKDelegate(TurnData turn);

    public delegate void UserCallDelegate(TurnData turn);

    public delegate void UserCancelSubmitSuiteDelegate(TurnData data);

    public delegate void UserFoldDelegate(TurnData turn);

    public delegate void UserGetCardDelegate(PHOM_TurnData turn);

    public delegate void UserRaiseDelegate(TurnData turn);

    public delegate void UserSubmitSuiteDelegate(TurnData data);

    public delegate void UserTakeCardDelegate(PHOM_TurnData turn);

    public delegate void WhiteWinDelegate(TurnData data);

    public delegate void WorldChatDelegate(RootWorldChat data);
}
