/*
 * Drives one player seat. SetData fills the seat from a UserData, or hides it when the user is
 * missing or has id 0. Reset returns the seat to that empty state, and a click on the seat
 * forwards Data.id to GameUIController unless isPopup is set. SetTurn runs the turn ring as a
 * DOTween tween keyed on this component, so it can be killed later. SetChipChange, SetEffect and
 * SetCoin show per-hand results, and the rank and star sprites both come from allLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class _PlayerScript : MonoBehaviour
{
    public Image avatarImg;
    public Image coolDownImg;
    public Image ownerImg;
    public Image rankImg;
    public Sprite[] rankImgs;
    public Image starImg;
    public Sprite[] starImgs;
    public Image efxBackground;
    public Text nameTxt;
    public Text moneyTxt;
    public Text chipChangeTxt;
    public Text statusChangeTxt;
    public MessageToast userToast;
    public bool isPopup = false;
    public bool isTurn { get; set; }
    public bool isInGame { get; set; }
    public UserData Data;

    private void Awake()
    {
        Data = new UserData() { id = 0 };
        // The listener reads Data at click time, so it always sends the id of whoever sits here
        // now.
        GetComponent<Button>().onClick.AddListener(() =>
        {
            if (Data != null && GameUIController.Instance != null && !isPopup)
            {
                GameUIController.Instance.Avatar_Click(Data.id);
            }
        });
    }

    private void SetEnable(bool enable)
    {
        gameObject.SetActive(enable);
        gameObject.isStatic = !enable;
    }

    public void Reset()
    {
        Data = new UserData() { id = 0 };
        SetTurn(false, 0);
        SetEffect(string.Empty, false, false);
        SetChipChange(0, null, 0);
    }

    public void SetData(UserData u, bool _isInGame = true)
    {
        isInGame = _isInGame;
        // Only the in-game case switches the name and money texts on; passing false leaves them as
        // they were.
        if (isInGame)
        {
            nameTxt.gameObject.SetActive(true);
            moneyTxt.gameObject.SetActive(true);
        }
        if (u == null || u.id == 0)
        {
            Reset();
            SetEnable(false);
            return;
        }

        if (!gameObject.activeSelf)
        {
            SetEnable(true);
        }

        Data = null;
        Data = u;
        if (nameTxt != null && !string.IsNullOrEmpty(Data.displayName))
        {
            // Names over 15 characters are cut to 12 plus an ellipsis, so a 20-character name
            // shows as 15 characters.
            if (Data.displayName.Length > 15)
                nameTxt.text = Data.displayName.Substring(0, 12) + "...";
            else
                nameTxt.text = Data.displayName;
        }
        string avatarValue = Data.avatar;
        // A Facebook id longer than 3 characters takes priority; otherwise the sprite comes from
        // ImageSheet, and an unknown or empty key leaves the previous sprite.
        if (!string.IsNullOrEmpty(u.faceBookId) && u.faceBookId.Length > 3)
        {
            Ultility.GetFBProfilePicture(u.faceBookId, avatarImg);
        }
        else
        {
            if (!string.IsNullOrEmpty(Data.avatar) && ImageSheet.instance.avaDics.ContainsKey(avatarValue))
                avatarImg.sprite = ImageSheet.instance.avaDics[avatarValue];
        }
        SetReady(false);
        SetOwner(Data.owner);
        SetRank(Data.allLevel);
        SetStar(Data.allLevel);
    }

    public void SetTurn(bool turn, float interval = 0, float maxInterval = 30)
    {
        isTurn = turn;
        if (coolDownImg == null) return;
        if (isTurn && interval != 0)
        {
            // The ring starts at most three quarters full: interval 15 with maxInterval 30 gives
            // 0.5 * 0.75 = 0.375, tweened to 0 over 15 seconds.
            float startFill = (interval < maxInterval ? interval / maxInterval : 1) * 0.75f;
            coolDownImg.fillAmount = startFill;
            // SetId(this) lets DOTween.Kill(this) stop this tween, here before the next turn's tween and
            // in the else branch; a turn with interval 0 also lands there.
            DOTween.Kill(this);
            DOVirtual.Float(startFill, 0, interval, (float amount) =>
            {
                coolDownImg.fillAmount = amount;
            }).SetId(this);
        }
        else
        {
            DOTween.Kill(this);
            coolDownImg.fillAmount = 0;
        }
    }

    public void SetReady(bool ready)
    {
        if (avatarImg != null && isInGame)
        {
            // true gives full opacity, false an alpha of 50 out of 255.
            if (ready) avatarImg.color = new Color32(255, 255, 255, 255);
            else avatarImg.color = new Color32(255, 255, 255, 50);
        }
    }

    public void SetOwner(bool owner)
    {
        if (ownerImg != null)
        {
            ownerImg.gameObject.SetActive(owner);
        }
    }

    public void SetStatus(string str)
    {
        userToast.SetData(str);
    }

    public void SetChipChange(int coin, UserData userData, int chipType, bool isAutoHide = true)
    {
        // Only zero stays hidden: a negative amount is hidden here, then shown again below with a
        // gray gradient.
        if (coin <= 0)
        {
            chipChangeTxt.gameObject.SetActive(false);
        }
        if (coin != 0)
        {
            chipChangeTxt.gameObject.SetActive(true);
            chipChangeTxt.transform.localScale = Vector3.one;
            // Resetting the scale and killing earlier tweens keeps a pending auto-hide from
            // shrinking or hiding this new amount.
            chipChangeTxt.transform.DOKill();
            var gradient = chipChangeTxt.GetComponent<Gradient>();
            gradient.bottomVertex = coin <= 0 ? Color.gray : new Color(1, 0.8235294f, 0);
            chipChangeTxt.text = Ultility.CoinToString(coin);
            // After a 4-second delay the text shrinks to 0.3 scale over half a second, then is
            // cleared and hidden.
            if (isAutoHide)
                chipChangeTxt.transform.DOScale(Vector3.one * 0.3f, 0.5f).SetEase(Ease.OutCubic).SetDelay(4f).OnComplete(() =>
                {
                    chipChangeTxt.text = string.Empty;
                    chipChangeTxt.gameObject.SetActive(false);
                });
        }
        // chipType 0 shows koin; any other value shows gold.
        if (userData != null)
            SetCoin(chipType == 0 ? userData.koin : userData.gold);
    }

    public void SetCoin(long coin)
    {
        if (moneyTxt != null)
            moneyTxt.text = Ultility.FormatNumber(coin);
    }

    public void SetEffect(string content, bool hasEfxBg, bool win)
    {
        // Empty content is the only path that switches the background off.
        if (string.IsNullOrEmpty(content))
        {
            statusChangeTxt.gameObject.SetActive(false);
            efxBackground.gameObject.SetActive(false);
            return;
        }
        if (statusChangeTxt != null)
        {
            statusChangeTxt.gameObject.SetActive(true);
            statusChangeTxt.text = content;
            statusChangeTxt.GetComponent<Gradient>().bottomVertex = !win ? Color.gray : new Color(1, 0.8235294f, 0);
            if (hasEfxBg && efxBackground != null)
                efxBackground.gameObject.SetActive(true);
        }
    }

    public void SetRank(int level)
    {
        // Levels are capped at 40 before dividing: 7 gives sprite 0, 27 gives 2, and 40 or more
        // gives 4, so rankImgs needs five sprites.
        var index = Mathf.Min(level, 40) / 10;
        rankImg.sprite = rankImgs[index];
    }

    public void SetStar(int level)
    {
        if (level == 0)
        {
            starImg.sprite = starImgs[0];
            return;
        }
        // Nonzero levels use the last digit plus one: 27 gives 8 and 30 gives 1, so starImgs needs
        // eleven sprites.
        var index = level % 10 + 1;
        starImg.sprite = starImgs[index];
    }
}
