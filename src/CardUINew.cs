/*
 * Keeps the lobby's two lists of table cells and reorders their GameObjects in the hierarchy.
 * list_game.typeRoom picks the list each sort touches: 0 for tableChip, anything else for
 * tableGold. Each sort method sorts its list ascending with a comparer, then lays it out in that
 * order or reversed, and restripes the rows through setColor. Three press counters make a repeated
 * press flip direction, while switching sorts starts fresh. The static ins, set in Awake, gives
 * other scripts access, and showLoading and hideLoading drive an overlay with a 15-second timeout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CardUINew : MonoBehaviour {
    public static CardUINew ins;
    [SerializeField]
    GameObject loadingFake;
    public List<tableCell> tableGold = new List<tableCell>();
    public List<tableCell> tableChip = new List<tableCell>();

    /// <summary>
    /// Set from showLoading until hideLoading, so a timer firing after a timely hide does nothing.
    /// </summary>
    private bool isLoading = false;
    private Coroutine timer;
    // Use this for initialization
    private void Awake()
    {
        ins = this;
    }
    
    public void showLoading()
    {
        loadingFake.SetActive(true);
        // Each call stops an earlier call's timer and starts its own; hideLoading does not stop
        // the running timer, it only clears isLoading.
        if (timer != null) StopCoroutine(timer);
        timer = StartCoroutine(timeCount());
        isLoading = true;
    }

    public void hideLoading()
    {
        loadingFake.SetActive(false);
        isLoading = false;
    }

    IEnumerator timeCount()
    {
        yield return new WaitForSeconds(15);
        // Still loading after 15 seconds, so a toast is shown and the overlay hidden as if loading
        // had ended.
        if (isLoading)
        {
            UIHelper.Toast("Kiểm tra đường truyền mạng !!!", -130);
            hideLoading();
        }
    }

    /// <summary>
    /// Only the parity of each counter matters: odd means the first direction for that sort.
    /// </summary>
    int countValue = 0;
    int countStatus = 0;
    int countPlayer = 0;

    public void arrangementValue()
    {
        // The other two counters are zeroed, so switching from another sort always starts at the
        // odd direction here.
        countValue += 1;
        countPlayer = 0;
        countStatus = 0;
        if (list_game.typeRoom == 0)
        {
            tableChip.Sort(new compareValueTable());
            // Odd presses show the highest bet first: bets 100, 500 and 1000 sorted ascending get
            // indices 2, 1 and 0 in turn, leaving 1000, 500, 100 on screen. The next press uses 0,
            // 1 and 2. This needs the cells to be the only children of their parent.
            if (countValue % 2 == 1)
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(tableChip.Count - i - 1);
                    // Stripes follow the position in the sorted list, which still alternates on
                    // screen when the layout is reversed.
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
        }
        else
        {
            tableGold.Sort(new compareValueTable());
            if (countValue % 2 == 1)
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(tableGold.Count - i - 1);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
        }

    }

    public void arrangementStatus()
    {
        countValue = 0;
        countPlayer = 0;
        countStatus += 1;
        if (list_game.typeRoom == 0)
        {
            // compareStatus puts started tables first, so the odd press keeps sorted order and
            // shows them on top, the opposite of how the value and player sorts treat an odd
            // press.
            tableChip.Sort(new compareStatus());
            if (countStatus % 2 == 1)
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(tableChip.Count - i - 1);
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
        }
        else
        {
            tableGold.Sort(new compareStatus());
            if (countStatus % 2 == 1)
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(tableGold.Count - i - 1);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
        }

    }

    public void arrangementNumPlayer()
    {
        countValue = 0;
        countStatus = 0;
        countPlayer += 1;
        if (list_game.typeRoom == 0)
        {
            // As with bets, odd presses put the highest player counts first.
            tableChip.Sort(new compareNumPlayer());
            if (countPlayer % 2 == 1)
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(tableChip.Count - i - 1);
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableChip.Count; i++)
                {
                    tableChip[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableChip[i].setColor(true);
                    else
                    {
                        tableChip[i].setColor(false);
                    }
                }
            }
        }
        else
        {
            tableGold.Sort(new compareNumPlayer());
            if (countPlayer % 2 == 1)
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(tableGold.Count - i - 1);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
            else
            {
                for (int i = 0; i < tableGold.Count; i++)
                {
                    tableGold[i].gameObject.transform.SetSiblingIndex(i);
                    if (i % 2 == 1) tableGold[i].setColor(true);
                    else
                    {
                        tableGold[i].setColor(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Always lays the compareDefault order out reversed. It leaves the press counters alone, so
    /// the next sort press continues that sort's previous cycle.
    /// </summary>
    public void arrangementDefault()
    {
        if (list_game.typeRoom == 0)
        {
            tableChip.Sort(new compareDefault());
            for (int i = 0; i < tableChip.Count; i++)
            {
                tableChip[i].gameObject.transform.SetSiblingIndex(tableChip.Count - i - 1);
                if (i % 2 == 1) tableChip[i].setColor(true);
                else
                {
                    tableChip[i].setColor(false);
                }
            }
        }
        else
        {
            tableGold.Sort(new compareDefault());
            for (int i = 0; i < tableGold.Count; i++)
            {
                tableGold[i].gameObject.transform.SetSiblingIndex(tableGold.Count - i - 1);
                if (i % 2 == 1) tableGold[i].setColor(true);
                else
                {
                    tableGold[i].setColor(false);
                }
            }
        }
    }

    /// <summary>
    /// Restripes the chosen list in its current order without moving anything; the argument, not
    /// typeRoom, picks the list.
    /// </summary>
    public void setColorCell(bool is_tableChip)
    {
        if (is_tableChip)
        {
            for (int i = 0; i < tableChip.Count; i++)
            {
                if (i % 2 == 1) tableChip[i].setColor(true);
                else
                {
                    tableChip[i].setColor(false);
                }
            }
        }
        else
        {
            for (int i = 0; i < tableGold.Count; i++)
            {
                if (i % 2 == 1) tableGold[i].setColor(true);
                else
                {
                    tableGold[i].setColor(false);
                }
            }
        }
    }
}

class compareValueTable : IComparer<tableCell>
{
    public int Compare(tableCell x, tableCell y)
    {
        return (x.bet).CompareTo(y.bet);
    }
}

class compareNumPlayer : IComparer<tableCell>
{
    public int Compare(tableCell x, tableCell y)
    {
        return (x.numPlayer).CompareTo(y.numPlayer);
    }
}

/// <summary>
/// Started tables sort before waiting ones and all others compare equal. List.Sort is not stable,
/// so equal tables can swap places between presses.
/// </summary>
class compareStatus : IComparer<tableCell>
{
    public int Compare(tableCell x, tableCell y)
    {
        if (x.started == y.started)
        {
            return 0;
        }
        if (x.started)
        {
            return -1;
        }
        else return 1;
    }
}
