/*
 * Drives the lobby screen shown after login: it fills the player header, loads the game and lobby
 * lists, lets the player pick a lobby and a table, and loads the game scene once a room is joined.
 * addListener wraps each TemplateWarpClient._wc reply callback so the reply is queued on
 * ExecuteOnMainThread and later run by Update inside the frame loop. Most actions are request and
 * reply chains in which each handler sends the next request. groupDisplay records which layer is
 * on screen so OnBack can step out of it. Shared state lives in Global._G, and removeListener runs
 * before every scene change.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Class:list_game.
/// Desc:danh sách các màn chơi
/// </summary>
public class list_game : MonoBehaviour
{

	/// <summary>
	/// Root canvas. UIHelper.Init receives it in Start, and every lazily created popup is parented
	/// under it.
	/// </summary>
	public GameObject Canvas;
	public GameObject hudGroup;
	public GameObject botGroup;
	public GameObject lobbyGroup;
	public GameObject roomGroup;
    
	public GameObject roomGroupIn;
	public GameObject slotGroup;
	public GameObject settingGroup;
	/// <summary>
	/// Popup prefabs such as this one are instantiated once, on first use, and the copy is kept in
	/// the matching underscore field below.
	/// </summary>
	public popup_cashout popup_cashout;
	public popup_userInfo popup_info;

	public popup_topup popup_topup;
	public popup_message popup_message;

	public popup_friend popup_friend;
    
	public popup_dailylogin popup_dailylogin;
    
    public AchievementDialog popupAchievement;
    
    public popup_annouce popup_annouce;

    public popup_giftcode popup_giftcode;

    public GameObject lobbyContent;
    public GameObject goldBetGroup;
    public GameObject chipBetGroup;
    public GameObject slotContent;
    public GameObject normalGame;
    public GameObject casinoGame;
    public GameObject achiCount;
    public GameObject dailyCount;
    public GameObject consCount;
    public GameObject messageCount;
    public GameObject headline;
    public _PlayerScript avatarGroup;
    
    /// <summary>
    /// Only these game names pass OnGameTouch; any other name gets a toast instead of a request.
    /// </summary>
    private string[] availableGame = new string[] { "Casino", "Card", "Slot" };
    private string[] availableDisplayGame = new string[] { "Casino", "Card", "Slot" };
    /// <summary>
    /// OnLobbyTouch only enters lobbies whose name is in this list; any other name gets a toast.
    /// </summary>
    public static string[] availableLobby = new string[]
    {
        "TLMNDL",
        "TLMNDL_SOLO",
        "SAM",
        "SAM_SOLO",
        "PHOM",
        "PHOM_SOLO",
        "MAUBINH",
        "LIENG",
        "BACAY",
        "BACAY_GA",
        "XOCDIA",
        "BAUCUA",
        "SLOT"
    };

    /// <summary>
    /// InitZone only lets these names onto the main list. Their order here has no effect on the
    /// list, because InitZone sorts by level and then by win.
    /// </summary>
    public static string[] availableDisplayLobby = new string[]
    {
        "TLMNDL",
        "TLMNDL_SOLO",
        "SAM",
        "SAM_SOLO",
        "MAUBINH",
        "PHOM",
        "PHOM_SOLO",
        "XOCDIA",
        "BAUCUA",
        "SLOT",
        "BACAY",
        "BACAY_GA",
        "LIENG"
    };

    public Button btnBack;
	public Button btnCashout;
	
	// achievement
	public Button btnAchievement;
	// daily quest
	public Button btnDailyQuest;
	
	public Button btnDailyLogin;
	public Button btnRanking;
    public Button btnFriend;
	public Button btnMessage;
	public Button btnTopup;
	public Button btnSetting;
    public Button btnAnnouce;
    public Button btnFanpageMenuTop;

    public Button fadeSetting;
	public Button btnConfig;
	public Button btnFeedBack;
	public Button btnSounds;
	public Button btnShowMessAgain;
	public Button btnFanpage;
    public Button btnUsercp;

	public Button btnGold;
	public Button btnChip;
    public Button btnGoldBet;
    public Button btnChipBet;
    public Button casinoGold;
    public Button casinoChip;
	public GameObject btnGiftCode;
	public GameObject fbSettingGroup;
	public GameObject iconExchangeFake;

    public Button gameCell;
	public Button lobbyCell;
    public Button betCell;
    public Button topCell;
    public Button slotCell;
    public Text displayName;
    public Text userId;
    public Text gold;
    public Text koin;
    public Text gameName;

	public melderia_annoucement flash_annouce;
	public melderia_setting popup_setting;
	public melderia_feedback popup_feedback;

	#region GameUI
	#region Chat
	public _ChatView_Helper chatViewHelper;
	#endregion
	#endregion

	/// <summary>
	/// The `!_popup_x` checks use Unity's object null test, so a popup whose object was destroyed
	/// is also recreated.
	/// </summary>
	private popup_cashout _popup_cashout;
	private popup_userInfo _popup_info;
	private popup_topup _popup_topup;
	private popup_message _popup_message;
	private popup_friend _popup_friend;
	
	private popup_dailylogin _popup_dailylogin;
    
    private popup_annouce _popup_annouce;
    private popup_giftcode _popup_giftcode;

    /// <summary>
    /// These arrays mirror the cells under their content objects, so a rebuild can tell whether
    /// there are old cells to destroy.
    /// </summary>
    private Button[] listGame;
    private Button[] listLobby;
    private Button[] listBetGold;
    private Button[] listBetChip;
    private Button[] listTopUser;
	#region slotGame
	/// <summary>
	/// listSlot and listSlotId are parallel arrays: listSlotId[i] is the room id behind the slot
	/// cell listSlot[i], which lets jackpot updates find their cell.
	/// </summary>
	private Button[] listSlot;
	private int[] listSlotId;
	#endregion
	#region Achievement
	private AchievementDialog achievementDialog;
	#endregion
	/// <summary>
	/// Screen layer: 0 is the main lobby list, 0.5 is the two-lobby classic/solo picker, and 1 is
	/// inside a lobby (tables or slots). Only these three values are ever set, and OnBack compares
	/// against them with ==.
	/// </summary>
	private double groupDisplay;
    /// <summary>
    /// Lobby picked last in OnLobbyTouch. onSubGameDone and onUnsubGameDone read its id, name and
    /// gameId.
    /// </summary>
    public Lobby currentLobby;
	/// <summary>
	/// Points at the live screen. Awake sets it and OnGotoScene clears it before leaving.
	/// </summary>
	public static list_game instance;
    /// <summary>
    /// Set to 1 when the gold bet tab is chosen and to 0 when the chip tab is chosen.
    /// </summary>
    public int is_typeOfTable;

	
	#region updatefindgame
	[SerializeField]
	private GameObject listRoomGroup;
	[SerializeField]
	private GameObject parrentGroupGold;
	[SerializeField]
	private GameObject parrentGroupChip;
	[SerializeField]
	private GameObject parrentIns;
	public tableCell tableCell;
	/// <summary>
	/// Current table containers cloned from parrentIns, one for gold and one for chip. InitRoomNew
	/// destroys and replaces only the one matching typeRoom.
	/// </summary>
	GameObject parrentGoldSave;
	GameObject parrentChipSave;
	/// <summary>
	/// Table type of the last list request: 1 is gold and 0 is chip. InitRoomNew and quickPlay read
	/// it, and Awake resets it to 0.
	/// </summary>
	public static int typeRoom;
	#endregion

	#region Switch Game Mode Functionality
	[SerializeField] private Toggle soloToggle;
	[SerializeField] private Toggle classicToggle;
	#endregion
    /// <summary>
    /// Static concurrent queue that carries server callbacks into Update. It can be filled from any
    /// thread while Update drains it.
    /// </summary>
    public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();
	public static bool blockInviteToPlay;
    [SerializeField] Button btnGoldNew;
    [SerializeField] Button btnChipNew;
    [SerializeField] Sprite imgEnable;
    [SerializeField] Sprite imgDisable;
    /// <summary>
    /// Parts of the solo toggle that gameModeHandler dims or restores.
    /// </summary>
    [SerializeField]
    private Image bgSoloToggle, tickSoloToggle;
    
    [SerializeField]
    private Text txtSoloToggle;
    [SerializeField]
    private GameObject messDialog;
    
    public GameObject inviteMessage;

    [SerializeField]
    private GameObject createTablePopup;
    
    
	/// <summary>
	/// Awake runs before Start, so instance and typeRoom are already set before any request is
	/// sent.
	/// </summary>
	void Awake(){
        instance = this;
		typeRoom = 0;
    }

	// Use this for initialization
	void Start () {
		// Callbacks are wired before the first request below is sent, so every reply finds its
		// handler. The buttons are hooked next, and the header is filled from Global._G.user.
		addListener();
		UIHelper.Init (Canvas);
		
		
		
		resetGameModeToggle();
        btnBack.onClick.AddListener(delegate { OnBack(); });
		btnCashout.onClick.AddListener(delegate { OnCashout(); });
		btnAchievement.onClick.AddListener(delegate { OnAchievement(); });
		btnDailyQuest.onClick.AddListener(delegate { OnDailyQuest(); });
		btnDailyLogin.onClick.AddListener(delegate { OnDailyLogin(); });
        btnRanking.onClick.AddListener(delegate { OnRanking(); });
        btnFriend.onClick.AddListener(delegate { OnFriend(); });
        btnMessage.onClick.AddListener(delegate { OnMessage(); });
        if (btnTopup != null) btnTopup.onClick.AddListener(delegate { OnTopUp(); });
        btnSetting.onClick.AddListener(delegate { OnSetting(); });
        btnAnnouce.onClick.AddListener(delegate { OnAnnouce(); });
        fadeSetting.onClick.AddListener (delegate { OnHideSetting (); });
		btnFeedBack.onClick.AddListener(delegate { OnFeedback(); });
		btnSounds.onClick.AddListener(delegate { OnSoundController(); });
		btnShowMessAgain.onClick.AddListener(delegate { OnMessAgainController(); });

		btnFanpage.GetComponent<melderia_button_web>().url = Global._G.fanpage;
        btnUsercp.onClick.AddListener(delegate { OnUserCP(); });
        
        btnGold.onClick.AddListener(delegate { OnTopUp(); });
        btnChip.onClick.AddListener(delegate { OnTopUp(); });
        casinoGold.onClick.AddListener(delegate { OnRoomTouch(1000, 1); });
        casinoChip.onClick.AddListener(delegate { OnRoomTouch(1000, 0); });
        btnGoldBet.onClick.AddListener(delegate { OnBetTouch(1); });
        btnChipBet.onClick.AddListener(delegate { OnBetTouch(2); });

        avatarGroup.SetData(Global._G.user, false);
        displayName.text = Global._G.user.displayName;
        // Names longer than 12 characters are cut to 10 characters plus "..". For example, a
        // 15-character name shows its first 10 characters followed by two dots, while a
        // 12-character name shows in full.
        if (Global._G.user.displayName.Length > 12)
        {
            displayName.text = Global._G.user.displayName.Substring(0, 10) + "..";
        }

        userId.text = "ID: " + Global._G.user.id;
        gold.text = Ultility.FormatNumber(Global._G.user.gold);
        koin.text = Ultility.FormatNumber(Global._G.user.koin);
        Global._G.firstLogin = false;

        userRequest _request;
		_request = new userRequest();
		_request.userId = Global._G.user.id;
		// Refreshes the balances; the reply lands in onGetUserInfoDone.
		TemplateWarpRequestBuilder.getUserInfo(_request);

        // Keeps the room object from the last game but zeroes its id. InitRoom still reads its
        // chipType to reopen the same bet tab.
        if (Global._G.currentRoom != null)
        {
			Global._G.currentRoom.room.id = 0;
		}
        // Coming back from a game, onJoinRoomDone has left goChosser set to true, so goRoom
        // reopens the lobby that was left. Otherwise the lobby list is built from scratch, reusing
        // the cached game list when one exists.
        if (Global._G.rootRoom != null && Global._G.goChosser)
        {
			goRoom();
        } else {
			UIHelper.ShowLoading(true);
			if (Global._G.rootGame == null)
            {
				TemplateWarpRequestBuilder.getListGame();
            } else {
				onListGameDone(0, Global._G.rootGame);
			}
			TemplateWarpRequestBuilder.getPromotionConfigure();
		}
		// The system message is fetched once per login, because onGetSystemMessageDone sets
		// isDisplayOnce. With the "display" setting on (the default is 1), type 1 is asked first
		// and the reply chains on to type 3; with the setting off, only type 3 is asked.
		if (!Global._G.isDisplayOnce) {
			if (PlayerPrefs.GetInt ("display", 1) == 1) {
				configRequest messageRequest = new configRequest ();
				messageRequest.type = 1;
				TemplateWarpRequestBuilder.getSystemMessage (messageRequest);
				Global._G.currentSystemMessage = 1;
			} else {
				configRequest messageRequest = new configRequest ();
				messageRequest.type = 3;
				TemplateWarpRequestBuilder.getSystemMessage (messageRequest);
				Global._G.currentSystemMessage = 3;
			}
		}
        TemplateWarpRequestBuilder.getUserMessageCount ();

        headline.GetComponent<melderia_headline>().totalScaleX = Canvas.transform.localScale.x;
        
        // Under review, or with a location other than "VN", the cashout, fanpage, announcement,
        // gift code, chat and top-up controls are hidden, and iconExchangeFake is shown instead.
        if(Global._G.underReview || Global._G.location != "VN")
        {
            btnCashout.gameObject.SetActive(false);
            fbSettingGroup.SetActive(false);
            iconExchangeFake.SetActive(true);
            btnAnnouce.gameObject.SetActive(false);
            btnFanpageMenuTop.gameObject.SetActive(false);
            btnGiftCode.SetActive(false);
            chatViewHelper.gameObject.SetActive(false);
            if (btnTopup != null) btnTopup.gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// Drains every queued callback each frame, including any callback queued by an action run in
	/// this same loop.
	/// </summary>
	void Update() {
		// dispatch stuff on main thread
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
	}

	/// CUSTOM FUNCTION
    #region addListener
    public void addListener()
    {
		#region Login API Response
		// Each handler only enqueues its work; the body runs later from Update. Assigning with =
		// replaces whatever handler was set before, so only the last screen to call addListener
		// receives these replies.
		TemplateWarpClient._wc.onSignOutDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onSignOutDone(status);
            });
        };
        #endregion

        #region GetUserInfo API Response
        TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onGetUserInfoDone(status, data);
            });
        };
        #endregion

        #region ListGame API Response
        TemplateWarpClient._wc.onListGameDone = (status,data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onListGameDone(status, data);
            });
        };
        #endregion

        #region ListLobbies API Response
        TemplateWarpClient._wc.onListLobbiesDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onListLobbiesDone(status, data);
            });
        };
        #endregion

        #region SubGame API Response
        TemplateWarpClient._wc.onSubGameDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onSubGameDone(status);
            });
        };
        #endregion

        #region UnsubGame API Response
        TemplateWarpClient._wc.onUnsubGameDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onUnsubGameDone(status);
            });
        };
        #endregion

        #region JoinLobby API Response
        TemplateWarpClient._wc.onJoinLobbyDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onJoinLobbyDone(status);
            });
        };
        #endregion

        #region subscribeLobby API Response
        TemplateWarpClient._wc.onSubscribeLobbyDone = (status,data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onSubscribeLobbyDone(status, data);
            });
        };
        #endregion

        #region UnsubscribeLobby API Response
        TemplateWarpClient._wc.onUnsubscribeLobbyDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onUnsubscribeLobbyDone(status);
            });
        };
        #endregion

        #region LeaveLobby API Response
        TemplateWarpClient._wc.onLeaveLobbyDone = (status) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onLeaveLobbyDone(status);
            });
        };
        #endregion

        #region JoinRoom API Response
        TemplateWarpClient._wc.onJoinRoomDone = (status,data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onJoinRoomDone(status, data);
            });
        };
        #endregion

        #region GetRooms API Response
        TemplateWarpClient._wc.onGetRoomsDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onGetRoomsDone(status, data);
            });
        };
        #endregion

        #region Promotion Configure API Response
        TemplateWarpClient._wc.onGetPromotionConfigureDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onGetPromotionConfigureDone(status, data);
            });
        };
        #endregion

        #region Config API Response
        TemplateWarpClient._wc.onGetSystemMessageDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onGetSystemMessageDone(status, data);
            });
        };
        #endregion

        #region User Message Count API Response
        TemplateWarpClient._wc.onUserMessageCountDone = (status, data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onUserMessageCountDone(status, data);
            });
        };
        #endregion

        #region WarpObserver APIs
        TemplateWarpClient._wc.onActionsInLobbyDone = (data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onActionsInLobbyDone(data);
            });
        };

        TemplateWarpClient._wc.onNewHeadLine = (data) => {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onNewHeadLine(data);
            });
        };
        #endregion

        #region WebSocket Events

        // World chat is an event, so the handler is added with += and must be removed with -= in
        // removeListener; otherwise a later visit to this scene would add a second handler.
        TemplateWarpClient._wc.OnWorldChat += _wc_OnWorldChat;
        #endregion
    }

	private void _wc_OnWorldChat (RootWorldChat data)
	{
		// Under review, or outside "VN", chat messages are dropped. Otherwise the message is
		// copied into a RootChatData and handed to the chat view.
		if (Global._G.underReview || Global._G.location != "VN") {
			// underreview
		} else {
			RootChatData chatData = new RootChatData();
			chatData.message = data.message;
			chatData.userName = data.user.displayName;
			chatData.userId = data.user.id;
			SetChat(chatData);
		}
    }
    #endregion
    #region removeListener
    /// <summary>
    /// Clears every reply handler, so callbacks arriving after a scene change do not reach this
    /// screen. It has to run before SceneManager.LoadScene.
    /// </summary>
    void removeListener()
    {
		TemplateWarpClient._wc.onSignOutDone = null;
		TemplateWarpClient._wc.onGetUserInfoDone = null;
        TemplateWarpClient._wc.onListGameDone = null;
        TemplateWarpClient._wc.onListLobbiesDone = null;
        TemplateWarpClient._wc.onSubGameDone = null;
        TemplateWarpClient._wc.onUnsubGameDone = null;
        TemplateWarpClient._wc.onJoinLobbyDone = null;
        TemplateWarpClient._wc.onSubscribeLobbyDone = null;
        TemplateWarpClient._wc.onUnsubscribeLobbyDone = null;
        TemplateWarpClient._wc.onLeaveLobbyDone = null;
        TemplateWarpClient._wc.onJoinRoomDone = null;
        TemplateWarpClient._wc.onTopUserDone = null;
        TemplateWarpClient._wc.onGetRoomsDone = null;
        TemplateWarpClient._wc.onGetPromotionConfigureDone = null;
        TemplateWarpClient._wc.onGetSystemMessageDone = null;
        TemplateWarpClient._wc.onUserMessageCountDone = null;
        TemplateWarpClient._wc.onActionsInLobbyDone = null;
        TemplateWarpClient._wc.onNewHeadLine = null;
        TemplateWarpClient._wc.OnWorldChat -= _wc_OnWorldChat;
	}

	#endregion
	#region API Functions
	#region Sign Out API Response
	void onSignOutDone(int resultCode) {
        // The socket is closed whatever the result code is.
        WarpChannel.Channel.socket_close();
    }
    #endregion
    #region GetUserInfo API Functions
    /// <summary>
    /// On success, copies the balances, passport and mobile into Global._G.user and refreshes the
    /// header. On failure the old values stay.
    /// </summary>
    void onGetUserInfoDone(int resultCode, RootUserInfo data)
    {
        if (resultCode == 0)
        {
            Global._G.user.koin = data.user.koin;
            Global._G.user.gold = data.user.gold;
            Global._G.user.passport = data.passport;
            Global._G.user.mobile = data.mobile;
            gold.text = Ultility.FormatNumber(Global._G.user.gold);
            koin.text = Ultility.FormatNumber(Global._G.user.koin);
		}
    }
    #endregion

    #region ListGame API Functions
    /// <summary>
    /// The list is cached in Global._G.rootGame even when the call fails, and Start reuses that
    /// cache. On success, lobbies are requested for every game (gameId -1), and the reply goes to
    /// onListLobbiesDone.
    /// </summary>
    void onListGameDone(int resultCode, RootGame data) {
        Global._G.rootGame = data;
        if (resultCode == 0) {
            gameRequest _request;
            _request = new gameRequest();
            _request.gameId = -1;
            TemplateWarpRequestBuilder.listLobbies(_request);
        }
	}
    #endregion

    #region ListLobbies API Functions
    /// <summary>
    /// On success, stores the lobbies and builds the main list. On failure, the screen is left as
    /// it was.
    /// </summary>
    void onListLobbiesDone(int resultCode, RootLobby data) {
        if (resultCode == 0) {
            Global._G.listLobby = data;
			InitZone();
        }
    }
    #endregion

    #region SubGame API Functions
    /// <summary>
    /// Second step of entering a lobby. Once subscribed to the game, the lobby chosen in
    /// OnLobbyTouch is recorded in Global._G and joined; onJoinLobbyDone continues the chain.
    /// </summary>
    void onSubGameDone(int resultCode) {
        if (resultCode == 0) {
            lobbyRequest _request;
            _request = new lobbyRequest();
            _request.lobbyId = currentLobby.id;
            Global._G.lobbyId = currentLobby.id;
            Global._G.lobbyName = currentLobby.name;
            TemplateWarpRequestBuilder.joinLobby(_request);
        }
    }
    #endregion

    #region UnsubGame API Functions
    /// <summary>
    /// Once the previous game is unsubscribed, subscribes to the game of the new currentLobby. The
    /// chain then continues through onSubGameDone.
    /// </summary>
    void onUnsubGameDone(int resultCode) {
        if (resultCode == 0) {
            gameRequest _request;
            _request = new gameRequest();
            _request.gameId = currentLobby.gameId;
            Global._G.gameId = _request.gameId;
            TemplateWarpRequestBuilder.getSubGame(_request);
        }
    }
    #endregion

    #region JoinLobby API Functions
    /// <summary>
    /// After a successful join, subscribes to the same lobby; onSubscribeLobbyDone answers. A bad
    /// request shows an error toast and hides both the lobby and room groups. Any other code does
    /// nothing.
    /// </summary>
    void onJoinLobbyDone(int resultCode) {
		if (resultCode == (int)WarpResponseResultCode.SUCCESS) {
			lobbyRequest _request;
			_request = new lobbyRequest ();
			_request.lobbyId = Global._G.lobbyId;
			TemplateWarpRequestBuilder.subscribeLobby (_request);

		} else if (resultCode == (int)WarpResponseResultCode.BAD_REQUEST) {
			UIHelper.Toast("Có lỗi xảy ra! Vui lòng thử lại!", -130);
			lobbyGroup.SetActive (false);
			roomGroup.SetActive (false);
		}
	}
    #endregion

    #region SubscribeLobby API Functions
    /// <summary>
    /// Last step of entering a lobby. groupDisplay becomes 1, so OnBack will leave the lobby. SLOT
    /// asks for its rooms. XOCDIA and BAUCUA skip table choice and join a gold room with bet 1000
    /// right away. Every other lobby opens the gold table list.
    /// </summary>
    void onSubscribeLobbyDone(int resultCode, RootRoom data)
    {
        if (resultCode == 0)
        {
            groupDisplay = 1;
            Global._G.rootRoom = data;
            if (Global._G.lobbyName == "SLOT") {
                lobbyGroup.SetActive(false);
                roomGroup.SetActive(true);
                roomGroupIn.SetActive(false);
                slotGroup.SetActive(true);

                lobbyRequest _request;
                _request = new lobbyRequest();
                _request.lobbyId = Global._G.lobbyId;
                TemplateWarpRequestBuilder.getRooms(_request);
            }
            else if (Global._G.lobbyName == "XOCDIA" || Global._G.lobbyName == "BAUCUA")
            {
                gameName.text = GameName.gameDictionary[Global._G.lobbyName];
                getTopRequest _request;
                _request = new getTopRequest();
                _request.zone_id = Global._G.lobbyId;
                TemplateWarpRequestBuilder.getTopLevelByGame(_request);
                OnRoomTouch(1000, 1);
            } else {
                lobbyGroup.SetActive (false);
				roomGroup.SetActive (true);
                roomGroupIn.SetActive(true);
                slotGroup.SetActive(false);
				casinoGame.SetActive (false);
				listRoomRequestNew (Global._G.lobbyId, 1);
            }
        }
    }
    #endregion

    #region UnsubscribeLobby API Functions
    void onUnsubscribeLobbyDone(int resultCode) {
        if (resultCode == 0) {
            lobbyGroup.SetActive(true);
            roomGroup.SetActive(false);
        }
    }
    #endregion

    #region LeaveLobby API Functions
    /// <summary>
    /// Leaving takes two requests: this reply sends unsubscribeLobby, and onUnsubscribeLobbyDone
    /// shows the lobby list again once that succeeds.
    /// </summary>
    void onLeaveLobbyDone(int resultCode) {
        if (resultCode == 0) {
            lobbyRequest _request;
            _request = new lobbyRequest();
            _request.lobbyId = Global._G.lobbyId;
            TemplateWarpRequestBuilder.unsubscribeLobby(_request);
        }
    }
    #endregion

    #region JoinRoom API Functions
    void onJoinRoomDone(int resultCode, Room _room)
    {
		if (resultCode == (int)WarpResponseResultCode.SUCCESS) {
			{
				// The login counter grows by one per joined room until it reaches 2, and each new
				// value is saved. OnCashout and OnTopUp refuse while the counter is below 2.
				if (Global._G.timeLogin <= 1) {
					Global._G.timeLogin++;
					PlayerPrefs.SetInt ("timeLogin", Global._G.timeLogin);
				}
			}
            Global._G.currentRoom = _room;
			// Replaces the local user with the room's copy of the same id, so balances match the
			// room.
			foreach (UserData _u in _room.users) {
				if (_u.id == Global._G.user.id) {
					Global._G.user = _u;
				}
			}
			// Picks the scene from the lobby name. SLOT, XOCDIA and BAUCUA have their own scenes,
			// BACAY, BACAY_GA and LIENG share one, and every other lobby uses the TLMNDL scene.
			// goName is only logged.
			string goName = Global._G.lobbyName + "_Scene";
			if (Global._G.lobbyName == "SLOT") {
				OnGotoScene ("Scene_Slot");
			} else if (Global._G.lobbyName == "XOCDIA") {
				OnGotoScene ("Game_Xocdia_V2");
			} else if (Global._G.lobbyName == "BAUCUA") {
				OnGotoScene ("Game_Baucua_V2");
			} else if (Global._G.lobbyName == "BACAY" || Global._G.lobbyName == "BACAY_GA" || Global._G.lobbyName == "LIENG") {
				OnGotoScene ("Game_BACAY_V2");
			} else {
				OnGotoScene ("Game_TLMNDL_V2");
			}
			UIHelper.Log ("DONE GO INGAME " + goName);

			{
				// OnGotoScene has just cleared goChosser. Setting it back to true means the next
				// Start on this screen calls goRoom. LoadScene completes in the next frame, so
				// this line still runs.
				Global._G.goChosser = true;
			}

		} else if (resultCode == (int)WarpResponseResultCode.INVALID_CHIP) {
			// INVALID_CHIP means the balance does not cover the table. Any other failure gets a
			// general error toast.
			UIHelper.Toast("Tiền của bạn không đủ để tham gia bàn chơi này !!!", -130);
        } else {
            UIHelper.Toast("Có lỗi xảy ra vui lòng quay trở về màn hình chính !!!", -130);
        }
    }
    #endregion

    #region GetRooms API Functions
    /// <summary>
    /// Reply to getRooms, sent for the SLOT lobby. On success it builds the slot cells.
    /// </summary>
    void onGetRoomsDone(int resultCode, RootRoomSlot _room) {
		if (resultCode == 0) {
			InitRoomsSlot(_room);
		}
    }
    #endregion

    #region Promotion Configure API Functions

    /// <summary>
    /// Stores the daily login counters that OnDailyLogin checks before it opens its popup.
    /// </summary>
    void onGetPromotionConfigureDone(int resultCode, PromotionConfig _data)
    {
        DailyLogin dailyLogin = _data.data;
        if(resultCode == 0)
        {
            Global._G.consecutive_days_login = dailyLogin.consecutive_days_login;
            Global._G.days_login = dailyLogin.days_login;
        }
    }

    #endregion

    #region Config API Functions
    /// <summary>
    /// Handles the two-step system message fetch. A type 3 reply is kept as
    /// Global._G.systemHeadline. A type 1 reply asks for type 3 next and, in "VN" outside review,
    /// shows its messages through flash_annouce.
    /// </summary>
    void onGetSystemMessageDone(int resultCode, RootSystemMessage _data)
	{
		List<SystemMessage> _headline = _data.messages;
		if (resultCode == 0) {
			Global._G.isDisplayOnce = true;
			if (Global._G.currentSystemMessage == 3) {
				Global._G.systemHeadline = _headline;
			} else {
				configRequest _request = new configRequest ();
				_request.type = 3;
				TemplateWarpRequestBuilder.getSystemMessage (_request);
				Global._G.currentSystemMessage = 3;
                if(Global._G.underReview || Global._G.location != "VN")
                {
                    return;
                } else {
                    flash_annouce.FillData (_headline);
					flash_annouce.PopUp.Show ("THÔNG BÁO", string.Empty, string.Empty, null, string.Empty, null, true);
                }
			}
		}
	}

    #endregion

    #region User Message Count API Functions
    /// <summary>
    /// Each badge is shown only when its count is above zero. messageCount is only shown or hidden;
    /// no number is written to it.
    /// </summary>
    void onUserMessageCountDone(int resultCode, UserMessageCount data) {
            achiCount.SetActive(data.countAchi > 0 ? true : false);
            achiCount.GetComponentInChildren<Text>(true).text = data.countAchi.ToString();

            dailyCount.SetActive(data.countTask > 0 ? true : false);
            dailyCount.GetComponentInChildren<Text>(true).text = data.countTask.ToString();

            consCount.SetActive(data.countCons > 0 ? true : false);
            consCount.GetComponentInChildren<Text>(true).text = data.countCons.ToString();

			messageCount.SetActive(data.countMsg > 0 ? true : false);
    }
    #endregion

        #region WarpObserver API Functions
    /// <summary>
    /// Jackpot push for a slot room. The matching cell's text is parsed after its "." separators
    /// are removed, then counted up to the new value over about 50 frames. For example, from 10.000
    /// to 10500 the step is 500/50 = 10. A drop gives a negative step, which CountUpToTarget raises
    /// to 1, so its loop ends at once and the new value is written directly.
    /// </summary>
    void onActionsInLobbyDone(SlotJacpot data) {
        if (listSlot == null && listSlotId == null)
        {
        	return;
        }
	        for(int i = 0; i < listSlotId.Length; i++){
	            if (data.roomId == listSlotId[i]){
	                int startScore = Convert.ToInt32(listSlot[i].GetComponentInChildren<Text>().text.Replace(".",""));
	                int endScore = data.jackpot;
	                StartCoroutine(CountUpToTarget(startScore, endScore, listSlot[i].GetComponentInChildren<Text>(), Convert.ToInt32((endScore - startScore)/50f)));
	            }
	        }
    }

    void onNewHeadLine(SystemMessage data) {
        Global._G.piorityHeadline.Add(data);	
    }
	#endregion
	#endregion

	#region Ultility Functions

	void ChangeContentPopup(Text _Text, string content) {
		_Text.text = content;
	}

	/// <summary>
	/// Delayed variant of OnGotoScene. It waits 0.1 seconds, clears the handlers and loads the
	/// scene, without hiding the groups or resetting instance and goChosser.
	/// </summary>
	IEnumerator OnChangeScene(string _sceneName) {
		yield return new WaitForSeconds(0.1f);
		removeListener();
		SceneManager.LoadScene(_sceneName);
	}

	/// <summary>
	/// Leaves this screen. It clears instance, sets goChosser to false, starts the hide animations
	/// on both groups and removes the handlers before loading the scene.
	/// </summary>
	void OnGotoScene(string _sceneName) {
        instance = null;
        Global._G.goChosser = false;
		botGroup.GetComponent<Animator> ().SetBool ("isHidden", true);
		hudGroup.GetComponent<Animator> ().SetBool ("isHidden", true);
        removeListener();
		SceneManager.LoadScene (_sceneName);
	}
    #endregion
    #region OnTouch Functions
    /// <summary>
    /// Steps back one layer according to groupDisplay. At 0 it asks to sign out; confirming sends
    /// signOut, clears the per-login message state and stored login keys, and loads the login
    /// scene. At 0.5 it rebuilds the main list. At 1 it sends leaveLobby and rebuilds the main list
    /// at once, without waiting for the reply.
    /// </summary>
    void OnBack() {
        if (groupDisplay == 0) {
            UIHelper.ShowPopup("Đăng xuất", "Bạn muốn đăng xuất?", "Từ chối", null, "Đồng ý", delegate {
                TemplateWarpRequestBuilder.signOut();
                Global._G.isDisplayOnce = false;
                Global._G.systemHeadline = null;
                PlayerPrefs.DeleteKey("userFBId");
                PlayerPrefs.DeleteKey("fbAccessToken");
                PlayerPrefs.Save();
                OnGotoScene(Global._G.login);
            }, "", null);
        } else if (groupDisplay == 0.5) {
            InitZone();
        } else if (groupDisplay == 1) {
            lobbyRequest _request;
            _request = new lobbyRequest();
            _request.lobbyId = Global._G.lobbyId;
            TemplateWarpRequestBuilder.leaveLobby(_request);
			// trở về là loại lobby chơi
            InitZone();
            listRoomGroup.SetActive (false);
        }
    }
    #endregion

    #region Public Functions
    /// <summary>
    /// Only names in availableGame send getSubGame. The reply goes to onSubGameDone, which joins
    /// currentLobby.
    /// </summary>
    void OnGameTouch(Game _game) {
        if (Array.IndexOf(availableGame, _game.name) != -1)
        {
            gameRequest _request;
            _request = new gameRequest();
            _request.gameId = _game.id;
            Global._G.gameId = _request.gameId;
            TemplateWarpRequestBuilder.getSubGame(_request);
        }
        else
        {
            UIHelper.Toast("Chức năng này sẽ được mở trong thời gian sớm nhất!", -130);
        }
    }

    /// <summary>
    /// Entry point for picking a lobby. If a lobby was picked before and Global._G.gameId differs
    /// from the new lobby's game, the old game is unsubscribed first, and onUnsubGameDone then
    /// subscribes to the new one. Otherwise it subscribes directly. Replies run later from Update,
    /// so currentLobby is set before any handler reads it.
    /// </summary>
    void OnLobbyTouch(Lobby _lobby) {
        UIHelper.ShowLoading(true);
        if(Array.IndexOf(availableLobby,_lobby.name) != -1) {
            if (currentLobby != null && Global._G.gameId != _lobby.gameId) {
                gameRequest _request;
                _request = new gameRequest();
                _request.gameId = Global._G.gameId;
                TemplateWarpRequestBuilder.getUnsubGame(_request);
                currentLobby = _lobby;
            } else {
                currentLobby = _lobby;
                gameRequest _request;
                _request = new gameRequest();
				_request.gameId = _lobby.gameId;
				Global._G.gameId = _request.gameId;
                TemplateWarpRequestBuilder.getSubGame(_request);
            }     
        } else {
            UIHelper.Toast("Chức năng này sẽ được mở trong thời gian sớm nhất!", -130);
        }
    }

    /// <summary>
    /// Asks the server for a room at the given bet. Type 1 is gold and 0 is chip, as in the bet and
    /// table lists. The reply goes to onJoinRoomDone.
    /// </summary>
    void OnRoomTouch(int _roomValue, int _roomType) {
        UIHelper.ShowLoading(true);
        joinRoomRequest _request;
        _request = new joinRoomRequest();
        _request.bet = _roomValue;
        _request.type = _roomType;
        TemplateWarpRequestBuilder.joinRoom(_request);
    }

    /// <summary>
    /// Switches between the gold tab (1) and the chip tab (any other value) and records the choice
    /// in is_typeOfTable. It also sets the alpha of the second Image found under each tab button: 0
    /// on the chosen tab and 255 on the other.
    /// </summary>
    void OnBetTouch(int _group) {
        Image gold = btnGoldBet.GetComponentsInChildren<Image>()[1];
        Image chip = btnChipBet.GetComponentsInChildren<Image>()[1];
        Color _blackGold = gold.color;
        Color _blackChip = chip.color;

        if (_group == 1) {
			is_typeOfTable = 1;
            chipBetGroup.SetActive(false);
            goldBetGroup.SetActive(true);
            _blackGold.a = 0;
            _blackChip.a = 255;
        } else {
			is_typeOfTable = 0;
            chipBetGroup.SetActive(true);
            goldBetGroup.SetActive(false);
            _blackGold.a = 255;
            _blackChip.a = 0;
        }

        gold.color = _blackGold;
        chip.color = _blackChip;
    }

	/// <summary>
	/// Cashout opens only in "VN" and only after timeLogin reaches 2. Otherwise a notice popup is
	/// shown instead.
	/// </summary>
	void OnCashout() {
		if (Global._G.location != "VN" || Global._G.timeLogin < 2) {
			UIHelper.ShowPopup ("THÔNG BÁO", "Vui lòng vào chơi game và quay lại sau để sử dụng chức năng!", string.Empty, null, string.Empty, null, string.Empty, null);
		} else {
			if (!_popup_cashout) {
				_popup_cashout = Instantiate (popup_cashout);
				_popup_cashout.transform.SetParent (Canvas.transform, false);
			}
			_popup_cashout.OnShow ();
		}
	}

    /// <summary>
    /// Achievement and daily quest share one dialog instance. Global._G.IS_ACHIEVEMENT, set before
    /// OnShow, tells the dialog which content to show.
    /// </summary>
    void OnAchievement()
    {
		Global._G.IS_ACHIEVEMENT = true;
    	RootUserInfo _data = new RootUserInfo ();
		_data.user = Global._G.user;
		{
			if (!achievementDialog) {
				achievementDialog = Instantiate (popupAchievement);
				achievementDialog.transform.SetParent (Canvas.transform, false);
			}
			achievementDialog.OnShow ();
		}
	}

    void OnDailyQuest()
    {
		Global._G.IS_ACHIEVEMENT = false;
		RootUserInfo _data = new RootUserInfo ();
		_data.user = Global._G.user;
		{
			if (!achievementDialog) {
				achievementDialog = Instantiate (popupAchievement);
				achievementDialog.transform.SetParent (Canvas.transform, false);
			}
			achievementDialog.OnShow ();
		}
	}

    /// <summary>
    /// Opens only after onGetPromotionConfigureDone has filled both counters. Otherwise a toast
    /// asks the player to restart.
    /// </summary>
    void OnDailyLogin()
    {
        if(Global._G.days_login != null && Global._G.consecutive_days_login != null)
        {
				if (!_popup_dailylogin) {
					_popup_dailylogin = Instantiate (popup_dailylogin);
					_popup_dailylogin.transform.SetParent (Canvas.transform, false);

				}
				_popup_dailylogin.OnShow ();
        } else
        {
            UIHelper.Toast("Vui lòng khởi động lại game để làm mới dữ liệu", -130);
        }
        
    }

    void OnRanking() {
        OnGotoScene("topUser");
    }

	void OnFriend() {
		if (!_popup_friend) {
			_popup_friend = Instantiate (popup_friend);
			_popup_friend.transform.SetParent (Canvas.transform, false);
		}
		_popup_friend.OnShow();
	}

	void OnMessage() {
		messDialog.SetActive (true);
	}

	/// <summary>
	/// Same gate as OnCashout. It is also wired to the gold and chip balance buttons.
	/// </summary>
	public void OnTopUp() {
		if (Global._G.location != "VN" || Global._G.timeLogin < 2) {
			UIHelper.ShowPopup ("THÔNG BÁO", "Vui lòng vào chơi game và quay lại sau để sử dụng chức năng!", string.Empty, null, string.Empty, null, string.Empty, null);
		} else {
			if (!_popup_topup) {
				_popup_topup = Instantiate (popup_topup);
				_popup_topup.transform.SetParent (Canvas.transform, false);
			}
			_popup_topup.OnShow ();
		}
	}

	/// <summary>
	/// Player info is passed to the popup only when the popup is first created. Later calls show
	/// the existing instance with the data it received then.
	/// </summary>
	public void OnUserCP() {
		RootUserInfo _data = new RootUserInfo ();
		_data.user = Global._G.user;
		{
			if (!_popup_info) {
				_popup_info = Instantiate (popup_info);
				_popup_info.transform.SetParent (Canvas.transform, false);
				_popup_info.displayInfo (_data);
				_popup_info.displayType(false, false);
			}
			_popup_info.OnShow (0);      
		}

	}

	/// <summary>
	/// The toggles are refreshed from PlayerPrefs each time the panel opens.
	/// </summary>
	void OnSetting() {
		settingGroup.SetActive (true);
		initSetting ();
	}

	void OnHideSetting() {
		settingGroup.SetActive (false);
	}
	
	void OnAnnouce(){
		if (!_popup_annouce) {
			_popup_annouce = Instantiate (popup_annouce);
			_popup_annouce.transform.SetParent (Canvas.transform, false);
		}
		_popup_annouce.OnShow();
	}

	void OnConfig() {
		popup_setting.Show();
	}

	void OnFeedback() {
		popup_feedback.Show();
	}

    void OnMessAgainController() {
        settingController(btnShowMessAgain, "display");
    }

    void OnSoundController() {
        settingController(btnSounds, "sound");
    }

    /// <summary>
    /// Flips a two-child toggle button, where child 0 is the "on" look and child 1 the "off" look.
    /// The new state is saved as 1 (on) or 0 (off) under keyPref and flushed with PlayerPrefs.Save.
    /// </summary>
    void settingController(Button settingOption, string keyPref) {

        GameObject _enable = settingOption.transform.GetChild(0).gameObject;
        Animator _animator1 = _enable.GetComponent<Animator>();

        GameObject _disable = settingOption.transform.GetChild(1).gameObject;
        Animator _animator2 = _disable.GetComponent<Animator>();

        int _result = 0;
		if (_enable.activeSelf) {
			Debug.Log ("===================:DUMPING " );
			_enable.SetActive (false);
			_disable.SetActive (true);
			_result = 0;
		} else {
			Debug.Log ("===================:DUMPING 1" );
			_enable.SetActive (true);
			_disable.SetActive (false);
			_result = 1;
        }
        PlayerPrefs.SetInt(keyPref, _result);
        PlayerPrefs.Save();
    }
    
	/// <summary>
	/// Shows the saved "sound" and "display" settings, both on (1) by default, using the same child
	/// 0 on / child 1 off layout as settingController.
	/// </summary>
	void initSetting() {
		bool active_sound = PlayerPrefs.GetInt ("sound", 1) == 1 ? true : false;
		bool active_display = PlayerPrefs.GetInt ("display", 1) == 1 ? true : false;

	    GameObject sound = btnSounds.transform.GetChild(0).gameObject;
        Animator sound_anima = sound.GetComponent<Animator>();

        GameObject mute = btnSounds.transform.GetChild(1).gameObject;
        Animator mute_anima = mute.GetComponent<Animator>();

        if (active_sound) {
            sound.SetActive(true);
            mute.SetActive(false);
        } else {
            sound.SetActive(false);
            mute.SetActive(true);
        }

	    GameObject Ndisplay = btnShowMessAgain.transform.GetChild(0).gameObject;
        Animator N_anima = Ndisplay.GetComponent<Animator>();

        GameObject display = btnShowMessAgain.transform.GetChild(1).gameObject;
        Animator _anima = display.GetComponent<Animator>();

		if (active_display) {
			Ndisplay.SetActive(true);
			display.SetActive(false);
		} else {
			Ndisplay.SetActive(false);
			display.SetActive(true);
		}
	}

	/// <summary>
	/// Builds the main lobby list and sets groupDisplay to 0.
	/// </summary>
	void InitZone() {    
        groupDisplay = 0;
        lobbyGroup.SetActive(true);
        roomGroup.SetActive(false);
		// lobbiesOrder is read from PlayerPrefs as JSON, and its entries are counted by indexing
		// until an index returns null. For example, a stored array of two entries gives order 2.
		// An empty string leaves order at 0.
		Global._G.lobbiesOrder = PlayerPrefs.GetString ("lobbiesOrder", string.Empty);
		JSONObject jsonOrder = new JSONObject(Global._G.lobbiesOrder);
		int order = 0;
		if (!string.IsNullOrEmpty(Global._G.lobbiesOrder)) {
			while (true) {
				if (jsonOrder [order] != null) {
					order++;
				} else {
					break;
				}
			}
		}

		List<Lobby> filterData = new List<Lobby>();

		Global._G.listLobby.lobbies = Global._G.listLobby.lobbies.OrderBy (x => x.order).ToList ();
		foreach (Lobby _l in Global._G.listLobby.lobbies) {
			// Only names in availableDisplayLobby are considered. The list was just sorted by the
			// server's order field, and that sorted list is written back into Global._G.
			if (Array.IndexOf (availableDisplayLobby, _l.name) != -1) {
				// lượt update
				if (order > 0) {
					// Lobbies whose id appears as a zoneId in the stored order get their level and
					// win reset to 0. This changes the shared Lobby objects in
					// Global._G.listLobby, not copies.
					for (int i = 0; i < order; i++) {
						if (_l.id == Convert.ToInt32(jsonOrder [i] ["zoneId"].ToString())) {
							_l.level = 0;
							_l.win = 0;
						}
					}
				}

				// thứ tự ưu tiên
				if (_l.name == ("TLMNDL")) {
					_l.level = 20;
				} else if (_l.name == ("SLOT")) {
					_l.level = 19;
				} else if (_l.name == ("MAUBINH")) {
					_l.level = 18;
				} else if (_l.name == ("XOCDIA")) {
					_l.level = 17;
				} else if (_l.name == ("PHOM")) {
					_l.level = 16;
				} else if (_l.name == ("BAUCUA")) {
					_l.level = 15;
				} else if (_l.name == ("SAM")) {
					_l.level = 14;
				} else if (_l.name == ("BACAY")) {
					_l.level = 13;
				} else if (_l.name == ("LIENG")) {
					_l.level = 12;
				} else if (_l.name == ("BACAY_GA")) {
					_l.level = 11;
				}

				// A lobby still at level 0 stays off the list. The ten names above always get a
				// fixed level, from 20 (TLMNDL) down to 11 (BACAY_GA), which overrides the reset.
				// Other displayable names, such as the _SOLO lobbies, keep whatever level they
				// already had.
				if (_l.level != 0) {
					filterData.Add (_l);
				}
			}
		}

		// Higher level comes first, and ties go to the lower win: TLMNDL (20) is first and SLOT
		// (19) second.
		filterData = filterData.OrderByDescending (x => x.level).ThenBy(x => x.win).ToList();

		int length = filterData.Count;
		int j = 0;
        // Old cells are destroyed before the array is rebuilt. Destroy takes effect at the end of
        // the frame.
        if (listLobby != null && listLobby.Length > 0) {
            foreach(Transform child in lobbyContent.transform){
                Destroy(child.gameObject);
            }
            listLobby = null;
        }
        listLobby = new Button[length];
        foreach (Lobby _l in filterData)
        {
			Lobby _tempLobby = _l;
			listLobby[j] = Instantiate(lobbyCell);
            listLobby[j].onClick.AddListener(() =>
            {
                // A tap goes through initializeZone, which decides between the classic/solo picker
                // and entering the lobby directly.
                initializeZone(_tempLobby, filterData);
            });
			UIHelper.Log (_l.id + " " + _l.name + " " + _l.level + " " + _l.win);
            listLobby[j].transform.SetParent(lobbyContent.transform, false);
			// Icons are looked up with the key "icon_lobby_" followed by the lobby id.
			listLobby [j].image.sprite = ImageSheet.instance.slotDics ["icon_lobby_" + _l.id];
			j++;
		}
        // GetComponentInChildren checks the object itself first, so this is lobbyContent's own
        // RectTransform, and its world x position is set to 100.
        RectTransform rt = lobbyContent.GetComponentInChildren<RectTransform> ();
		{
			Vector2 aMin = rt.anchorMin;
	        Vector2 aMax = rt.anchorMax;
	        Vector3 _pos = rt.position;
	        _pos.x = 100f;
	        rt.position = _pos;
	    }
    }

	/// <summary>
	/// Builds the classic/solo picker from every lobby whose name contains lobbyName, in server
	/// order; for example, "SAM" matches both SAM and SAM_SOLO. Exactly two buttons are made from
	/// the first two matches, so at least two matches are required. The matches are also stored in
	/// Global._G.subListLobby for onSelectGameMode.
	/// </summary>
	void InitSubZone(List<Lobby> lobby, string lobbyName) {
        groupDisplay = 0.5;
        lobbyGroup.SetActive(true);
        roomGroup.SetActive(false);

		List<Lobby> filterData = new List<Lobby>();

		Global._G.listLobby.lobbies = Global._G.listLobby.lobbies.OrderBy (x => x.order).ToList ();
		foreach (Lobby _l in Global._G.listLobby.lobbies) {
			if (_l.name.Contains(lobbyName)) {
				filterData.Add (_l);
			}
		}
        foreach(Transform child in lobbyContent.transform){
            Destroy(child.gameObject);
        }

		listLobby = new Button[2];
		Global._G.subListLobby = filterData;
        for (int i = 0; i < 2; i++) {
            Lobby _tempLobby = filterData [i];
            listLobby[i] = Instantiate(lobbyCell);
            listLobby[i].onClick.AddListener(() =>
            {
                OnLobbyTouch(_tempLobby);
            });
            listLobby[i].transform.SetParent(lobbyContent.transform, false);
			listLobby [i].image.sprite = ImageSheet.instance.gameDics ["icon_lobby_" + _tempLobby.id];
        }
    }

    /// <summary>
    /// Picks from the list stored by InitSubZone or initZoneForGame2Mode: index 0 with GAME_MODE 1
    /// for classic, or index 1 with GAME_MODE 2 for solo.
    /// </summary>
    public void onSelectGameMode(bool isSoloMode)
    {
        if (!isSoloMode)
        {
            Global._G.GAME_MODE = 1;
            OnLobbyTouch(Global._G.subListLobby[0]);
        }
        else
        {
            Global._G.GAME_MODE = 2;
            OnLobbyTouch(Global._G.subListLobby[1]);
        }
    }

	/// <summary>
	/// Stores the type in typeRoom before sending, so InitRoomNew files the reply under the
	/// matching tab. Type 1 is gold and 0 is chip.
	/// </summary>
	public void listRoomRequestNew(int id, int type)
    {
		typeRoom = type;
		listRoomGroup.SetActive(true);
		listRoom _request;
        _request = new listRoom();
        _request.lobbyId = id;
		_request.type = type;
        TemplateWarpRequestBuilder.listRoom(_request);
		CardUINew.ins.showLoading ();
    }

    public void btnTableGold()
    {
        listRoomRequestNew(Global._G.lobbyId, 1);
    }

    public void btnTableChip()
    {
        listRoomRequestNew(Global._G.lobbyId, 0);
    }

    /// <summary>
    /// Rebuilds the table list for typeRoom. The previous container of that type is destroyed and
    /// CardUINew's matching list cleared. A new container is cloned from parrentIns and set as the
    /// ScrollRect content, and the tab sprites follow the type. Each room becomes a tableCell
    /// carrying its id, bet, seat counts, lock flag and started flag.
    /// </summary>
    public void InitRoomNew(listRooms data){

        gameName.text = GameName.gameDictionary[Global._G.lobbyName];

        if (typeRoom == 0)
        {
            if(parrentChipSave != null)
            {
                Destroy(parrentChipSave);
                CardUINew.ins.tableChip.Clear();
            }
            parrentChipSave = Instantiate(parrentIns);
            parrentChipSave.transform.SetParent(parrentGroupChip.transform, false);
            parrentChipSave.GetComponent<RectTransform>().localPosition = Vector3.zero;
            parrentGroupChip.GetComponent<ScrollRect>().content = parrentChipSave.gameObject.GetComponent<RectTransform>();
            parrentGroupChip.SetActive(true);
            parrentGroupGold.SetActive(false);
            btnGoldNew.image.sprite = imgDisable;
            btnChipNew.image.sprite = imgEnable;
        } else
        {
            if (parrentGoldSave != null)
            {
                Destroy(parrentGoldSave);
                CardUINew.ins.tableGold.Clear();
            }
            parrentGoldSave = Instantiate(parrentIns);
            parrentGoldSave.transform.SetParent(parrentGroupGold.transform, false);
            parrentGoldSave.GetComponent<RectTransform>().localPosition = Vector3.zero;
            parrentGroupGold.GetComponent<ScrollRect>().content = parrentGoldSave.gameObject.GetComponent<RectTransform>();
            parrentGroupChip.SetActive(false);
            parrentGroupGold.SetActive(true);
            btnGoldNew.image.sprite = imgEnable;
            btnChipNew.image.sprite = imgDisable;
        }

        foreach(var room in data.rooms)
        {
            tableCell cell = Instantiate(tableCell);
            if(typeRoom == 0)
            {
                cell.gameObject.transform.SetParent(parrentChipSave.transform, false);
                CardUINew.ins.tableChip.Add(cell);
            } else
            {
                cell.gameObject.transform.SetParent(parrentGoldSave.transform, false);
                CardUINew.ins.tableGold.Add(cell);
            }
                
            cell.roomId = room.id;
            cell.bet = room.bet;
            cell.maxPlayer = room.max_player;
            cell.numPlayer = room.curr_num_of_player;
            cell.isLocked = room.locked;
            cell.started = room.started;
        }
		CardUINew.ins.hideLoading ();
		CardUINew.ins.arrangementDefault();
    }

	/// <summary>
	/// Builds the gold and chip bet lists from data.listBet and requests the top list for the
	/// lobby. The first tab shown comes from the last room's chipType when there is one, otherwise
	/// gold; currentRoom is then cleared.
	/// </summary>
	void InitRoom(RootRoom data) {
        gameName.text = GameName.gameDictionary[Global._G.lobbyName];
		{
			getTopRequest _request;
			_request = new getTopRequest ();
			_request.zone_id = Global._G.lobbyId;
			TemplateWarpRequestBuilder.getTopLevelByGame (_request);
		}
		if (Global._G.currentRoom != null) {
			OnBetTouch (Global._G.currentRoom.room.chipType);
			Global._G.currentRoom = null;
		} else {
			OnBetTouch (1);
		}
        if (listBetGold != null && listBetGold.Length > 0) {
            foreach(Transform child in goldBetGroup.transform){
                Destroy(child.gameObject);
            }
            listBetGold = null;
        }
        int length = data.listBet.gold.Count;
        int j = 0;
        listBetGold = new Button[length];
        foreach (int _bet in data.listBet.gold)
        {
			int _tempValue = _bet;
            listBetGold[j] = Instantiate(betCell);
            // Only bets that also appear in listBetAvailable get the tint and a click handler. The
            // other bets are shown but do nothing when tapped.
            if (data.listBetAvailable.gold.Contains(_bet))
            {
                Color _white = listBetGold[j].GetComponent<Image>().color;
                _white.g = 193f;
                _white.b = 193f;
                listBetGold[j].GetComponent<Image>().color = _white;
                listBetGold[j].onClick.AddListener(delegate { OnRoomTouch(_tempValue, 1); });
            }
            string betText = string.Empty;
            // Bets under 10000 are shown as plain digits (5000 shows as "5000"). Larger bets go
            // through Ultility.FormatNumber.
            if (_bet < 10000) {
                betText = _bet.ToString();
            } else {
                betText = Ultility.FormatNumber(_bet);
            }
            listBetGold[j].GetComponentInChildren<Text>().text = betText;
            listBetGold[j].transform.SetParent(goldBetGroup.transform, false);
            j++;
        }
        if (listBetChip != null && listBetChip.Length > 0) {
            foreach(Transform child in chipBetGroup.transform){
                Destroy(child.gameObject);
            }
            listBetChip = null;
        }
        length = data.listBet.koin.Count;
        j = 0;
        listBetChip = new Button[length];
        foreach (int _bet in data.listBet.koin)
        {
			int _tempValue = _bet;
            listBetChip[j] = Instantiate(betCell);
            if (data.listBetAvailable.koin.Contains(_bet))
            {
                Color _white = listBetChip[j].GetComponent<Image>().color;
                _white.g = 193f;
                _white.b = 193f;
                listBetChip[j].GetComponent<Image>().color = _white;
                listBetChip[j].onClick.AddListener(delegate { OnRoomTouch(_tempValue,0); });
            }
            string betText = string.Empty;
            if (_bet < 10000) {
                betText = _bet.ToString();
            } else {
                betText = Ultility.FormatNumber(_bet);
            }
            listBetChip[j].GetComponentInChildren<Text>().text = betText;
            listBetChip[j].transform.SetParent(chipBetGroup.transform, false);
            j++;
        }
	}

    /// <summary>
    /// Builds one cell per slot room. Each cell shows the room's funds and, when tapped, joins the
    /// room with type 1 at its bet.
    /// </summary>
    void InitRoomsSlot(RootRoomSlot _data)
    {
        List<RoomSlot> rooms = _data.rooms;

		// The content width is kept at one cell width times the number of cells. A rebuild first
		// divides by the old count and then multiplies by the new one: for example, 900 wide with
		// 3 cells gives 300, and 1200 for 4 rooms.
		if (listSlot != null && listSlot.Length > 0) {
			foreach(Transform child in slotContent.transform){
				Destroy(child.gameObject);
			}

			RectTransform rt = (slotContent.GetComponent (typeof(RectTransform)) as RectTransform);
			rt.sizeDelta = new Vector2(rt.sizeDelta.x/listSlot.Length, rt.sizeDelta.y);
			listSlot = null;
			listSlotId = null;
		}
		int length = rooms.Count;
		int j = 0;
		listSlot = new Button[length];
		listSlotId = new int[length];

        RectTransform rt1 = (slotContent.GetComponent(typeof(RectTransform)) as RectTransform);
		rt1.sizeDelta = new Vector2(rt1.sizeDelta.x * rooms.Count, rt1.sizeDelta.y);

        foreach (RoomSlot room in rooms)
        {
			listSlot[j] = Instantiate(slotCell);
			listSlotId[j] = room.id;
			Text gold = listSlot[j].GetComponentInChildren<Text>();
			int roomValue = room.bet;
			gold.text = Ultility.CoinToStringNoMark (room.funds);
			listSlot[j].transform.SetParent(slotContent.transform, false);
			listSlot [j].image.sprite = ImageSheet.instance.slotDics ["icon_slot_" + room.id];
			listSlot[j].onClick.AddListener(() =>
            {
                OnRoomTouch(roomValue,1);
            });
            j++;
        }
    }

    /// <summary>
    /// Adds one step per frame. The last step can pass the target (9995 + 10 = 10005), so the exact
    /// target is written at the end.
    /// </summary>
    IEnumerator CountUpToTarget(int currentDisplayScore, int targetScore, Text displayText, int CountUpValue)
    {
        if(CountUpValue < 1)
        {
            CountUpValue = 1;
        }
        while(currentDisplayScore < targetScore)
        {
            currentDisplayScore += CountUpValue;
            if (displayText != null)
            {
            	displayText.text = Ultility.CoinToStringNoMark(currentDisplayScore);
            }
            yield return null;
        }
        displayText.text = Ultility.CoinToStringNoMark(targetScore);
    }

    public void SetChat(RootChatData data)
    {
        chatViewHelper.FillData(data, true);
    }

    /// <summary>
    /// Reopens the lobby the player came back from. SLOT asks for its rooms and subscribes again.
    /// For XOCDIA and BAUCUA, groupDisplay is already 1, so OnBack leaves the lobby and shows the
    /// main list. Any other lobby opens the gold table list.
    /// </summary>
    public void goRoom() {
        groupDisplay = 1;
        lobbyGroup.SetActive(false);
		roomGroup.SetActive(true);
        if (Global._G.lobbyName == "SLOT") {
            roomGroupIn.SetActive(false);
            slotGroup.SetActive(true);
            lobbyRequest _request;
            _request = new lobbyRequest();
            _request.lobbyId = Global._G.lobbyId;
            TemplateWarpRequestBuilder.getRooms(_request);

            lobbyRequest subscribeRequest;
            subscribeRequest = new lobbyRequest();
            subscribeRequest.lobbyId = Global._G.lobbyId;
            TemplateWarpRequestBuilder.subscribeLobby(subscribeRequest);
        }
        else {
            roomGroupIn.SetActive(true);
            slotGroup.SetActive(false);
			if (Global._G.lobbyName == "XOCDIA" || Global._G.lobbyName == "BAUCUA")
				{
					UnityEngine.Debug.Log("********GO ROOM********");
					OnBack();
				}
				else
				{
					casinoGame.SetActive (false);
					listRoomRequestNew (Global._G.lobbyId, 1);
				}
		}
    }

    public void ShowGiftCodePopup(){
        if (!_popup_giftcode) {
			_popup_giftcode = Instantiate (popup_giftcode);
			_popup_giftcode.transform.SetParent (Canvas.transform, false);
		}
		_popup_giftcode.OnShow();
    }

    #region Game Mode Switching
    /// <summary>
    /// Runs only in development mode. GAME_MODE 1 turns classic on, 2 turns solo on, and any other
    /// value disables both toggles.
    /// </summary>
    void resetGameModeToggle()
    {
        if (!Global.DEVELOPMENT_MODE) return;

        if (Global._G.GAME_MODE == 1)
        {
            classicToggle.isOn = true;
        }
        else if (Global._G.GAME_MODE == 2)
        {
            classicToggle.isOn = false;
            soloToggle.isOn = true;
        }
        else
        {
            gameModeHandler(false);
        }
    }

    /// <summary>
    /// Development-mode path. It collects the lobbies whose name contains gameType into
    /// Global._G.subListLobby, clears lobbyOBJ's children and enters the first match; switching
    /// later goes through onSelectGameMode. At least one match is required.
    /// </summary>
    void initZoneForGame2Mode(string gameType, GameObject lobbyOBJ)
    {
        List<Lobby> filterData = new List<Lobby>();

        Global._G.listLobby.lobbies = Global._G.listLobby.lobbies.OrderBy(x => x.order).ToList();
        foreach (Lobby _l in Global._G.listLobby.lobbies)
        {
            if (_l.name.Contains(gameType))
            {
                filterData.Add(_l);
            }
        }
        foreach (Transform child in lobbyOBJ.transform)
        {
            Destroy(child.gameObject);
        }
        Global._G.subListLobby = filterData;
        OnLobbyTouch(filterData[0]);
    }

    /// <summary>
    /// Games with a solo lobby get full colour and working toggles. For any other game, the text
    /// and background alpha drop to 70 and 100 and both toggles stop responding.
    /// </summary>
    void gameModeHandler(bool enableSoloMode)
    {
        if (enableSoloMode)
        {
            txtSoloToggle.color = new Color32(255, 255, 255, 255);
            bgSoloToggle.color = new Color32(255, 255, 255, 255);
            tickSoloToggle.enabled = true;
            soloToggle.enabled = true;
            classicToggle.enabled = true;
        }
        else
        {
            txtSoloToggle.color = new Color32(255, 255, 255, 70);
            bgSoloToggle.color = new Color32(255, 255, 255, 100);
            tickSoloToggle.enabled = false;

            soloToggle.enabled = false;
            classicToggle.enabled = false;
        }
    }

    /// <summary>
    /// Handles a tap on the main list and resets GAME_MODE to 0. TLMNDL, SAM and PHOM have classic
    /// and solo lobbies: in development mode the first match is entered with the toggles enabled,
    /// otherwise InitSubZone shows the two-button picker. Every other lobby is entered directly.
    /// </summary>
    void initializeZone(Lobby lobby, List<Lobby> filterData)
    {

        Global._G.GAME_MODE = 0;
        if (Global.DEVELOPMENT_MODE)
        {
            if (lobby.name == ("TLMNDL"))
            {
                initZoneForGame2Mode("TLMNDL", lobbyContent);
                gameModeHandler(true);

            }
            else if (lobby.name == "SAM")
            {
                initZoneForGame2Mode("SAM", lobbyContent);
                gameModeHandler(true);
            }
            else if (lobby.name == "PHOM")
            {
                initZoneForGame2Mode("PHOM", lobbyContent);
                gameModeHandler(true);
            }
            else
            {
                gameName.text = "SLOT";
                OnLobbyTouch(lobby);
                gameModeHandler(false);
            }
        }
        else
        {
            Global._G.GAME_MODE = 0;
            if (lobby.name == ("TLMNDL"))
            {
                InitSubZone(filterData, "TLMNDL");

            }
            else if (lobby.name == "SAM")
            {
                InitSubZone(filterData, "SAM");
            }
            else if (lobby.name == "PHOM")
            {
                InitSubZone(filterData, "PHOM");
            }
            else
            {
                OnLobbyTouch(lobby);
            }
        }
    }
    #endregion

    /// <summary>
    /// Spawns inviteMessage under this object's parent at scale 1, then stretches it over that
    /// parent by zeroing its position and both offsets.
    /// </summary>
    public void instanceMessage(){
        GameObject _mess = Instantiate(inviteMessage);
        _mess.transform.parent = this.transform.parent;
        _mess.GetComponent<RectTransform>().localScale = new Vector3(1, 1, 1);
        _mess.GetComponent<RectTransform>().localPosition = Vector3.zero;
        _mess.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        _mess.GetComponent<RectTransform>().offsetMin = Vector2.zero;
    }

	/// <summary>
	/// Joins with bet 0 using the table type of the last list request.
	/// </summary>
	public void quickPlay(){
		OnRoomTouch (0, typeRoom);
    }
    
    public void createTable(){
        createTablePopup.SetActive(true);
    }
	#endregion
}
