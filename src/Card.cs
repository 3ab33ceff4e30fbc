/*
 * One playing card. SetData keeps the card's data and shows its sprite from ImageSheet's card
 * sheet, keyed "card_{card}_{face}" (card 1..13 for A, 2..10, J, Q, K; face 1..4 for spades,
 * clubs, diamonds, hearts), and writes the same on its label. isSelected raises a selected card
 * by selectOffset and lowers it again when cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class Card : MonoBehaviour
{
    public Image image;
    public Text label;
    public CardData cardData;
    public float selectOffset = 20f;

    private static readonly string[] ranks = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
    private static readonly string[] suits = { "♠", "♣", "♦", "♥" };

    private bool selected;

    public bool isSelected
    {
        get { return selected; }
        set
        {
            if (selected == value)
            {
                return;
            }
            selected = value;
            Vector3 pos = transform.localPosition;
            pos.y += selected ? selectOffset : -selectOffset;
            transform.localPosition = pos;
        }
    }

    public void SetData(CardData data)
    {
        cardData = data;
        string key = string.Format("card_{0}_{1}", data.card, data.face);
        if (ImageSheet.instance != null && ImageSheet.instance.cardDics.ContainsKey(key))
        {
            image.sprite = ImageSheet.instance.cardDics[key];
        }
        if (label != null && data.card >= 1 && data.card <= 13 && data.face >= 1 && data.face <= 4)
        {
            label.text = ranks[data.card - 1] + suits[data.face - 1];
        }
    }
}
