/*
 * Routes the slot room's network events into SlotUIController. A spin result (OnSlotStart) is a
 * JSON object: "faces" (one array of symbol ids per reel, top to bottom), "lines" (the paying
 * lines, each {"line": n, "matched": [cells]}), "win", "freeSpin" (free spins left), "gold" (the
 * player's gold after the spin), "jackpot" (the room's jackpot now) and "isJackpot". The reels
 * turn at once; when the last one stops the win, free spins and gold are shown, a jackpot gets
 * its effect, and the paying lines play, after which SlotUIController auto-spins or leaves.
 * History replies fill the two history lists, a failed spin frees the spin button, jackpot
 * pushes move the counter, and leaving the room goes back to the game list.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SlotGameManager : GameManager
{
    public override void Start()
    {
        // The room joined in the lobby is the slot room: its id picks the symbols and its funds
        // are the jackpot.
        if (Global._G.currentRoom != null && Global._G.currentRoom.room != null)
        {
            SlotUIController.SetRoomData(Global._G.currentRoom.room);
            SlotUIController.SetJackPot(Global._G.currentRoom.room.id, Global._G.currentRoom.room.funds);
        }
    }

    public override void OnGotoScene(string _sceneName)
    {
        RemoveListener();
        // Minigame tweens keep running across the scene load, as in CasinoGameManager.
        DOTween.KillAll(false, Minigame.MinigameTweenId);
        SceneManager.LoadScene(_sceneName);
    }

    public override void AddListener()
    {
        TemplateWarpClient._wc.OnSlotStart += _wc_OnSlotStart;
        TemplateWarpClient._wc.OnSlotHuHistory += _wc_OnSlotHuHistory;
        TemplateWarpClient._wc.OnSlotUserHistory += _wc_OnSlotUserHistory;
        TemplateWarpClient._wc.OnSlotStartFailed += _wc_OnSlotStartFailed;
        TemplateWarpClient._wc.OnLeaveRoom += _wc_OnLeaveRoom;
        TemplateWarpClient._wc.onActionsInLobbyDone = _wc_OnJackpot;
    }

    public override void RemoveListener()
    {
        TemplateWarpClient._wc.OnSlotStart -= _wc_OnSlotStart;
        TemplateWarpClient._wc.OnSlotHuHistory -= _wc_OnSlotHuHistory;
        TemplateWarpClient._wc.OnSlotUserHistory -= _wc_OnSlotUserHistory;
        TemplateWarpClient._wc.OnSlotStartFailed -= _wc_OnSlotStartFailed;
        TemplateWarpClient._wc.OnLeaveRoom -= _wc_OnLeaveRoom;
        TemplateWarpClient._wc.onActionsInLobbyDone = null;
    }

    private void _wc_OnSlotStart(JSONObject data)
    {
        if (SlotUIController.Instance == null)
        {
            UIHelper.Log("_wc_OnSlotStart: SlotUIController has been destroyed", true);
            return;
        }

        List<int[]> faces = new List<int[]>();
        JSONObject jFaces = data["faces"];
        for (int i = 0; jFaces != null && i < jFaces.Count; i++)
        {
            int[] column = new int[jFaces[i].Count];
            for (int j = 0; j < column.Length; j++)
            {
                column[j] = (int)jFaces[i][j].n;
            }
            faces.Add(column);
        }

        List<PayLine> payLines = new List<PayLine>();
        JSONObject jLines = data["lines"];
        for (int i = 0; jLines != null && i < jLines.Count; i++)
        {
            PayLine payLine = new PayLine();
            jLines[i].GetField(ref payLine.line, "line");
            payLine.matched = new List<int>();
            JSONObject jMatched = jLines[i]["matched"];
            for (int j = 0; jMatched != null && j < jMatched.Count; j++)
            {
                payLine.matched.Add((int)jMatched[j].n);
            }
            payLines.Add(payLine);
        }

        int win = 0;
        int freeSpin = 0;
        int jackpot = 0;
        long gold = Global._G.user.gold;
        bool isJackpot = false;
        data.GetField(ref win, "win");
        data.GetField(ref freeSpin, "freeSpin");
        data.GetField(ref jackpot, "jackpot");
        data.GetField(ref gold, "gold");
        data.GetField(ref isJackpot, "isJackpot");

        SlotUIController.DoSpin(faces);
        int roomId = Global._G.currentRoom.room.id;
        SlotUIController.SetJackPot(roomId, jackpot);

        // The results show once the last reel has stopped.
        DOVirtual.DelayedCall(SlotUIController.Instance.slotMachine.SpinDuration, () =>
        {
            Global._G.user.gold = gold;
            SlotUIController.SetWinCoinAndSpinAndUserCoin(win, freeSpin, (int)gold);

            if (isJackpot)
            {
                var spritename = "slot_win_1";
                SlotUIController.CreateSpecialEfx(ImageSheet.instance.slotDics.ContainsKey(spritename) ? ImageSheet.instance.slotDics[spritename] : null, "NỔ HŨ " + Ultility.CoinToStringNoMark(win));
                SlotUIController.CreateCoinRainEfx();
            }

            SlotUIController.ShowLine(payLines);
        }, true).SetId(SlotUIController.slotMachineDoTweenId);
    }

    private void _wc_OnSlotHuHistory(SLOT_ResultData data)
    {
        SlotUIController.SetHistory(data != null ? data.history : null, true);
    }

    private void _wc_OnSlotUserHistory(SLOT_ResultData data)
    {
        SlotUIController.SetHistory(data != null ? data.history : null, false);
    }

    private void _wc_OnSlotStartFailed()
    {
        if (SlotUIController.Instance != null)
        {
            SlotUIController.Instance.slotBehavior.SpinFailed();
        }
    }

    private void _wc_OnJackpot(SlotJacpot data)
    {
        SlotUIController.SetJackPot(data.roomId, data.jackpot);
    }

    public void _wc_OnLeaveRoom(int userId, int resultCode)
    {
        if (resultCode == 0)
        {
            // Only the local player's own leave goes back to the game list.
            if (Global._G.user.id == userId)
            {
                OnGotoScene(Global._G.list_game);
            }
        }
        else if (resultCode == (int)ResultCode.NOT_CONNECTED)
        {
            TemplateWarpClient._wc.onLostConnection((int)ResultCode.NOT_CONNECTED);
        }
    }
}
