/*
 * Drives the slot room screen through static methods that act on the single live instance. Each
 * method logs and returns when that instance is missing. Network handlers push room data, jackpot,
 * win and coin values, reel faces, paying lines and history into the shown reels and texts. A spin
 * runs in order: DoSpin marks the spin as running, ShowLine plays the lines one after another,
 * then a delayed call reaches OnSpinCompleted. That call either auto-spins again or leaves the
 * room when BackClick asked to leave during the spin. Update moves the jackpot display a step at a
 * time toward the latest value.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SlotUIController : MonoBehaviour
{
    /// <summary>
    /// Tag on the spin-completion delayed call, so ResetSpin can kill it with all other tweens
    /// carrying this tag.
    /// </summary>
    public static readonly string slotMachineDoTweenId = "SlotMachine";

    /// <summary>
    /// Set in Awake, and the static methods below act on it.
    /// </summary>
    public static SlotUIController Instance;
    public Text userCoinText;
    public Text jackPotText;
    public Text winText;

    public SlotMachine slotMachine;
    public _SlotBehaviourScript slotBehavior;
    public _HuHistory_BehaviourScript HuHistory;
    public _UserHistory_BehaviourScript UserHistory;
    public PopUpBehaviourScript popup;

    public GameObject specialEfxPrefabs;
    public GameObject coinRainEfxPrefab;
    public Transform userCoinTransform;
    
    public GameObject popupTopup;

    private RoomInfo roomData;

    // jackpot
    private int currentJackpot;
    /// <summary>
    /// Target value of the jackpot counter; Update adds stepJackpot to currentJackpot each frame
    /// until it reaches this.
    /// </summary>
    private int nextJackpot;
    private int stepJackpot;

    private bool isQuit;
    private GameObject topupPopup;

    private void Awake()
    {
        Instance = this;
        // Sets UIHelper.pixelsPerUnit, which CreateSpecialEfx uses to size its effects.
        UIHelper.Init(gameObject);
        // A pool of one coin-rain object; Spawn and Recycle in CreateCoinRainEfx take from it and
        // give back to it.
        ObjectPoolExtensions.CreatePool(coinRainEfxPrefab, 1);

        userCoinText.text = Ultility.CoinToStringNoMark(Global._G.user.gold);

        // Start and target are equal, so the counter starts still until SetJackPot raises the
        // target.
        currentJackpot = Global._G.currentRoom.room.funds;
        nextJackpot = currentJackpot;

        isQuit = false;
    }

    private void Start()
    {
        slotBehavior.UpdateUI();
    }

    private void Update()
    {
        // update jackpot
        if (currentJackpot < nextJackpot)
        {
            // Adding a whole step can overshoot the target; the next frame's else branch then
            // snaps it back down.
            currentJackpot += stepJackpot;
        }
        else
        {
            currentJackpot = nextJackpot;
        }

        jackPotText.text = Ultility.CoinToStringNoMark(currentJackpot);

        // debug
        if (Input.GetButtonDown("Jump"))
        {
            CreateCoinRainEfx();
        }
    }

    #region main-methods
    /// <summary>
    /// Effects are sized in canvas pixels: a sprite 2 units tall with pixelsPerUnit 108 gets a
    /// height of 216.
    /// </summary>
    public static void CreateSpecialEfx(Sprite sprite, string content)
    {
        GameObject go = Instantiate(Instance.specialEfxPrefabs, Vector2.zero, Quaternion.identity);
        if (sprite != null)
        {
            go.GetComponent<RectTransform>().sizeDelta = sprite.bounds.size * UIHelper.pixelsPerUnit;
        }
        go.transform.SetParent(Instance.slotBehavior.transform, false);
        SpecialEffect se = go.GetComponent<SpecialEffect>();
        se.SetData(sprite, content, Vector3.zero);
    }

    public static void CreateCoinRainEfx()
    {
        Vector3 fromPos = new Vector2(0f, -1.5f);

        // Comes from the one-slot pool made in Awake and goes back to it when the tween completes.
        GameObject go = Instance.coinRainEfxPrefab.Spawn();
        go.transform.SetParent(Instance.slotBehavior.transform, false);
        go.transform.rotation = Quaternion.Euler(Vector3.left * 60);
        go.transform.position = fromPos;

        // Moves the tilted coin rain to z = 0 over 2.5 seconds, then recycles it.
        go.transform.DOMoveZ(0, 2.5f, false).OnComplete(() =>
        {
            go.Recycle();
        });
    }

    public static void SetRoomData(RoomInfo roomData)
    {
        if (Instance != null)
        {
            Instance.roomData = roomData;
            Instance.popup.SetRoomId(roomData.id);
        }
        else
        {
            UIHelper.Log("SetRoomData: SlotUIController has been destroyed");
        }
    }

    public static RoomInfo GetRoomData()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: SlotUIController has been destroyed");
            return null;
        }

        return Instance.roomData;
    }

    public static void SetJackPot(int roomId, int jackpot)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetJackPot: SlotUIController is not exist");
            return;
        }

        // Updates for other rooms, or arriving before SetRoomData, are ignored.
        if (Instance.roomData != null && Instance.roomData.id == roomId)
        {
            Instance.nextJackpot = jackpot;
            // A zero counter snaps straight to the first value instead of climbing up from zero.
            if (Instance.currentJackpot == 0)
            {
                Instance.currentJackpot = jackpot;
            }
            // Sets the step so the climb lasts about 2 / deltaTime² frames, and at least one coin
            // per frame. For example, 1000 left at deltaTime 0.02 gives floor(1000 × 0.02 / 2) =
            // 10 per frame, which is about 100 frames.
            Instance.stepJackpot = Mathf.Max(Mathf.FloorToInt((Instance.nextJackpot - Instance.currentJackpot) * Time.deltaTime / 2), 1);
        }
    }

    public static void SetWinCoinAndSpinAndUserCoin(int chip, int freeSpin, int userCoin)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetWinCoinAndSpin: SlotUIController is not exist");
            return;
        }

        Instance.winText.text = Ultility.FormatNumber(chip);
        Instance.slotBehavior.FreeValue = freeSpin;
        Instance.userCoinText.text = Ultility.CoinToStringNoMark(userCoin);
    }

    public static void DoSpin(List<int[]> faces)
    {
        if (Instance == null)
        {
            UIHelper.Log("DoSpin: SlotUIController is not exist");
            return;
        }

        // Set before the reels start, so a BackClick during the spin delays leaving the room.
        Instance.slotBehavior.isSpining = true;

        Instance.slotMachine.Spin(faces);
    }

    public static void ShowLine(List<PayLine> payLines)
    {
        if (Instance == null)
        {
            UIHelper.Log("ShowLine: SlotUIController is not exist");
            return;
        }

        // show win line
        for (int i = 0; i < payLines.Count; i++)
        {
            // Each line starts 0.7 s after the one before it: 0, 0.7, 1.4 s and so on.
            Instance.slotBehavior.ShowLine(payLines[i].line, i * 0.7f);
            Instance.slotMachine.ShowLine(payLines[i].matched, i * 0.7f);
        }
        
        // Clears the matched highlight after the last line. With 3 lines this is at 2.1 s.
        Instance.slotMachine.ShowLine(null, payLines.Count * 0.7f);

        // check stop
        float delay = Mathf.Min(payLines.Count + 1, 3);

        // The true argument makes the delay ignore time scale. The id lets ResetSpin cancel it
        // before it fires.
        DOVirtual.DelayedCall(delay, () =>
        {
            OnSpinCompleted();
        }, true).SetId(slotMachineDoTweenId);
    }

    public static void OnSpinCompleted()
    {
        if (Instance == null)
        {
            UIHelper.Log("OnSpinCompleted: SlotUIController is not exist");
            return;
        }
        Instance.slotBehavior.isSpining = false;
        
        if (Instance.isQuit)
        {
            // isQuit is set only while spinning; isSpining is now false, so BackClick takes the
            // leave-room branch.
            Instance.BackClick();
        }
        else
        {
            Instance.slotBehavior.AutoSpin();
            Instance.winText.text = "0";
        }
    }

    public static void ResetSpin()
    {
        // tắt tất cả DOTween
        DOTween.Kill(slotMachineDoTweenId);
        if (Instance == null)
        {
            UIHelper.Log("ResetSpin: SlotUIController is not exist");
            return;
        }
        Instance.slotMachine.ShowLine(null, 0);
        Instance.winText.text = "0";
    }

    public static void SetHistory(List<SlotHistory> hisData, bool isHuHis)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetHistory: Game UI Controller has been destroyed");
            return;
        }

        if (hisData != null)
        {
            if (isHuHis)
            {
                Instance.HuHistory.FillData(hisData);
            }
            else
            {
                Instance.UserHistory.FillSlotHistoryData(hisData);
            }
        }
    }
    #endregion

    #region btn-clicks
    public void BuyCoinClick()
    {
        if (topupPopup == null)
        {
            // Created once on first click and reused after that.
            topupPopup = Instantiate(popupTopup);
            topupPopup.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        }

        topupPopup.GetComponent<popup_topup>().OnShow();
    }

    public void BackClick()
    {
        // Leaving is put off until OnSpinCompleted calls this again.
        if (slotBehavior.isSpining)
        {
            isQuit = true;
            UIHelper.Toast("Bạn sẽ rời phòng sau khi kết thúc quay");
        }
        else
        {
            // Cleared so a later spin does not leave again.
            isQuit = false;

            // The callback runs only when leaving the room times out.
            BuildWarpHelper.LeaveRoom(() =>
            {
                UIHelper.Log("Leave room is timeout");
            });
        }
    }

    public void SettingClick() {
    }
    #endregion

}
