/*
 * Runs the lucky wheel panel: the buttons ask the server to spin or leave, StartMatch takes the
 * result and turns two circles onto the faces it names, and SpinDone then writes the new balances
 * into every open screen. The jackpot label climbs toward the latest server value in FixedUpdate,
 * using a step chosen by SetJackpot. isSpin blocks a second spin while one is running and delays
 * leaving until the wheel stops. isQuit carries that delayed leave request into SpinDone.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LuckySpin : MonoBehaviour
{
    public Text jackpotTxt;

    public GameObject largeCircle;
    public GameObject smallCircle;
    public bool isShow;
    public bool isSpin;
    public Transform gameTransform;
    public Animator maskAnim;

    private Animator anim;
    private int currentJackpot;
    private int nextJackpot;
    private int stepJackpot;
    private bool isQuit;

    private void Awake()
    {
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Adds stepJackpot each fixed tick while the panel is shown. An overshoot, or a hidden panel,
    /// snaps the value straight to nextJackpot on the next tick.
    /// </summary>
    private void FixedUpdate()
    {
        if(currentJackpot < nextJackpot && isShow)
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
        anim.SetBool("isShow", true);
        maskAnim.SetBool("isFade", false); 
    }

    public void Hide()
    {
        isShow = false;
        anim.SetBool("isShow", false);
    }

    public void SetJackpot(int jackpot)
    {
        nextJackpot = jackpot;
        // A zero current value means nothing has been shown yet, so the first jackpot appears at
        // once instead of counting up from zero.
        if (currentJackpot == 0)
        {
            currentJackpot = jackpot;
        }
        // The step is the gap times Time.deltaTime at call time, divided by two, with a minimum of
        // 1. Going from 1000 to 1600 with a delta of 0.02 gives floor(600 * 0.02 / 2) = 6 per
        // tick. A falling jackpot gives a step of 1, and FixedUpdate just snaps down.
        stepJackpot = Mathf.Max(Mathf.FloorToInt((nextJackpot - currentJackpot) * Time.deltaTime / 2f), 1);
    }

    public void CloseBtn_Click()
    {
        // While the wheel turns, the close request is only remembered; SpinDone replays it once
        // the spin ends.
        if (isSpin)
        {
            UIHelper.Toast("Bạn sẽ rời game sau khi vòng quay kết thúc.").gameObject.transform.SetParent(gameTransform);
            isQuit = true;
        }
        else
        {
            BuildWarpHelper.MINI_UnSub(MINIGAME_ID.MINI_SPIN, () =>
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
            BuildWarpHelper.MINI_StartMatch(MINIGAME_ID.MINI_SPIN, () =>
            {
                UIHelper.Log("MINI_StartMatch is timeout!", true);
            });
        }
    }

    /// <summary>
    /// Minigame calls this with a round result. It marks the wheel as spinning and fades the mask
    /// in until shortly before the wheel stops.
    /// </summary>
    public void StartMatch(Mini_RootData data)
    {
        maskAnim.SetBool("isFade", true);
        SetJackpot(data.jackpot);
        isSpin = true;
        int gold = data.gold;
        int koin = data.koin;
        int winChips = data.winChips;
        int winGolds = data.winGolds;
        bool isWinJackpot = data.isWinJackpot;
        // A missing vi gives face 0 for both circles.
        int xVi = data.vi != null ? data.vi.largFace : 0;
        int yVi = data.vi != null ? data.vi.smallFace : 0;

        // Stops any earlier rotation so a new result does not fight an unfinished tween.
        largeCircle.transform.DOKill();
        smallCircle.transform.DOKill();
        if (isShow)
        {
            // Random.Range on ints excludes the upper bound, so each circle adds 3 to 7 extra full
            // turns.
            int largeExtraTurns = UnityEngine.Random.Range(3, 8);
            int smallExtraTurns = UnityEngine.Random.Range(3, 8);
            // The large circle moves 30 degrees per face and the small circle 45 degrees per face
            // in the opposite direction. For largFace 4 with 5 extra turns the target is 90 + 1800
            // = 1890 degrees, which rests at the same 90 degrees the hidden branch sets directly.
            largeCircle.transform.DORotate(Vector3.forward * ((xVi - 1) * 30 + 360 * largeExtraTurns), 3f, RotateMode.FastBeyond360).SetEase(Ease.OutQuart).SetId(Minigame.MinigameTweenId);
            smallCircle.transform.DORotate(Vector3.back * ((1 - yVi) * 45 + 360 * smallExtraTurns), 3f, RotateMode.FastBeyond360).SetEase(Ease.OutQuart).SetId(Minigame.MinigameTweenId);
            DOVirtual.DelayedCall(2.5f, () =>
            {
                maskAnim.SetBool("isFade", false);
            });
            // Fires at 3 seconds, the length of both rotations, so balances and win effects appear
            // as the wheel stops.
            DOVirtual.DelayedCall(3, () =>
            {
                SpinDone(gold, koin);

                #region show effect and toast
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

                    // When a chip toast is shown, the gold toast waits 1.15 seconds so the two do
                    // not appear together at the same raised position.
                    if (winChips > 0)
                    {
                        DOVirtual.DelayedCall(1.15f, cb);
                    }
                    else
                    {
                        cb.Invoke();
                    }
                }
                #endregion
            }).SetId(Minigame.MinigameTweenId);
        }
        else
        {
            // A hidden panel skips the animation and effects, but the circles still land on the
            // result and the balances are still applied.
            largeCircle.transform.rotation = Quaternion.Euler(Vector3.forward * (xVi - 1) * 30);
            smallCircle.transform.rotation = Quaternion.Euler(Vector3.back * (1 - yVi) * 45);
            SpinDone(gold, koin);
        }
    }

    /// <summary>
    /// Clears isSpin and stores the server's gold and koin on the user. It then pushes them to
    /// whichever lobby, game table, xoc dia and slot screens exist. Table screens show gold when
    /// the room's chipType is 1 and koin otherwise; the slot screen always shows gold.
    /// </summary>
    private void SpinDone(int gold, int koin)
    {
        #region Update user coin UI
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
        #endregion

        // isSpin is already false here, so CloseBtn_Click unsubscribes instead of deferring again.
        if (isQuit)
        {
            CloseBtn_Click();
            isQuit = false;
        }
    }
}
