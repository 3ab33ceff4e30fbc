/*
 * Rebuilds the past-rounds popup on each SetData call. It destroys the previous items, creates one
 * item per round under historyPanel, fills the per-outcome tallies and then shows the popup. For
 * XOCDIA, each round shows one sprite picked by mainPot and is tallied as odd or even. Every other
 * game type shows each round's face sprites and tallies how often each face value came up.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class HistoryPopup : MonoBehaviour
{
    public Text[] potsCountTxt;
    public Transform historyPanel;
    public Sprite[] spriteImages;
    public GameObject itemPrefab;

    public CASINOGameType gameType;

    private List<GameObject> historyItems = new List<GameObject>();

    void Start()
    {
    }

    public void SetData(List<CasinoVi> history)
    {
        foreach (var item in historyItems)
        {
            Destroy(item);
        }
        historyItems.Clear();

        if (gameType == CASINOGameType.XOCDIA)
        {
            foreach (var vi in history)
            {
                var item = Instantiate(itemPrefab);
                item.transform.SetParent(historyPanel, false);
                // mainPot is 1-based into spriteImages. Every item except the last is faded: with
                // 3 rounds, the counts at the time of adding are 0 and 1 (both less than 2, so
                // faded), then 2 (not faded).
                item.GetComponent<XocdiaHistoryItem>().SetData(spriteImages[vi.mainPot - 1], historyItems.Count < history.Count - 1);
                historyItems.Add(item);
            }
            // Odd mainPot values go in the first text and even values in the second.
            potsCountTxt[0].text = $"{history.Count(x => x.mainPot % 2 == 1)}";
            potsCountTxt[1].text = $"{history.Count(x => x.mainPot % 2 == 0)}";
        }
        else
        {
            foreach (var vi in history)
            {
                var item = Instantiate(itemPrefab);
                item.transform.SetParent(historyPanel, false);
                item.GetComponent<BaucuaHistoryItem>().SetData(historyItems.Count < history.Count - 1,
                    vi.faces.Select(f => spriteImages[f - 1]).ToArray());
                historyItems.Add(item);
            }
            for (int i = 0; i < potsCountTxt.Length; i++)
            {
                // Text i shows how often face value i + 1 appears across all rounds; for example,
                // faces {1,1,3} and {1,2,3} give 3 for face 1.
                potsCountTxt[i].text = $"{history.Sum(x => x.faces.Count(f => f == i + 1))}";
            }
        }

        gameObject.SetActive(true);
    }

    public void QuitClick()
    {
        gameObject.SetActive(false);
    }
}
