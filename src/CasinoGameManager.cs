/*
 * Routes events from the shared network client into the dice-table UI, keeping it in step with the
 * server's room. AddListener subscribes every handler, and RemoveListener unsubscribes them; this
 * also happens on scene change. Room-info and state-change payloads are MessagePack-decoded into
 * turn data. The room state then drives board resets, shaking, the cancel-bet button, lucky
 * multipliers, the open and close animations and the countdown. Bet events animate chips and
 * refresh slot totals, treating the local user (matched by id) differently from other players. The
 * user-info callback is deferred through a static queue that FixedUpdate drains, so its UI work
 * runs inside Unity's update loop.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CasinoGameManager : GameManager
{
    /// <summary>
    /// Static, so it is shared by every manager instance and survives scene loads. Only the
    /// user-info callback assigned in AddListener is routed through it.
    /// </summary>
    public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

    public override void Start()
    {
        base.Start();
    }

    private void FixedUpdate()
    {
        // Count is checked again after each action, so actions queued while draining also run in
        // the same pass. Draining happens at the fixed time step, not every rendered frame.
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
    }

    public override void OnGotoScene(string _sceneName)
    {
        if (XocdiaUIController.Instance != null)
        {
            XocdiaUIController.Instance.OnLeaveScene();
        }
        // Unsubscribing before the load stops network events from reaching this manager after its
        // scene is torn down.
        RemoveListener();
        // Kills every running tween without completing it, except those tagged with
        // Minigame.MinigameTweenId, which are excluded and keep running across the scene load.
        DOTween.KillAll(false, Minigame.MinigameTweenId);
        SceneManager.LoadScene(_sceneName);
    }

    public override void AddListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo += _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnStartMatch += _wc_OnStartMatch;
        TemplateWarpClient._wc.OnEndMatch += _wc_OnEndMatch;
        TemplateWarpClient._wc.OnSetBet += _wc_OnSetBet;
        TemplateWarpClient._wc.OnClearBet += _wc_OnClearBet;
        TemplateWarpClient._wc.OnRoomStateChanged += _wc_OnRoomStateChanged;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnGetPlayers += _wc_OnGetPlayers;
        TemplateWarpClient._wc.OnReconnected += _wc_OnReconnected;
        TemplateWarpClient._wc.OnChat += _wc_OnChat;
        TemplateWarpClient._wc.OnWorldChat += _wc_OnWorldChat;
        TemplateWarpClient._wc.OnHeadline += _wc_OnHeadline;

        // This is an assignment, not a subscription, so it replaces any earlier callback. The
        // handler is only queued here and actually runs during FixedUpdate.
        TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => ExecuteOnMainThread.Enqueue(() => onGetUserInfoDone(status, data));
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnGetRoomInfo -= _wc_OnGetRoomInfo;
        TemplateWarpClient._wc.OnStartMatch -= _wc_OnStartMatch;
        TemplateWarpClient._wc.OnEndMatch -= _wc_OnEndMatch;
        TemplateWarpClient._wc.OnSetBet -= _wc_OnSetBet;
        TemplateWarpClient._wc.OnClearBet -= _wc_OnClearBet;
        TemplateWarpClient._wc.OnRoomStateChanged -= _wc_OnRoomStateChanged;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        TemplateWarpClient._wc.OnGetPlayers -= _wc_OnGetPlayers;
        TemplateWarpClient._wc.OnReconnected -= _wc_OnReconnected;
        TemplateWarpClient._wc.OnChat -= _wc_OnChat;
        TemplateWarpClient._wc.OnWorldChat -= _wc_OnWorldChat;
        TemplateWarpClient._wc.OnHeadline -= _wc_OnHeadline;

        // Clearing to null removes the single callback assigned in AddListener.
        TemplateWarpClient._wc.onGetUserInfoDone = null;
    }

    private void _wc_OnReconnected(int resultCode)
    {
        // A reconnect that reports NOT_CONNECTED is escalated to lost-connection handling. Any
        // other result re-requests room info for the current room to resync state; the timeout
        // callback only logs.
        if (resultCode == (int)ResultCode.NOT_CONNECTED)
        {
            UIHelper.Log($"CardGameManager  Instance_OnReconnected  resultCode:{resultCode}", true);
            TemplateWarpClient._wc.onLostConnection((int)ResultCode.NOT_CONNECTED);
        }
        else
        {
            if (Global._G.currentRoom != null)
            {
                Room currentRoom = Global._G.currentRoom;
                BuildWarpHelper.GetRoomInfo(currentRoom, () => { UIHelper.Log("GetRoomInfo is time out.", true); });
            }
            else
            {
                UIHelper.Log("Instance_OnReconnected: You have left this room.", true);
            }
        }
    }

    private void onGetUserInfoDone(int status, RootUserInfo data)
    {
        if (status == 0)
        {
            XocdiaUIController.SetUserInfo(data);
        }
    }

    public void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        UIHelper.Log("Instance_OnLeaveRoom: " + userId, false);
        if (resultCode == 0)
        {
            // Only the local user's own successful leave returns to the game list scene. Leave
            // events for other players are just logged.
            if (Global._G.user.id == userId)
            {
                OnGotoScene(Global._G.list_game);
            }
        }
        else
        {
            if (resultCode == (int)ResultCode.NOT_CONNECTED)
            {
                UIHelper.Log($"Casino  _wc_OnLeaveRoom  resultCode:{resultCode}", true);
                TemplateWarpClient._wc.onLostConnection((int)ResultCode.NOT_CONNECTED);
            }
        }
    }

    public void _wc_OnGetPlayers(List<UserData> users)
    {
        XocdiaUIController.SetPlayersInRoom(users);
    }

    public void _wc_OnGetRoomInfo(int requestType, int resultCode, byte[] payLoad)
    {
        UIHelper.Log($"{GetType().Name} _wc_OnGetRoomInfo", false);
        if (resultCode == 0)
        {
            // Room, users and history are applied independently, so a missing part does not block
            // the others. An empty or null history leaves the history already shown unchanged.
            CasinoTurnData casinoTurnData = ZenMessagePack.DeserializeObject<CasinoTurnData>(payLoad, 3);
            if (casinoTurnData == null)
            {
                UIHelper.Log("Instance_OnGetRoomInfo: data is null!", true);
            }
            else
            {
                if (casinoTurnData.room != null)
                {
                    XocdiaUIController.SetRoomData(casinoTurnData.room);
                }
                else
                {
                    UIHelper.Log("Instance_OnGetRoomInfo: Room is null!", true);
                }
                if (casinoTurnData.users != null && casinoTurnData.users.Any())
                {
                    XocdiaUIController.SetUsers(casinoTurnData.users);
                }
                else
                {
                    UIHelper.Log("Instance_OnGetRoomInfo: Users is null or empty!", true);
                }
                if (casinoTurnData.history != null && casinoTurnData.history.Any())
                {
                    XocdiaUIController.SetHistory(casinoTurnData.history);
                }
            }
        }
        else
        {
            UIHelper.Log($"{GetType().Name} - Instance_OnGetRoomInfo: Error(resultCode: {resultCode})", true);
        }
    }

    private void _wc_OnStartMatch(byte[] payLoadBytes)
    {
        UIHelper.Log($"{GetType().Name} _wc_OnStartMatch", false);
    }

    public void _wc_OnRoomStateChanged(byte[] payloads, int payloadType)
    {
        CasinoTurnData casinoTurn = ZenMessagePack.DeserializeObject<CasinoTurnData>(payloads, 3);
        if (casinoTurn == null)
        {
            UIHelper.Log($"{GetType().Name} casinoTurn: room is null", true);
            return;
        }
        if (casinoTurn.room == null)
        {
            UIHelper.Log($"{GetType().Name} _wc_OnRoomStateChanged: room is null", true);
            return;
        }
        // The server countdown is shown for most states; DEAL and END override it to 0 before
        // SetTime runs.
        int timeLeft = casinoTurn.room.timeCountDown;
        // The cancel-bet button is visible only while the room is in BET and is hidden in every
        // other state.
        XocdiaUIController.Instance.huycuocBtn.SetActive(casinoTurn.room.state == ((int)CASINOGameState.BET));
        switch ((CASINOGameState)casinoTurn.room.state)
        {
            // A new round clears the board first and then starts the shake animation.
            case CASINOGameState.DEAL:
                if (XocdiaUIController.Instance != null)
                {
                    XocdiaUIController.Instance.ResetBoard();
                }
                XocdiaUIController.StartShake();
                timeLeft = 0;
                break;
            case CASINOGameState.BET:
                UIHelper.Toast("Nhà cái bắt đầu nhận cược");
                XocdiaUIController.StopShake();
                break;
            case CASINOGameState.WAIT:
                UIHelper.Toast("Nhà cái kết thúc nhận cược");
                // LUCKY SLOT
                if (this is BAUCUAGameManager && casinoTurn.room != null && casinoTurn.room.lucky)
                {
                    int pot = casinoTurn.room.luckySlot.pot;
                    int rate = casinoTurn.room.luckySlot.rate;
                    XocdiaUIController.SetLucky(pot, rate, true);
                }

                break;
            case CASINOGameState.END:
                // LUCKY SLOT
                if (this is BAUCUAGameManager && casinoTurn.room != null && casinoTurn.room.lucky)
                {
                    int pot = casinoTurn.room.luckySlot.pot;
                    int rate = casinoTurn.room.luckySlot.rate;
                    XocdiaUIController.SetLucky(pot, rate, false);
                }

                // Open runs as the round ends, and the countdown is forced to 0.
                XocdiaUIController.Open();
                timeLeft = 0;
                break;
            case CASINOGameState.CALCULATE:
                UIHelper.Toast("Xin vui lòng chờ ván mới");
                if (XocdiaUIController.Instance != null)
                {
                    // Close runs at once, while the board reset waits 2.5 seconds on a DOTween
                    // delayed call.
                    DOVirtual.DelayedCall(2.5f, () => XocdiaUIController.Instance.ResetBoard());
                }
                XocdiaUIController.Close();
                break;
        }
        // This runs for every state, including any not handled in the switch, which keep the
        // server's countdown.
        XocdiaUIController.SetTime(timeLeft);
    }

    public void _wc_OnClearBet(CasinoTurnData data)
    {
        // Only the local user's cancelled bet is applied; clear events for other players are
        // ignored. SetUsers gets a one-element list, so only this user's data is refreshed.
        if (data != null && data.user.id == Global._G.user.id)
        {
            XocdiaUIController.Instance.UpdateRoomBet(data.room.slots, data.user);
            List<UserData> users = new List<UserData>();
            users.Add(data.user);
            XocdiaUIController.SetUsers(users);
            UIHelper.Toast("Hủy cược thành công");
            XocdiaUIController.Instance.ClearBet();
        }
    }

    public void _wc_OnSetBet(CasinoTurnData casinoTurn)
    {
        // The bet amount is converted into chip values using the current room's chip type.
        var chips = Ultility.ConvertBet2Chip(casinoTurn.bet, Global._G.currentRoom.room.chipType);
        if (XocdiaUIController.Instance != null)
        {
            // For the local user, the first converted chip is passed as the chip index, and the
            // user is passed to UpdateRoomBet. Other players' bets pass -1 and a null user
            // instead.
            if (casinoTurn.user != null && casinoTurn.user.id == Global._G.user.id)
            {
                XocdiaUIController.Instance.AddChipsFromUser(casinoTurn.pot, chips, chips[0], true);
                XocdiaUIController.Instance.UpdateRoomBet(casinoTurn.room.slots, casinoTurn.user);
            }
            else
            {
                XocdiaUIController.Instance.AddChipsFromUser(casinoTurn.pot, chips, -1, true);
                XocdiaUIController.Instance.UpdateRoomBet(casinoTurn.room.slots, null);
            }
        }
        else
        {
            UIHelper.Log("_wc_OnSetBet: Xocdia UI Controller has been destroyed", true);
        }
    }

    public void _wc_OnHeadline(RootChatData data)
    {
    }

    public void _wc_OnWorldChat(RootWorldChat data)
    {
    }

    public void _wc_OnChat(RootChatData data)
    {
        XocdiaUIController.SetChat(data);
        // The chat text is also set as the status of the player returned by GetUser, when there is
        // one.
        var player = XocdiaUIController.GetUser();
        if (player != null)
        {
            player.SetStatus(data.message);
        }
    }

    /// <summary>
    /// Virtual so subclasses can handle the end-of-match payload; the base version only logs.
    /// </summary>
    public virtual void _wc_OnEndMatch(byte[] payLoadBytes)
    {
        UIHelper.Log($"{GetType().Name} _wc_OnEndMatch", false);
    }
}
