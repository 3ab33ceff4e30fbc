/*
 * The slot room's control panel: the spin button, the auto-spin toggle, the stake and free-spin
 * labels and the drawings of the paying lines (line n is lines[n - 1]). SpinClick starts a spin
 * by asking the server (SLOT START_MATCH); isSpining then stays set until SlotUIController ends
 * the spin, a failure frees it, or the request times out. AutoSpin, called when a spin ends,
 * spins again while free spins are left or the auto toggle is on. ShowLine draws one paying line
 * for lineTime seconds after a delay.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class _SlotBehaviourScript : MonoBehaviour
{
    public Button spinBtn;
    public Toggle autoToggle;
    public Text betTxt;
    public Text freeTxt;
    public GameObject[] lines;
    public float lineTime = 0.7f;

    public bool isSpining;

    private int freeValue;

    public int FreeValue
    {
        get { return freeValue; }
        set
        {
            freeValue = value;
            freeTxt.text = freeValue > 0 ? freeValue.ToString() : string.Empty;
        }
    }

    private void Awake()
    {
        spinBtn.onClick.AddListener(SpinClick);
    }

    public void UpdateUI()
    {
        betTxt.text = Ultility.CoinToStringNoMark(Global._G.currentRoom.room.bet);
        FreeValue = freeValue;
        foreach (var line in lines)
        {
            line.SetActive(false);
        }
    }

    public void SpinClick()
    {
        if (isSpining)
        {
            UIHelper.Toast("Vui lòng chờ...");
            return;
        }
        Spin();
    }

    public void AutoSpin()
    {
        if (FreeValue > 0 || autoToggle.isOn)
        {
            Spin();
        }
    }

    /// <summary>
    /// Called when the server refuses the spin: the spin is over and auto-spin stops.
    /// </summary>
    public void SpinFailed()
    {
        isSpining = false;
        autoToggle.isOn = false;
    }

    public void ShowLine(int line, float delay)
    {
        if (line < 1 || line > lines.Length)
        {
            return;
        }

        GameObject go = lines[line - 1];
        DOVirtual.DelayedCall(delay, () =>
        {
            go.SetActive(true);
            DOVirtual.DelayedCall(lineTime, () => go.SetActive(false)).SetId(SlotUIController.slotMachineDoTweenId);
        }).SetId(SlotUIController.slotMachineDoTweenId);
    }

    private void Spin()
    {
        SlotUIController.ResetSpin();
        foreach (var line in lines)
        {
            line.SetActive(false);
        }

        isSpining = true;
        BuildWarpHelper.SLOT_StartMatch(() =>
        {
            UIHelper.Log("SLOT_StartMatch is time out", true);
            isSpining = false;
        });
    }
}
