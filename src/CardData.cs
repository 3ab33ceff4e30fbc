/*
 * One card as card (rank 1..13) and face (suit 1..4), as Card.SetData reads them.
 */
using System;

[Serializable]
public class CardData
{
    public int card;
    public int face;

    public CardData()
    {
    }

    public CardData(int card, int face)
    {
        this.card = card;
        this.face = face;
    }
}
