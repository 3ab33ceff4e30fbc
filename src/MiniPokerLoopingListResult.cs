/*
 * Shows a spin's final cards: SetData assigns each CardData to the card in the same slot, in
 * order.
 */
using UnityEngine;

public class MiniPokerLoopingListResult : MonoBehaviour
{
    public Card[] cards;
    // Use this for initialization
    void Start()
    {
        
    }

    public void SetData(params CardData[] cardDatas)
    {
        for (int i = 0; i < cardDatas.Length; i++)
        {
            cards[i].SetData(cardDatas[i]);
        }
    }
}
