/*
 * The Lieng table's manager: CardGameManager plus Lieng's betting turns. There is no showing of
 * the hand; instead SET_TURN gives a player the turn (their ring runs for interval seconds, and
 * the local player gets the fold, call and raise buttons), and each move (raise, call, fold) is
 * shown on the mover's seat with their stake in the hand and their money. A folded player is
 * dimmed until the next hand. CALCULATE_POT brings the room's new state.
 */
using System.Linq;

public class LIENG_GameManager : CardGameManager
{
    public override void AddListener()
    {
        base.AddListener();
        TemplateWarpClient._wc.OnSetTurn += _wc_OnSetTurn;
        TemplateWarpClient._wc.OnUserRaise += _wc_OnUserRaise;
        TemplateWarpClient._wc.OnUserCall += _wc_OnUserCall;
        TemplateWarpClient._wc.OnUserFold += _wc_OnUserFold;
        TemplateWarpClient._wc.OnCalculatePot += _wc_OnCalculatePot;
    }

    public override void RemoveListener()
    {
        base.RemoveListener();
        TemplateWarpClient._wc.OnSetTurn -= _wc_OnSetTurn;
        TemplateWarpClient._wc.OnUserRaise -= _wc_OnUserRaise;
        TemplateWarpClient._wc.OnUserCall -= _wc_OnUserCall;
        TemplateWarpClient._wc.OnUserFold -= _wc_OnUserFold;
        TemplateWarpClient._wc.OnCalculatePot -= _wc_OnCalculatePot;
    }

    protected override void SetActionButtons(bool active)
    {
        GameUIController.SetButtonActive("LIENG_fold_btn", active);
        GameUIController.SetButtonActive("LIENG_call_btn", active);
        GameUIController.SetButtonActive("LIENG_raise_btn", active);
    }

    /// <summary>
    /// Every seat's stake is the ante (the room bet); the hand is played in turns, so the buttons
    /// wait for the local player's turn.
    /// </summary>
    protected override void OnDealt()
    {
        foreach (Gamer_Script gamer in GameUIController.Instance.GetPlayersOnBoard().Values)
        {
            gamer.SetBACAYBet(GameUIController.GetRoomData().bet, ChipType());
        }
        SetActionButtons(false);
    }

    /// <summary>
    /// userId has the turn for interval seconds.
    /// </summary>
    public void _wc_OnSetTurn(TurnData data)
    {
        if (data == null || GameUIController.Instance == null)
        {
            return;
        }

        foreach (var item in GameUIController.Instance.GetPlayersOnBoard())
        {
            if (item.Key == data.userId)
            {
                item.Value.SetTurn(true, data.interval, data.interval);
            }
            else
            {
                item.Value.SetTurn(false);
            }
        }
        SetActionButtons(data.userId == Global._G.user.id);
    }

    public void _wc_OnUserRaise(TurnData data)
    {
        OnUserMove(data, "Tố", true);
    }

    public void _wc_OnUserCall(TurnData data)
    {
        OnUserMove(data, "Theo", true);
    }

    public void _wc_OnUserFold(TurnData data)
    {
        OnUserMove(data, "Úp bỏ", false);
        Gamer_Script gamer = GameUIController.GetPlayer(data.userId);
        if (gamer != null)
        {
            gamer.SetReady(false);
        }
    }

    /// <summary>
    /// room is the room after the betting round was settled into the pot.
    /// </summary>
    public void _wc_OnCalculatePot(TurnData data)
    {
        if (data != null && data.room != null && GameUIController.Instance != null)
        {
            GameUIController.Instance.UpdateRoom(data.room);
        }
    }

    /// <summary>
    /// userId made a move: bet is their stake in the hand after it, user their money, room the
    /// room after it. The mover's turn ends.
    /// </summary>
    private void OnUserMove(TurnData data, string content, bool isBet)
    {
        if (data == null || GameUIController.Instance == null)
        {
            return;
        }

        Gamer_Script gamer = GameUIController.GetPlayer(data.userId);
        if (gamer != null)
        {
            gamer.SetTurn(false);
            gamer.SetEffect(content, false, isBet);
            if (isBet)
            {
                gamer.SetBACAYBet(data.bet, ChipType());
            }
        }
        SetMoney(data.user);
        if (data.userId == Global._G.user.id)
        {
            SetActionButtons(false);
        }
        if (data.room != null)
        {
            GameUIController.Instance.UpdateRoom(data.room);
        }
    }
}
