/*
 * Runs the mini poker panel. SpinBtn_Click (the end of the lever animation) asks the server for a
 * hand; StartMatch takes the result: the reel scrolls onto the five dealt cards (data.cards,
 * each packed as rank * 4 + suit, as MiniPokerLoopingList reads them) and, when it stops, the
 * balances go to every open screen and the winnings show as toasts, with an effect for a jackpot.
 * The jackpot label climbs toward the latest server value as the wheel's does. isSpin blocks a
 * second spin and delays leaving until the reel stops.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MiniPoker : MonoBehaviour
{
    public Text jackpotTxt;
    public MiniPokerLoopingList loopingList;
    public Transform gameTransform;
    public bool isShow;
    public bool isSpin;
    public float spinTime = 2f;

    private Animator anim;
    private int currentJackpot;
    private int nextJackpot;
    private int stepJackpot;
    private bool isQuit;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    private void FixedUpdate()
    {
        if (currentJackpot < nextJackpot && isShow)
        {
            currentJackpot += stepJackpot;
        }
        else
        {
            currentJackpot = nextJackpot;
        }
        jackpotTxt.text = Ultility.CoinToStringNoMark(currentJackpot);
    }

    public void Show()
    {
        isQuit = false;
        isShow = true;
        if (anim != null)
        {
            anim.SetBool("isShow", true);
        }
    }

    public void Hide()
    {
        isShow = false;
        if (anim != null)
        {
            anim.SetBool("isShow", false);
        }
    }

    public void SetJackpot(int jackpot)
    {
        nextJackpot = jackpot;
        if (currentJackpot == 0)
        {
            currentJackpot = jackpot;
        }
        stepJackpot = Mathf.Max(Mathf.FloorToInt((nextJackpot - currentJackpot) * Time.deltaTime / 2f), 1);
    }

    public void CloseBtn_Click()
    {
        // While the reel turns, leaving waits for SpinDone.
        if (isSpin)
        {
            UIHelper.Toast("Bạn sẽ rời game sau khi vòng quay kết thúc.").gameObject.transform.SetParent(gameTransform);
            isQuit = true;
        }
        else
        {
            BuildWarpHelper.MINI_UnSub(MINIGAME_ID.MINI_POKER, () =>
            {
                UIHelper.Log("MINI_UnSub is timeout!", true);
            });
        }
    }

    public void SpinBtn_Click()
    {
        if (isSpin)
        {
            UIHelper.Toast("Vui lòng chờ...").gameObject.transform.SetParent(gameTransform);
        }
        else
        {
            BuildWarpHelper.MINI_StartMatch(MINIGAME_ID.MINI_POKER, () =>
            {
                UIHelper.Log("MINI_StartMatch is timeout!", true);
            });
        }
    }

    /// <summary>
    /// Minigame calls this with a round result while the panel is shown.
    /// </summary>
    public void StartMatch(Mini_RootData data)
    {
        SetJackpot(data.jackpot);
        isSpin = true;
        int gold = data.gold;
        int koin = data.koin;
        int winChips = data.winChips;
        int winGolds = data.winGolds;
        bool isWinJackpot = data.isWinJackpot;
        int[] cards = data.cards ?? new int[0];

        // The reel is shown and the last hand hidden while it turns; DoSpin swaps them back.
        loopingList.gameObject.SetActive(true);
        loopingList.resultPanel.SetActive(false);
        StartCoroutine(loopingList.DoSpin(spinTime, cards));

        // DoSpin waits 0.1 s, scrolls for spinTime and settles for up to 0.6 s.
        DOVirtual.DelayedCall(spinTime + 0.8f, () =>
        {
            SpinDone(gold, koin);

            if (isWinJackpot)
            {
                var spritename = "slot_win_1";
                Minigame.CreateSpecialEfx(ImageSheet.instance.slotDics.ContainsKey(spritename) ? ImageSheet.instance.slotDics[spritename] : null, string.Empty, gameTransform);
            }

            if (winChips > 0)
            {
                var toast = UIHelper.Toast(Ultility.CoinToString(winChips) + Global._G.chipName);
                toast.gameObject.transform.SetParent(gameTransform);
                toast.SetType(ToastType.GREEN);
                toast.transform.position += Vector3.up * 40.0f;
                toast.transform.DOMoveY(toast.transform.position.y + 50.0f, 1.0f).SetDelay(1.0f);
            }

            if (winGolds > 0)
            {
                var cb = new TweenCallback(() =>
                {
                    var toast = UIHelper.Toast(Ultility.CoinToString(winGolds) + Global._G.goldName);
                    toast.gameObject.transform.SetParent(gameTransform);
                    toast.SetType(ToastType.RED);
                    toast.transform.position += Vector3.up * 40.0f;
                    toast.transform.DOMoveY(toast.transform.position.y + 50.0f, 1.0f).SetDelay(1.0f);
                });

                if (winChips > 0)
                {
                    DOVirtual.DelayedCall(1.15f, cb);
                }
                else
                {
                    cb.Invoke();
                }
            }
        }).SetId(Minigame.MinigameTweenId);
    }

    /// <summary>
    /// Stores the server's balances on the user and shows them on whichever screens are open, as
    /// LuckySpin does.
    /// </summary>
    private void SpinDone(int gold, int koin)
    {
        isSpin = false;
        Global._G.user.gold = gold;
        Global._G.user.koin = koin;

        if (list_game.instance != null)
        {
            list_game.instance.gold.text = Global._G.user.gold.FormatNumber();
            list_game.instance.koin.text = Global._G.user.koin.FormatNumber();
        }

        if (GameUIController.Instance != null)
        {
            GameUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);
        }

        if (XocdiaUIController.Instance != null)
        {
            XocdiaUIController.Instance.currentUser.SetCoin(Global._G.currentRoom.room.chipType == 1 ? Global._G.user.gold : Global._G.user.koin);
        }

        if (SlotUIController.Instance != null)
        {
            SlotUIController.Instance.userCoinText.text = gold.FormatNumber();
        }

        if (isQuit)
        {
            CloseBtn_Click();
            isQuit = false;
        }
    }
}
