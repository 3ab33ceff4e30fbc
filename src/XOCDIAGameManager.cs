/*
 * The Xoc Dia table's manager: CasinoGameManager plus the end of a round, which the base only logs.
 * END_MATCH (notify 10) carries a CasinoResultData. At once the result goes under the dish (shown
 * when the room's END state opens it), into the history, and the player's new balance into
 * Global.user. Then the table plays the settlement: after 1 s the winning doors light up and the
 * chips on every other door fly to the host; after 2 s the host pays chips onto each winning door
 * (the player's own share marked as theirs); after 3 s the winning doors' chips fly to their
 * owners and the player's seat shows the round's result and balance. Bau Cua uses the same table
 * and the same round end (BAUCUAGameManager).
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

public class XOCDIAGameManager : CasinoGameManager
{
    public override void _wc_OnEndMatch(byte[] payLoadBytes)
    {
        base._wc_OnEndMatch(payLoadBytes);
        CasinoResultData result = ZenMessagePack.DeserializeObject<CasinoResultData>(payLoadBytes, 3);
        if (result == null || result.vi == null)
        {
            UIHelper.Log($"{GetType().Name} _wc_OnEndMatch: data is null", true);
            return;
        }
        if (XocdiaUIController.Instance == null)
        {
            UIHelper.Log("_wc_OnEndMatch: Xocdia UI Controller has been destroyed", true);
            return;
        }

        int chipType = Global._G.currentRoom.room.chipType;
        List<Slot> slots = result.slots ?? new List<Slot>();
        List<Slot> userSlots = result.userSlots ?? new List<Slot>();
        int[] winPots = slots.Select(x => x.pot).ToArray();

        XocdiaUIController.SetVis(result.vi.faces == null ? null : result.vi.faces.ToList());
        XocdiaUIController.AddHistory(result.vi);
        if (result.user != null && result.user.id == Global._G.user.id)
        {
            Global._G.user.koin = result.user.koin;
            Global._G.user.gold = result.user.gold;
        }

        DOVirtual.DelayedCall(1f, () =>
        {
            if (XocdiaUIController.Instance == null) return;
            XocdiaUIController.SetResult(winPots);
            XocdiaUIController.Instance.TakeChipToHost(winPots);
        });

        DOVirtual.DelayedCall(2f, () =>
        {
            if (XocdiaUIController.Instance == null) return;
            foreach (Slot slot in slots)
            {
                int own = userSlots.Where(x => x.pot == slot.pot).Sum(x => x.bet);
                if (own > 0)
                {
                    XocdiaUIController.Instance.AddChipFromHost(slot.pot, Ultility.ConvertBet2Chip(own, chipType), true);
                }
                if (slot.bet - own > 0)
                {
                    XocdiaUIController.Instance.AddChipFromHost(slot.pot, Ultility.ConvertBet2Chip(slot.bet - own, chipType), false);
                }
            }
        });

        DOVirtual.DelayedCall(3f, () =>
        {
            if (XocdiaUIController.Instance == null) return;
            XocdiaUIController.Instance.TakeChipToUser(winPots);
            _PlayerScript player = XocdiaUIController.GetUser();
            if (player != null && result.user != null)
            {
                player.SetChipChange(result.win, result.user, chipType == 1 ? 1 : 0);
            }
        });
    }
}
