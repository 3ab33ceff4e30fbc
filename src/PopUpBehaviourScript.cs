/*
 * A popup window with a row of tabs. tabs[i] is the tab toggle and contents[i] the page it shows.
 * Show opens the popup on a tab: it turns that toggle on and the others off, which raises their
 * onValueChanged (the owner's tab handlers listen there; a tab already on raises it too), and shows
 * only that tab's page.
 * Tapping a tab does the same through the toggle's own event. SetCellSize shares the tab row's
 * width among the tabs that are visible. Hide plays the hide animation and closes the popup after
 * half a second. SetRoomId puts a slot room's symbols on the pay-table page.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopUpBehaviourScript : MonoBehaviour
{
    public Toggle[] tabs;
    public GameObject[] contents;
    public GridLayoutGroup tabGroup;
    public Button btnClose;
    public Image[] roomImages;

    private Animator popUpAnimator;
    private float tabGroupWidth;

    void Awake()
    {
        popUpAnimator = GetComponent<Animator>();

        for (int i = 0; i < tabs.Length; i++)
        {
            int index = i;
            tabs[i].onValueChanged.AddListener((isOn) =>
            {
                if (isOn)
                {
                    ShowContent(index);
                }
            });
        }

        if (btnClose != null)
        {
            btnClose.onClick.AddListener(() => Hide());
        }
    }

    public void Show(int tab)
    {
        Show(tab, null);
    }

    public void Show(int tab, Action onShown)
    {
        DOTween.Kill(this);
        gameObject.SetActive(true);
        if (popUpAnimator == null)
        {
            popUpAnimator = GetComponent<Animator>();
        }
        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Show");
        }

        // A tab that is on already raises no onValueChanged; its handler runs on each opening all the same.
        bool wasOn = tab >= 0 && tab < tabs.Length && tabs[tab].isOn;
        CheckTabsIsOff(tab);
        if (wasOn)
        {
            tabs[tab].onValueChanged.Invoke(true);
        }

        if (onShown != null)
        {
            onShown();
        }
    }

    public void Hide()
    {
        if (popUpAnimator != null)
        {
            popUpAnimator.SetTrigger("Hide");
        }

        // Closes after the hide animation, as _PopupMessage does.
        DOVirtual.DelayedCall(0.5f, () =>
        {
            gameObject.SetActive(false);
        }).SetId(this);
    }

    /// <summary>
    /// Leaves only the given tab on and shows its page.
    /// </summary>
    public void CheckTabsIsOff(int tab)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (i != tab)
            {
                tabs[i].isOn = false;
            }
        }
        if (tab >= 0 && tab < tabs.Length)
        {
            tabs[tab].isOn = true;
        }
        ShowContent(tab);
    }

    /// <summary>
    /// Shares the tab row among count visible tabs: 2 tabs on a 600-wide row get 300 each.
    /// </summary>
    public void SetCellSize(int count)
    {
        if (tabGroup == null || count <= 0)
        {
            return;
        }
        // The row's full width is read once, before any call has changed the cells; callers may
        // set the cells before the popup has ever been shown.
        if (tabGroupWidth <= 0)
        {
            RectTransform rt = tabGroup.GetComponent<RectTransform>();
            tabGroupWidth = rt != null && rt.sizeDelta.x > 0 ? rt.sizeDelta.x : tabGroup.cellSize.x * tabs.Length;
        }
        tabGroup.cellSize = new Vector2(tabGroupWidth / count, tabGroup.cellSize.y);
    }

    public void SetRoomId(int id)
    {
        for (int i = 0; i < roomImages.Length; i++)
        {
            string key = string.Format("slot_{0}_{1}", id, i + 1);
            if (ImageSheet.instance != null && ImageSheet.instance.slotDics.ContainsKey(key))
            {
                roomImages[i].sprite = ImageSheet.instance.slotDics[key];
            }
        }
    }

    private void ShowContent(int tab)
    {
        for (int i = 0; i < contents.Length; i++)
        {
            if (contents[i] != null)
            {
                contents[i].SetActive(i == tab);
            }
        }
    }

    private void OnDestroy()
    {
        DOTween.Kill(this);
    }
}
