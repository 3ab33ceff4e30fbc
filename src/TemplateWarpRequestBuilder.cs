/*
 * Builds the game server's requests and sends them through TemplateWarpClient.Send. Each request
 * object is serialized with ZenMessagePack (JSON text packed as one MessagePack string) and goes
 * under the request type whose reply TemplateWarpClient routes to the matching callback; the
 * type's name is the request's timeout key. Requests without data send {"z":""}.
 *
 * Login reaches the server however the connection stands: when the channel is connected it is sent
 * at once; otherwise it waits while the client is CONNECTING (TemplateWarpClient.Update then calls
 * WarpChannel.socket_connect each frame) and WarpChannel sends it through onLogin once the socket
 * is up. A connection that is not up within recieveTimeOut, or a login that gets no reply within
 * it, ends as onLoginDone(NOT_CONNECTED).
 */
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// The only state kept between calls is pendingLogin, which login, onLogin, WaitForConnection and
/// signOut all read or clear.
/// </summary>
public static class TemplateWarpRequestBuilder
{
    /// <summary>
    /// The login frame waiting for the socket. login sets it while CONNECTING; onLogin, a timeout,
    /// signOut or a direct login clear it. Its identity also tells each timeout coroutine whether
    /// its own login is still the one waiting.
    /// </summary>
    private static MemoryStream pendingLogin;

    /// <summary>
    /// Read on every use rather than cached, so requests follow whichever TemplateWarpClient
    /// instance is current and a missing one shows as null.
    /// </summary>
    private static TemplateWarpClient _wc
    {
        get { return TemplateWarpClient._wc; }
    }

    /// <summary>
    /// Calls passing a bare null end up in this overload, because T cannot be inferred from null;
    /// that null stream reaches TemplateWarpClient.Send unchanged.
    /// </summary>
    private static void Send(WarpRequestTypeCode requestType, MemoryStream data)
    {
        if (_wc == null)
        {
            // The request is dropped, not queued: nothing retries it once a client exists.
            UIHelper.Log("TemplateWarpRequestBuilder: no TemplateWarpClient for " + requestType, true);
            return;
        }
        _wc.Send(requestType, data);
    }

    /// <summary>
    /// Serializes the object first, then goes through the null-client check of the stream overload.
    /// </summary>
    private static void Send<T>(WarpRequestTypeCode requestType, T request)
    {
        Send(requestType, ZenMessagePack.SerializeObject(request));
    }

    #region Connection
    /// <summary>
    /// Builds the login map by hand instead of serializing loginRequest, so exactly these ten keys
    /// are sent; loginType comes from the caller, not from the request.
    /// </summary>
    public static void login(loginRequest request, int loginType)
    {
        // Without a client there is no state to set and no coroutine host, so the login is dropped
        // silently and onLoginDone is not called.
        if (_wc == null)
        {
            return;
        }
        ZenDictionary data = new ZenDictionary();
        // Null strings become empty, so every key is present in the map.
        data.Add("username", request.username ?? string.Empty);
        data.Add("password", request.password ?? string.Empty);
        data.Add("fbId", request.fbId ?? string.Empty);
        data.Add("fbToken", request.fbToken ?? string.Empty);
        data.Add("loginType", loginType);
        // These five values come from Global._G; any still null at login time go out as empty
        // strings.
        data.Add("deviceId", Global._G.deviceId ?? string.Empty);
        data.Add("clientVersion", Global._G.clientVersion ?? string.Empty);
        data.Add("platform", Global._G.platform ?? string.Empty);
        data.Add("model", Global._G.model ?? string.Empty);
        data.Add("providerCode", Global._G.providerCode ?? string.Empty);
        // Serialized once here; the same stream is either sent now or kept in pendingLogin for
        // later.
        MemoryStream stream = data.ToStream();

        // Already connected: any older waiting login is discarded so onLogin cannot send a second
        // one, and the state is forced to CONNECTED before sending.
        if (WarpChannel.Channel.isConnected)
        {
            pendingLogin = null;
            _wc.connectionState = (int)WarpConnectionState.CONNECTED;
            SendLogin(stream);
        }
        else
        {
            // Update connects while CONNECTING; the channel calls onLogin when the socket is up.
            pendingLogin = stream;
            _wc.connectionState = (int)WarpConnectionState.CONNECTING;
            // Each login starts its own timeout coroutine, hosted by the client. A newer login
            // replaces pendingLogin, so an older coroutine finds a different stream and does
            // nothing.
            _wc.StartCoroutine(WaitForConnection(stream));
        }
    }

