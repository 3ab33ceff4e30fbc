/*
 * Loads sprite sheets from several Resources folders when the component wakes and indexes each
 * sprite by its name in per-category dictionaries that other code reads through the static
 * instance. Only one ImageSheet is kept: a newer one destroys the object of the previous one and
 * survives scene loads. Some dictionaries are filled from more than one folder, and some declared
 * arrays and dictionaries are never filled here.
 */
using System.Collections.Generic;
using UnityEngine;

public class ImageSheet : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently woken ImageSheet; it is null before any has woken.
    /// </summary>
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
        // Destroys the old instance's whole GameObject, not only the component, so anything else
        // on that object goes with it.
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;
        // Keeps the sheets loaded across scene changes, so the sprites are loaded once per
        // surviving instance rather than per scene.
        DontDestroyOnLoad(gameObject);

        avatar = Resources.LoadAll<Sprite>("Avatar");
        // game and slot both load the Icon_v2 folder, so gameDics and slotDics start out with the
        // same names.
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

        // Dictionary.Add throws ArgumentException when a name is already present, so two sprites
        // with the same name in one folder stop Awake at that point and leave the later
        // dictionaries unfilled.
        foreach (var slotElm in slot)
        {
            slotDics.Add(slotElm.name, slotElm);
        }

        foreach (var otherElm in other)
        {
            otherDics.Add(otherElm.name, otherElm);
        }

        foreach (var iconElm in icon)
        {
            iconDics.Add(iconElm.name, iconElm);
        }

        foreach (var slotItemElm in slotItem)
        {
            // Slot folder sprites go into slotDics alongside the Icon_v2 sprites added above, so a
            // name found in both folders makes Add throw here.
            slotDics.Add(slotItemElm.name, slotItemElm);
        }

        foreach (var efxElm in efx)
        {
            // The efx sprites are stored in extraDics, which is the dictionary that carries their
            // names.
            extraDics.Add(efxElm.name, efxElm);
        }

        foreach (var cardElm in card)
        {
            cardDics.Add(cardElm.name, cardElm);
        }

        foreach (var miniElm in minigame)
        {
            miniDics.Add(miniElm.name, miniElm);
        }

        foreach (var buttonElm in button)
        {
            buttonDics.Add(buttonElm.name, buttonElm);
        }
    }


}
