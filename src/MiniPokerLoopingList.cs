/*
 * Animates the mini poker reel. DoSpin appends one card per result, scrolls the column down by
 * that many rows with a random overshoot, and settles back. It then recycles the oldest entries
 * and hands the remaining cards to the result panel. Start caches the grid spacing that the scroll
 * distance uses. Both tweens carry the minigame tween id, so they can be killed together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MiniPokerLoopingList : ZenLoopingList
{
    [HideInInspector]
    public Vector2 spacing;

    public override void Start()
    {
        base.Start();
        this.spacing = this.GetComponent<GridLayoutGroup>().spacing;
    }

    public override IEnumerator DoSpin(float time, int[] results)
    {      
        var offset = UnityEngine.Random.Range(-50, 50);
        var count = results.Length;
        for (int i = 0; i < results.Length; i++)
        {
            // Each result packs rank and suit: card is r/4+1 and face is r%4+1; for example, 13
            // gives card 4, face 2.
            allItems.Add(CreateItem(transform, Mathf.FloorToInt(results[i] / 4) + 1, results[i] % 4 + 1));
        }
        // The short wait lets the new items be laid out before the move starts.
        yield return new WaitForSeconds(0.1f);
        var origin = rect.localPosition;

        var yNext = rect.localPosition.y;
        // Scrolls count rows of cell height plus spacing, shifted by an offset in -50..49; for
        // example, 5 results with cell 140 and spacing 10 move -750 plus the offset.
        yNext += -count * (cellSize.y + spacing.y) + offset;
        rect.DOLocalMoveY(yNext, time, false)
                 .SetEase(Ease.InOutCubic)
                 .OnComplete(delegate
                 {
                     var pos = rect.localPosition;
                     yNext = pos.y - offset;

                     rect
                    .DOLocalMoveY(yNext, UnityEngine.Random.Range(0.3f, 0.60f), false)
                     .SetEase(Ease.InOutSine)
                     .OnComplete(() =>
                     {
                         var recycled = new List<GameObject>();
                         // Recycles the first count entries, so the list returns to its earlier
                         // length and the last-added cards remain.
                         for (int i = 0; i < count; i++)
                         {
                             recycled.Add(allItems[i]);
                         }

                         for (int i = 0; i < recycled.Count; i++)
                         {
                             allItems.Remove(recycled[i]);
                             recycled[i].Recycle();
                         }
                         this.gameObject.SetActive(false);
                         rect.localPosition = origin;
                         resultPanel.GetComponent<MiniPokerLoopingListResult>()
                                        .SetData(allItems.Select(x => x.GetComponent<Card>().cardData)
                                                         .ToArray());
                        resultPanel.SetActive(true);
                     })
                     .SetId(Minigame.MinigameTweenId);
                 })
                 .SetId(Minigame.MinigameTweenId);
    }

    GameObject CreateItem(Transform transform, int card, int face)
    {
        var item = itemPrefab.Spawn();
        try
        {
            item.GetComponent<Card>().SetData(new CardData(card, face));
            item.transform.SetParent(transform, false);
        }
        catch (Exception e)
        {
            // If setup fails, the item is still returned and added to the list.
            UIHelper.Log("LoopingList / CreateItem ex: " + e.Message, true);
        }

        return item;
    }
}
