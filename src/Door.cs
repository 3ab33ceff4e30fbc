/*
 * Represents one betting area. It counts chips per column, keeps lists of chips placed in columns
 * and in the open area, and shows total and own bets rounded down to 500. It fades the area
 * relative to its original background alpha and shows or hides the win effect and lucky-multiplier
 * label. Reset clears the counts and lists at once but hides the win effect only after two
 * seconds.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Door : MonoBehaviour
{
    public Transform[] chipsTransform;
    public Text txtAllBet;
    public Text txtOwnerBet;
    public Text txtLucky;
    public Animator winEfx;
    public Image background;
    public Image image;
    public int[] chipPerColumns;
    public List<ChipSprite> chipOnColumn;
    public List<ChipSprite> chipOnArea;
    private float bgAlpha;

    void Start()
    {
        chipOnColumn = new List<ChipSprite>();
        chipOnArea = new List<ChipSprite>();
        // Five counters: AddChip treats index 4 as the open area and lower indexes as columns. Any
        // index above 4 falls outside the array.
        chipPerColumns = new int[5];
        // Saves the background's starting alpha so SetAlpha scales relative to it instead of
        // overwriting it.
        bgAlpha = background.color.a;
    }

    public int ChipCountAt(int column)
    {
        return chipPerColumns[column];
    }

    public void AddChip(int column, ChipSprite chip, bool addToList = true)
    {
        chipPerColumns[column]++;
        // The count always increases. Area chips are always listed, while column chips are listed
        // only when addToList is true.
        if (column >= 4)
        {
            chipOnArea.Add(chip);
        }
        else if (addToList)
        {
            chipOnColumn.Add(chip);
        }
    }

    public void SetAlpha(float alpha)
    {
        Color colorBg = this.background.color;
        Color colorImage = image.color;
        // For example, an alpha of 0.5 with a saved bgAlpha of 0.8 gives a background alpha of 0.4
        // and an image alpha of 0.5.
        colorBg.a = alpha * bgAlpha;
        colorImage.a = alpha;
        background.color = colorBg;
        image.color = colorImage;
    }

    public void SetAllBet(int bet)
    {
        // The integer division already floors, so 1234 becomes 2 × 500 = 1000. Any "+" that
        // CoinToString produces is then removed.
        int rounded = Mathf.FloorToInt(bet / 500) * 500;
        txtAllBet.text = Ultility.CoinToString(rounded).Replace("+", string.Empty);
    }

    public void SetOwnerBet(int bet)
    {
        int rounded = Mathf.FloorToInt(bet / 500) * 500;
        txtOwnerBet.text = Ultility.CoinToString(rounded).Replace("+", string.Empty);
    }

    public void Reset()
    {
        for (int i = 0; i < chipPerColumns.Length; i++)
        {
            chipPerColumns[i] = 0;
        }

        chipOnArea.Clear();
        chipOnColumn.Clear();

        // Counters and lists clear immediately, and the win effect shrinks away two seconds later.
        // Chip objects are only dropped from the lists, not recycled, here.
        DOVirtual.DelayedCall(2f, () => { SetWin(false); });
    }

    public void SetWin(bool win)
    {
        if (win)
        {
            winEfx.gameObject.SetActive(win);
            winEfx.transform.DOKill();
            winEfx.transform.localScale = Vector3.zero;
            winEfx.transform.DOScale(Vector3.one, .3f);
        }
        else
        {
            if (winEfx.gameObject.activeSelf)
            {
                winEfx.transform.DOKill();
                winEfx.transform.DOScale(Vector3.zero, .3f).OnComplete(() =>
                {
                    winEfx.gameObject.SetActive(false);
                });
            }
        }
    }

    public void SetLucky(bool isShow, int rate = 2, float delay = 0f)
    {
        if (!isShow)
        {
            txtLucky.gameObject.SetActive(false);
            return;
        }

        txtLucky.gameObject.SetActive(true);
        txtLucky.text = "x" + rate;
        // Delayed hides are tagged with this Door, so a new show cancels an older pending hide. A
        // delay of 0 keeps the label until SetLucky(false) is called.
        DOTween.Kill(this, false);
        if (delay != 0f)
        {
            DOVirtual.DelayedCall(delay, () =>
                txtLucky.gameObject.SetActive(false)).SetId(this);
        }
    }
}