    /// <summary>
    /// Called when the connection to the server is (re)established: by WarpChannel when the socket
    /// has connected (false) and by TemplateWarpClient when a recovery is acknowledged (true).
    /// Sends the login request that waited for the connection, if any.
    /// </summary>
    public static void onLogin(bool isRecovered)
    {
        UIHelper.Log("onLogin recovered: " + isRecovered);
        if (pendingLogin != null)
        {
            // The field is cleared before sending, so a repeated onLogin cannot send the same
            // login twice; with nothing waiting, only the log line runs.
            MemoryStream stream = pendingLogin;
            pendingLogin = null;
            SendLogin(stream);
        }
    }

    /// <summary>
    /// The delegate is the timeout handler of TemplateWarpClient.Send. It marks the channel not
    /// connected and the client DISCONNECTED, which is not CONNECTING, so Update stops
    /// reconnecting; then it reports the failure.
    /// </summary>
    private static void SendLogin(MemoryStream stream)
    {
        _wc.Send(WarpRequestTypeCode.LOGIN, stream, delegate
        {
            WarpChannel.Channel.isConnected = false;
            _wc.connectionState = (int)WarpConnectionState.DISCONNECTED;
            LoginFailed();
        });
    }

    /// <summary>
    /// Timeout for one waiting login, started by login with that login's own stream.
    /// </summary>
    private static IEnumerator WaitForConnection(MemoryStream stream)
    {
        // Waits the whole recieveTimeOut even if the login was already sent; the check below
        // decides whether anything is left to do.
        yield return new WaitForSeconds(_wc.recieveTimeOut);
        // Reference comparison: onLogin, signOut or a newer login has replaced or cleared the
        // field, so a stale timer does nothing. Example with a 5 s timeout: login A at t=0 and
        // login B at t=2. A's check at t=5 finds B's stream and returns; B's check at t=7 may
        // still fail the login.
        if (pendingLogin == stream)
        {
            // Cleared before closing and reporting, so a connect completing afterwards finds
            // nothing to send.
            pendingLogin = null;
            _wc.connectionState = (int)WarpConnectionState.DISCONNECTED;
            // socket_close also ends any connect under way; the loading display is turned off
            // before the failure is reported.
            WarpChannel.Channel.socket_close();
            UIHelper.Loading(false);
            LoginFailed();
        }
    }

    /// <summary>
    /// Reports NOT_CONNECTED with null data, only if a handler is set; both the connect timeout and
    /// the reply timeout end here.
    /// </summary>
    private static void LoginFailed()
    {
        if (_wc.onLoginDone != null)
        {
            _wc.onLoginDone((int)WarpResponseResultCode.NOT_CONNECTED, null);
        }
    }

    /// <summary>
    /// Clears the waiting login first, so a connect that finishes later does not send it; the
    /// session id is reset even when no client exists.
    /// </summary>
    public static void signOut()
    {
        pendingLogin = null;
        Send(WarpRequestTypeCode.SIGN_OUT, null);
        if (_wc != null)
        {
            // Signed out: no keep-alive or recovery for the old session.
            _wc.connectionState = (int)WarpConnectionState.DISCONNECTED;
        }
        WarpConfig.session_id = 0;
    }

    /// <summary>
    /// Sent with no data; how often it runs and what a missing answer means is up to
    /// TemplateWarpClient.
    /// </summary>
    public static void sendKeepAlive()
    {
        Send(WarpRequestTypeCode.KEEP_ALIVE, null);
    }
    #endregion

