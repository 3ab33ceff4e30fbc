/*
 * Builds the in-room and minigame requests. In-game actions go as request GAME_REQUEST (28) with
 * the game request code in the payload's "type" (the server's reply or error carries the same type,
 * which TemplateWarpClient's branch for 28 reads); minigame requests go under the minigame's id
 * (MINIGAME_ID 96, 97, 98) with the MINIGAME code in "type". The last argument of every method is
 * the timeout action, passed to TemplateWarpClient.Send under the key that TemplateWarpClient stops
 * when the answer arrives (a reply, an error reply or a notification).
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class BuildWarpHelper
{
    /// <summary>
    /// Shared path for every request below: the payload is serialized and handed to the client
    /// together with its request type, timeout key and timeout action.
    /// </summary>
    private static void Send(object requestType, object timeOutKey, ZenDictionary data, Action onTimeOut)
    {
        // With no client, the request is dropped after a log line, so the caller's timeout action
        // is never handed over and will not run.
        if (TemplateWarpClient._wc == null)
        {
            UIHelper.Log("BuildWarpHelper: no TemplateWarpClient for " + timeOutKey, true);
            return;
        }
        // A null payload goes out as a null stream rather than an empty dictionary.
        MemoryStream stream = data != null ? data.ToStream() : null;
        TemplateWarpClient._wc.Send(requestType, timeOutKey, stream, onTimeOut);
    }

    /// <summary>
    /// All in-room game actions share request type GAME_REQUEST, so only the "type" field and the
    /// timeout key tell them apart.
    /// </summary>
    private static void SendGame(object timeOutKey, ZenDictionary data, Action onTimeOut)
    {
        Send(WarpRequestTypeCode.GAME_REQUEST, timeOutKey, data, onTimeOut);
    }

    /// <summary>
    /// Each game or minigame payload starts from this dictionary, and callers add their own fields
    /// after "type".
    /// </summary>
    private static ZenDictionary GameData(int type)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("type", type);
        return data;
    }

    /// <summary>
    /// Falls back to 0 when there is no current room or its inner room is null, so LeaveRoom still
    /// sends a request, with roomId 0.
    /// </summary>
    private static int CurrentRoomId()
    {
        Room room = Global._G.currentRoom;
        return room != null && room.room != null ? room.room.id : 0;
    }

    #region Room
    /// <summary>
    /// A null room or inner room sends roomId 0. The request code doubles as the timeout key, as it
    /// also does for LeaveRoom and chat.
    /// </summary>
    public static void GetRoomInfo(Room room, Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("roomId", room != null && room.room != null ? room.room.id : 0);
        Send(WarpRequestTypeCode.GET_ROOM_INFO, WarpRequestTypeCode.GET_ROOM_INFO, data, onTimeOut);
    }

    public static void LeaveRoom(Action onTimeOut)
    {
        ZenDictionary data = new ZenDictionary();
        data.Add("roomId", CurrentRoomId());
        Send(WarpRequestTypeCode.LEAVE_ROOM, WarpRequestTypeCode.LEAVE_ROOM, data, onTimeOut);
    }

    /// <summary>Chat in a room; the server sends it to the room as notification 20.</summary>
    public static void SendChat(int roomId, string message, int toUserId, string toUserName, Action onTimeOut)
    {
        // A null message or toUserName is sent as an empty string, so both keys are always present
        // in the payload.
        ZenDictionary data = new ZenDictionary();
        data.Add("roomId", roomId);
        data.Add("message", message ?? string.Empty);
        data.Add("toUserId", toUserId);
        data.Add("toUserName", toUserName ?? string.Empty);
        Send(WarpRequestTypeCode.CHAT, WarpRequestTypeCode.CHAT, data, onTimeOut);
    }

    /// <summary>Chat with no room (roomId 0): world chat, sent to everyone as notification 53.</summary>
    public static void SendChat(string message, Action onTimeOut)
    {
        SendChat(0, message, 0, string.Empty, onTimeOut);
    }
    #endregion

    #region XOCDIA / BAUCUA
    public static void CASINO_SetBet(int pot, int bet, Action onTimeOut)
    {
        // The timeout key is the notification code NOTIFY_USER_SET_BET, not the request code, so
        // the timer is matched to that notification.
        ZenDictionary data = GameData((int)GameRequestTypesCode_XOCDIA.USER_SET_BET);
        data.Add("pot", pot);
        data.Add("bet", bet);
        SendGame(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_SET_BET, data, onTimeOut);
    }

    public static void CASINO_ClearBet(Action onTimeOut)
    {
        SendGame(GameNotifyTypesCode_XOCDIA.NOTIFY_USER_CLEAR_BET, GameData((int)GameRequestTypesCode_XOCDIA.USER_CLEAR_BET), onTimeOut);
    }

    public static void CASINO_GetPlayerInRoom(Action onTimeOut)
    {
        // The room-level code GET_PLAYERS_IN_ROOM serves here as the game "type" and as the key,
        // but the request travels inside GAME_REQUEST.
        SendGame(WarpRequestTypeCode.GET_PLAYERS_IN_ROOM, GameData((int)WarpRequestTypeCode.GET_PLAYERS_IN_ROOM), onTimeOut);
    }
    #endregion

    #region BACAY / LIENG
    public static void BACAY_SetBet(int bet, Action onTimeOut)
    {
        ZenDictionary data = GameData((int)GameRequestTypesCode_BACAY.USER_SET_BET);
        data.Add("bet", bet);
        SendGame(GameRequestTypesCode_BACAY.USER_SET_BET, data, onTimeOut);
    }

    public static void TLMN_SubmitTurnRequest(List<CardData> cards, Action onTimeOut)
    {
        // Each card is serialized with JsonUtility and parsed back into a JSONObject before being
        // appended. A null list still sends an empty "cards" array, and the key is the TLMNDL
        // notification code.
        ZenDictionary data = GameData((int)GameRequestTypesCode_TLMN.SUBMIT_TURN);
        JSONObject array = new JSONObject(JSONObject.Type.ARRAY);
        if (cards != null)
        {
            foreach (CardData card in cards)
            {
                array.Add(new JSONObject(JsonUtility.ToJson(card)));
            }
        }
        data.AddField("cards", array);
        SendGame(GameNotifyTypesCode_TLMNDL.SUBMIT_TURN, data, onTimeOut);
    }

    public static void LIENG_UserRaise(float bet, Action onTimeOut)
    {
        ZenDictionary data = GameData((int)GameRequestTypesCode_LIENG.USER_RAISE);
        // The float bet is cast to long, which truncates toward zero: 1500.9 is sent as 1500.
        data.Add("bet", (long)bet);
        SendGame(GameRequestTypesCode_LIENG.USER_RAISE, data, onTimeOut);
    }

    public static void LIENG_UserCall(Action onTimeOut)
    {
        SendGame(GameRequestTypesCode_LIENG.USER_CALL, GameData((int)GameRequestTypesCode_LIENG.USER_CALL), onTimeOut);
    }

    public static void LIENG_UserFold(Action onTimeOut)
    {
        SendGame(GameRequestTypesCode_LIENG.USER_FOLD, GameData((int)GameRequestTypesCode_LIENG.USER_FOLD), onTimeOut);
    }
    #endregion

    #region SLOT
    public static void SLOT_StartMatch(Action onTimeOut)
    {
        SendGame(GameRequestTypesCode_SLOT.START_MATCH, GameData((int)GameRequestTypesCode_SLOT.START_MATCH), onTimeOut);
    }

    public static void SLOT_GetSlotHistory(Action onTimeOut)
    {
        SendGame(GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY, GameData((int)GameRequestTypesCode_SLOT.GET_JACKPOT_HISTORY), onTimeOut);
    }

    public static void SLOT_GetUserHistory(Action onTimeOut)
    {
        SendGame(GameRequestTypesCode_SLOT.GET_USER_HISTORY, GameData((int)GameRequestTypesCode_SLOT.GET_USER_HISTORY), onTimeOut);
    }
    #endregion

    #region Minigames
    public static void MINI_Sub(MINIGAME_ID id, int bet, int chipType, Action onTimeOut)
    {
        // Here the request type is the minigame's id rather than GAME_REQUEST. The payload carries
        // the bet and chipType alongside the SUBSCRIBE_ROOM code.
        ZenDictionary data = GameData((int)MINIGAME.SUBSCRIBE_ROOM);
        data.Add("bet", bet);
        data.Add("chipType", chipType);
        Send(id, MINIGAME.SUBSCRIBE_ROOM, data, onTimeOut);
    }

    public static void MINI_UnSub(MINIGAME_ID id, Action onTimeOut)
    {
        // Unsubscribing sends only the "type" field under the minigame's id, with the MINIGAME
        // code as the key.
        Send(id, MINIGAME.UNSUBSCRIBE_ROOM, GameData((int)MINIGAME.UNSUBSCRIBE_ROOM), onTimeOut);
    }

    public static void MINI_StartMatch(MINIGAME_ID id, Action onTimeOut)
    {
        Send(id, MINIGAME.START_MATCH, GameData((int)MINIGAME.START_MATCH), onTimeOut);
    }

    public static void MINI_GetJackpotHis(MINIGAME_ID id, Action onTimeOut)
    {
        Send(id, MINIGAME.GET_JACKPOT_HISTORY, GameData((int)MINIGAME.GET_JACKPOT_HISTORY), onTimeOut);
    }

    public static void MINI_GetUserHis(MINIGAME_ID id, Action onTimeOut)
    {
        Send(id, MINIGAME.GET_USER_HISTORY, GameData((int)MINIGAME.GET_USER_HISTORY), onTimeOut);
    }
    #endregion
}
