using System.Collections.Generic;
using UnityEngine;

public class ImageSheet : MonoBehaviour
{
    public static ImageSheet instance;

    Sprite[] avatar;
    Sprite[] game;
    Sprite[] extra;
    Sprite[] frame;
    Sprite[] button;
    Sprite[] layout;
    Sprite[] cards;
    Sprite[] slot;
    Sprite[] other;
    Sprite[] icon;
    Sprite[] slotItem;
    Sprite[] efx;
    Sprite[] card;
    Sprite[] minigame;

    public Dictionary<string, Sprite> cardsDics;
    public Dictionary<string, Sprite> extraDics;
    public Dictionary<string, Sprite> webSpriteDics;

    public Dictionary<string, Sprite> avaDics;
    public Dictionary<string, Sprite> gameDics;
    public Dictionary<string, Sprite> buttonDics;
    public Dictionary<string, Sprite> slotDics;
    public Dictionary<string, Sprite> otherDics;
    public Dictionary<string, Sprite> iconDics;
    public Dictionary<string, Sprite> cardDics;
    public Dictionary<string, Sprite> miniDics;

    void Awake()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        avatar = Resources.LoadAll<Sprite>("Avatar");
        game = Resources.LoadAll<Sprite>("Icon_v2");
        slot = Resources.LoadAll<Sprite>("Icon_v2");
        other = Resources.LoadAll<Sprite>("Other");
        icon = Resources.LoadAll<Sprite>("Icon");
        slotItem = Resources.LoadAll<Sprite>("Slot");
        efx = Resources.LoadAll<Sprite>("efx");
        card = Resources.LoadAll<Sprite>("cards");
        minigame = Resources.LoadAll<Sprite>("Minigame");
        button = Resources.LoadAll<Sprite>("Button");

        avaDics = new Dictionary<string, Sprite>();
        extraDics = new Dictionary<string, Sprite>();
        gameDics = new Dictionary<string, Sprite>();
        slotDics = new Dictionary<string, Sprite>();
        otherDics = new Dictionary<string, Sprite>();
        iconDics = new Dictionary<string, Sprite>();
        cardDics = new Dictionary<string, Sprite>();
        miniDics = new Dictionary<string, Sprite>();
        webSpriteDics = new Dictionary<string, Sprite>();
        buttonDics = new Dictionary<string, Sprite>();

        foreach (var avaElm in avatar)
        {
            avaDics.Add(avaElm.name, avaElm);
        }

        foreach (var gameElm in game)
        {
            gameDics.Add(gameElm.name, gameElm);
        }

        foreach (var slotDics in slot)
        {
            this.slotDics.Add(slotDics.name, slotDics);
        }

        foreach (var otherDics in other)
        {
            this.otherDics.Add(otherDics.name, otherDics);
        }

        foreach (var iconDics in icon)
        {
            this.iconDics.Add(iconDics.name, iconDics);
        }

        foreach (var slotDics in slotItem)
        {
            this.slotDics.Add(slotDics.name, slotDics);
        }

        foreach (var extraDics in efx)
        {
            this.extraDics.Add(extraDics.name, extraDics);
        }

        foreach (var extraDics in card)
        {
            this.cardDics.Add(extraDics.name, extraDics);
        }

        foreach (var extraDics in minigame)
        {
            this.miniDics.Add(extraDics.name, extraDics);
        }

        foreach (var buttonElm in button)
        {
            buttonDics.Add(buttonElm.name, buttonElm);
        }
    }


}