    #region User
    /// <summary>
    /// Each helper from here on only pairs a request type with its data; giving the wrong type
    /// sends the data to a different server request.
    /// </summary>
    public static void getUserInfo(userRequest request)
    {
        Send(WarpRequestTypeCode.GET_USER_INFO, request);
    }

    public static void getUserStat(userRequest request)
    {
        Send(WarpRequestTypeCode.GET_USER_STAT, request);
    }

    public static void updateAvatar(avaRequest request)
    {
        Send(WarpRequestTypeCode.UPDATE_AVATAR, request);
    }

    public static void updateUserInfo(updateinfoRequest request)
    {
        Send(WarpRequestTypeCode.UPDATE_USER_INFO, request);
    }

    public static void changePassword(changepassRequest request)
    {
        Send(WarpRequestTypeCode.CHANGE_PASSWORD, request);
    }

    public static void getUserAchievement()
    {
        Send(WarpRequestTypeCode.GET_USER_ACHIEVEMENT, null);
    }

    public static void getDailyMission()
    {
        Send(WarpRequestTypeCode.GET_DAILY_MISSION, null);
    }

    public static void claimAchievementBonus(idRequest request)
    {
        Send(WarpRequestTypeCode.CLAIM_ACHIEVEMENT_BONUS, request);
    }

    public static void claimDailyQuestBonus(idRequest request)
    {
        Send(WarpRequestTypeCode.CLAIM_DAILY_QUEST_BONUS, request);
    }

    public static void getCurrentDailyLogin()
    {
        Send(WarpRequestTypeCode.GET_CURRENT_DAILY_LOGIN, null);
    }

    public static void getPromotionConfigure()
    {
        Send(WarpRequestTypeCode.GET_PROMOTION_CONFIG, null);
    }

    public static void getTopGold(idRequest request)
    {
        Send(WarpRequestTypeCode.GET_TOP_GOLD, request);
    }

    public static void getTopLevel()
    {
        Send(WarpRequestTypeCode.GET_TOP_LEVEL, null);
    }

    public static void getTopLevelByGame(getTopRequest request)
    {
        Send(WarpRequestTypeCode.GET_TOP_LEVEL_BY_GAME, request);
    }

    public static void feedback(feedbackRequest request)
    {
        Send(WarpRequestTypeCode.FEEDBACK, request);
    }
    #endregion

    #region Friends and messages
    public static void getFriends()
    {
        Send(WarpRequestTypeCode.GET_FRIENDS, null);
    }

    public static void addFriends(friendRequest request)
    {
        Send(WarpRequestTypeCode.ADD_FRIEND, request);
    }

    public static void deleteFriend(friendRequest request)
    {
        Send(WarpRequestTypeCode.DELETE_FRIEND, request);
    }

    public static void getUserMessageCount()
    {
        Send(WarpRequestTypeCode.GET_USER_MESSAGE_COUNT, null);
    }

    public static void getMessages(getMessageRequest request)
    {
        Send(WarpRequestTypeCode.GET_MESSAGES, request);
    }

    public static void readMessage(messageRequest request)
    {
        Send(WarpRequestTypeCode.READ_MESSAGE, request);
    }

    public static void deleteMessages(deleteMessRequest request)
    {
        Send(WarpRequestTypeCode.DELETE_MESSAGES, request);
    }

    public static void sendMessage(sendMessageRequest request)
    {
        Send(WarpRequestTypeCode.SEND_MESSAGE, request);
    }

    public static void claimReward(claimRequest request)
    {
        Send(WarpRequestTypeCode.CLAIM_REWARD, request);
    }

    public static void getSystemMessage(configRequest request)
    {
        Send(WarpRequestTypeCode.GET_SYSTEM_MESSAGE, request);
    }
    #endregion

    #region Payment
    public static void getConfig(configRequest request)
    {
        Send(WarpRequestTypeCode.GET_CONFIG, request);
    }

    public static void getKoinExchange()
    {
        Send(WarpRequestTypeCode.GET_KOIN_EXCHANGE, null);
    }

