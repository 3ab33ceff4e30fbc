/*
 * Hosts the mini-game menu and routes server messages to the wheel and mini poker. ShowGame
 * records the chosen game in currentMinigame.id and subscribes. _wc_OnMinigameResponse then uses
 * that id and the message type to show, hide, start a round or fill a history list, while room
 * changes only refresh the jackpot. NONE in that id means no game is joined, which also decides
 * whether the fade cover stays up. Reset tears everything down and deactivates the object, which
 * drops the event handlers through OnDisable.
 */
using DG.Tweening;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class Minigame : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. CreateSpecialEfx reads its prefab, so it needs a Minigame that has already
    /// woken.
    /// </summary>
    public static Minigame Instance;
    public static readonly string MinigameTweenId = "MinigameTweenId";
    public Image fadeCover;
    public LuckySpin luckySpin;
    public MiniPoker miniPoker;
    public melderia_taixiu taixiu;

    public Mini_RootData currentMinigame;
    public _HuHistory_BehaviourScript jackpotHistory;
    public _UserHistory_BehaviourScript userHistory;

    public PopUpBehaviourScript popup;
    
    public GameObject specialEfxPrefabs;
    /// <summary>
    /// Spawns the effect prefab under the given transform and, when a sprite is given, sizes it to
    /// the sprite's bounds in UI pixels. It then passes the sprite and text to SpecialEffect;
    /// LuckySpin uses this for a jackpot win.
    /// </summary>
    public static void CreateSpecialEfx(Sprite sprite, string content, Transform transform)
    {
        var instance = Instantiate(Instance.specialEfxPrefabs, Vector2.zero, Quaternion.identity);
        if(sprite != null)
        {
            instance.GetComponent<RectTransform>().sizeDelta = sprite.bounds.size * UIHelper.pixelsPerUnit;
        }
        // Passing false keeps the prefab's local placement relative to the new parent instead of
        // its world position.
        instance.transform.SetParent(transform, false);
        var special = instance.GetComponent<SpecialEffect>();
        special.SetData(sprite, content, Vector3.zero);
    }

    private Animator minigameAnim;
    private bool isShow;

    private void Awake()
    {
        Instance = this;
        minigameAnim = GetComponent<Animator>();
    }

    private void OnEnable()
    {
        if (TemplateWarpClient._wc != null)
        {
            TemplateWarpClient._wc.OnMinigameResponse += _wc_OnMinigameResponse;
            TemplateWarpClient._wc.OnMiniRoomChanged += _wc_OnMiniRoomChanged;
        }

        // Each enable starts with no game joined.
        currentMinigame = new Mini_RootData();
        currentMinigame.id = MINIGAME_ID.NONE;
    }

    private void OnDisable()
    {
        if (TemplateWarpClient._wc != null)
        {
            TemplateWarpClient._wc.OnMinigameResponse -= _wc_OnMinigameResponse;
            TemplateWarpClient._wc.OnMiniRoomChanged -= _wc_OnMiniRoomChanged;
        }
    }

    private void _wc_OnMiniRoomChanged(Mini_RootData data)
    {
        // Jackpot updates are ignored until a game is joined, and they only go to a panel that is
        // showing.
        if (currentMinigame.id != MINIGAME_ID.NONE)
        {
            if (luckySpin.isShow == true)
            {
                luckySpin.SetJackpot(data.jackpot);
            }
            if (miniPoker.isShow)
            {
                miniPoker.SetJackpot(data.jackpot);
            }
        }
    }

    private void _wc_OnMinigameResponse(Mini_RootData data)
    {
        // A null message hides the wheel and the menu, and returns before data.type is read.
        if (data == null)
        {
            if (luckySpin.isShow)
            {
                luckySpin.Hide();
            }
            HideMenu();
            return;
        }

        // Type 23 opens the joined game. The wheel shows the first two popup tabs in a two-cell
        // layout and mini poker the first three in three cells, so popup.tabs needs at least five
        // entries.
        if (data.type == (int)MINIGAME.SUBSCRIBE_ROOM)
        {
            if (currentMinigame.id == MINIGAME_ID.MINI_SPIN)
            {
                luckySpin.Show();
                luckySpin.SetJackpot(data.jackpot);
                popup.tabs[0].gameObject.SetActive(true);
                popup.tabs[1].gameObject.SetActive(true);
                popup.tabs[2].gameObject.SetActive(false);
                popup.tabs[3].gameObject.SetActive(false);
                popup.tabs[4].gameObject.SetActive(false);
                popup.SetCellSize(2);
            }

            if (currentMinigame.id == MINIGAME_ID.MINI_POKER)
            {
                miniPoker.Show();
                miniPoker.SetJackpot(data.jackpot);
                popup.tabs[0].gameObject.SetActive(true);
                popup.tabs[1].gameObject.SetActive(true);
                popup.tabs[2].gameObject.SetActive(true);
                popup.tabs[3].gameObject.SetActive(false);
                popup.tabs[4].gameObject.SetActive(false);
                popup.SetCellSize(3);
            }
        }
        else if (data.type == (int)MINIGAME.UNSUBSCRIBE_ROOM)
        {
            // Type 24 closes whichever game is joined and clears the id, so HideMenu then drops
            // the fade cover.
            if (currentMinigame.id == MINIGAME_ID.MINI_SPIN)
            {
                if (luckySpin.isShow)
                {
                    luckySpin.Hide();
                }
            }
            else if (currentMinigame.id == MINIGAME_ID.MINI_POKER)
            {
                if (miniPoker.isShow)
                {
                    miniPoker.Hide();
                }
            }

            currentMinigame.id = MINIGAME_ID.NONE;
            HideMenu();
        }
        else if (data.type == (int)MINIGAME.START_MATCH)
        {
            // Type 202 carries a round result and goes only to the joined game's panel, and only
            // when that panel is showing.
            if (currentMinigame.id == MINIGAME_ID.MINI_SPIN)
            {
                if (luckySpin.isShow && data != null)
                {
                    luckySpin.StartMatch(data);
                }
            }
            else if(currentMinigame.id == MINIGAME_ID.MINI_POKER)
            {
                if (miniPoker.isShow && data != null)
                {
                    miniPoker.StartMatch(data);
                }
            }
        }
        else if (data.type == (int)MINIGAME.GET_JACKPOT_HISTORY)
        {
            // Type 221 fills the jackpot list the same way for either game.
            jackpotHistory.FillData(data.history);
        }
        else if (data.type == (int)MINIGAME.GET_USER_HISTORY)
        {
            // Type 222 history is filled in the layout of the game currently joined.
            if (currentMinigame.id == MINIGAME_ID.MINI_POKER)
            {
                userHistory.FillMiniPokerHistoryData(data.history);
            }
            if (currentMinigame.id == MINIGAME_ID.MINI_SPIN)
            {
                userHistory.FillLuckySpinHistoryData(data.history);
            }
        }
    }

    public void Reset()
    {
        if (luckySpin.isShow)
        {
            luckySpin.Hide();
        }

        if (miniPoker.isShow)
        {
            miniPoker.Hide();
        }

        taixiu.gameObject.SetActive(false);
        currentMinigame.id = MINIGAME_ID.NONE;
        HideMenu();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the menu; the fade cover follows the menu state.
    /// </summary>
    public void ShowMenu()
    {
        isShow = !isShow;
        minigameAnim.SetBool("isShow", isShow);
        fadeCover.gameObject.SetActive(isShow);
    }

    /// <summary>
    /// Closes the menu but leaves the fade cover up while a game is joined.
    /// </summary>
    public void HideMenu()
    {
        if (isShow)
        {
            isShow = false;
            minigameAnim.SetBool("isShow", false);
        }
        fadeCover.gameObject.SetActive(currentMinigame.id != MINIGAME_ID.NONE);
    }

    public void ShowGame(int gameType)
    {
        // With a game joined, the only request allowed through is opening mini poker again while
        // already in mini poker. Anything else hides the menu and shows a toast.
        if (currentMinigame.id != MINIGAME_ID.NONE)
        {
            if(currentMinigame.id != MINIGAME_ID.MINI_POKER || gameType != 0)
            {
                HideMenu();
                UIHelper.Toast("Bạn đang tham gia minigame...").gameObject.transform.SetParent(transform);
                return;
            }
        }

        switch (gameType)
        {
            case 0:
                BuildWarpHelper.MINI_Sub(MINIGAME_ID.MINI_POKER, 100, 1, () =>
                {
                    UIHelper.Log("MINI_Sub  MINI_SPIN is time out", true);
                    currentMinigame.id = MINIGAME_ID.NONE;
                });
                // The id is set right after sending the subscribe, so the type 23 answer finds it.
                // The timeout callback resets it to NONE.
                currentMinigame.id = MINIGAME_ID.MINI_POKER;
                break;
            case 1:
                
                BuildWarpHelper.MINI_Sub(MINIGAME_ID.MINI_SPIN, 0, 1, () =>
                {
                    UIHelper.Log("MINI_Sub  MINI_SPIN is time out", true);
                    currentMinigame.id = MINIGAME_ID.NONE;
                });
                currentMinigame.id = MINIGAME_ID.MINI_SPIN;
                break;
            // The taixiu object is activated and subscribed directly and never sets
            // currentMinigame.id.
            case 2:
                taixiu.gameObject.SetActive(true);
                taixiu.subscribe();
                break;
        }
        HideMenu();
    }

    /// <summary>
    /// Asks for the joined game's jackpot history, which arrives as a type 221 message. Does
    /// nothing when no game is joined.
    /// </summary>
    public void GetHuHistory()
    {
        if(currentMinigame.id == MINIGAME_ID.NONE)
        {
            return;
        }

        BuildWarpHelper.MINI_GetJackpotHis(currentMinigame.id, () =>
        {
            UIHelper.Log("MINI_GetJackpotHis "+ currentMinigame.id + " is time out!", true);
        });
    }

    /// <summary>
    /// Asks for the player's own history of the joined game, answered as a type 222 message.
    /// </summary>
    public void GetUserHistory()
    {
        if (currentMinigame.id == MINIGAME_ID.NONE)
        {
            return;
        }

        BuildWarpHelper.MINI_GetUserHis(currentMinigame.id, () =>
        {
            UIHelper.Log("GetUserHistory " + currentMinigame.id + " is time out!", true);
        });
    }
}