    public static void getSMSConfig()
    {
        Send(WarpRequestTypeCode.GET_SMS_CONFIG, null);
    }

    public static void cardTopup(topupRequest request)
    {
        Send(WarpRequestTypeCode.CARD_TOPUP, request);
    }

    public static void iapTopup(iapRequest request)
    {
        Send(WarpRequestTypeCode.IAP_TOPUP, request);
    }

    public static void convertGoldToCoin(transferRequest request)
    {
        Send(WarpRequestTypeCode.CONVERT_GOLD_TO_COIN, request);
    }

    public static void transferGold(transferRequest request)
    {
        Send(WarpRequestTypeCode.TRANSFER_GOLD, request);
    }

    public static void getCashoutHistory()
    {
        Send(WarpRequestTypeCode.GET_CASHOUT_HISTORY, null);
    }

    public static void getListReward()
    {
        Send(WarpRequestTypeCode.GET_LIST_REWARD, null);
    }

    public static void cashOut(cashoutRequest request)
    {
        Send(WarpRequestTypeCode.CASH_OUT, request);
    }

    public static void enterGiftCode(giftCodeRequest request)
    {
        Send(WarpRequestTypeCode.GIFT_CODE, request);
    }
    #endregion

    #region Games, lobbies and rooms
    public static void getListGame()
    {
        Send(WarpRequestTypeCode.GET_LIST_GAME, null);
    }

    public static void getSubGame(gameRequest request)
    {
        Send(WarpRequestTypeCode.SUB_GAME, request);
    }

    public static void getUnsubGame(gameRequest request)
    {
        Send(WarpRequestTypeCode.UNSUB_GAME, request);
    }

    public static void listLobbies(gameRequest request)
    {
        Send(WarpRequestTypeCode.LIST_LOBBIES, request);
    }

    public static void joinLobby(lobbyRequest request)
    {
        Send(WarpRequestTypeCode.JOIN_LOBBY, request);
    }

    public static void subscribeLobby(lobbyRequest request)
    {
        Send(WarpRequestTypeCode.SUBSCRIBE_LOBBY, request);
    }

    public static void unsubscribeLobby(lobbyRequest request)
    {
        Send(WarpRequestTypeCode.UNSUBSCRIBE_LOBBY, request);
    }

    public static void leaveLobby(lobbyRequest request)
    {
        Send(WarpRequestTypeCode.LEAVE_LOBBY, request);
    }

    /// <summary>
    /// Sends GET_LOBBY_USERS, so its reply arrives under that type, not under any join-lobby type.
    /// </summary>
    public static void joinLobbies()
    {
        Send(WarpRequestTypeCode.GET_LOBBY_USERS, null);
    }

    public static void getRooms(lobbyRequest request)
    {
        Send(WarpRequestTypeCode.GET_ROOMS, request);
    }

    public static void listRoom(listRoom request)
    {
        Send(WarpRequestTypeCode.LIST_ROOMS, request);
    }

    /// <summary>Quick join: a room of the lobby with this bet and chip type.</summary>
    public static void joinRoom(joinRoomRequest request)
    {
        Send(WarpRequestTypeCode.JOIN_ROOM, request);
    }

    /// <summary>Joins the room with this id; answered as JOIN_ROOM.</summary>
    public static void joinRoomInviteToPlay(joinRoomInviteToPlay request)
    {
        // Same request type as joinRoom and createTable, so only the serialized object's fields
        // differ between the three.
        Send(WarpRequestTypeCode.JOIN_ROOM, request);
    }

    /// <summary>Creates a room and joins it; answered as JOIN_ROOM.</summary>
    public static void createTable(createTable request)
    {
        Send(WarpRequestTypeCode.JOIN_ROOM, request);
    }

    public static void inviteToPlay(friendRequest request)
    {
        Send(WarpRequestTypeCode.INVITE_TO_PLAY, request);
    }

    public static void changeOwner(userRequest request)
    {
        Send(WarpRequestTypeCode.CHANGE_OWNER, request);
    }
    #endregion
}
