// What the scene files knew and the filler cannot: which fields hold prefabs, array sizes, objects that
// start hidden, which objects sit inside which, the components a field's object carries besides its own
// type, the inspector's listeners (PersistentCall), and the shape of the prefabs the scripts read by index.
// Kept per class, so it holds wherever the class appears (a popup in the lobby and in a game table alike).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Filler;

namespace Host
{
    /// <summary>
    /// Every rule below goes into Filler's static tables under the key "ClassName.field", where
    /// ClassName is the Name of the class that declares the field. Filler reads these tables only
    /// while it fills a component, so Register has to run before the first Fill. Objects filled
    /// earlier get only the default handling.
    /// </summary>
    public static class Knowledge
    {
        /// <summary>
        /// Guards against registering twice. Size and the sets are idempotent, but After, With and
        /// Then append to lists, so a second pass would run every hook twice and add every extra
        /// component twice on each filled object.
        /// </summary>
        static bool registered;

        public static void Register()
        {
            // The flag is set before the groups run, so a nested call to Register while they run
            // returns at once.
            if (registered) return;
            registered = true;
            // The groups only add table entries, so their order matters only among After hooks on
            // the same type. Hooks run in the order they were added, once Fill has finished the
            // component's fields.
            Shared();
            Persistent();
            Login();
            Lobby();
            Popups();
            TopAndProfile();
            Casino();
            CardTable();
            Slot();
        }

        // What the game's Animators hold closed while the object stays active (its coroutines and
        // FixedUpdate run): the lucky spin and mini poker panels (bool isShow), the floating button's
        // menu (miniShow / miniHide) and the player info popup until its "Show". `show` and PATH leave it out.
        public static bool HeldClosed(GameObject go)
        {
            // The Animator is the one that Decorate puts on every object the filler makes. An
            // object without one would fail at the first GetBool, triggers or lastPlayed read.
            var anim = go.GetComponent<Animator>();
            if (go.GetComponent<LuckySpin>() != null || go.GetComponent<MiniPoker>() != null) return !anim.GetBool("isShow");
            // The last recorded trigger decides. With triggers ["Show", "Hide"] the popup counts
            // as closed, with ["Show"] it counts as open, and with none it counts as closed.
            if (go.GetComponent<popup_userInfo>() != null) return anim.triggers.Count == 0 || anim.triggers[anim.triggers.Count - 1] != "Show";
            // Only an object whose parent carries moveButtonUI can be held by the menu, such as
            // the three play buttons that Btn places under the "moveButtonUI" object in the
            // Minigame hook. Every other object gives false.
            var menu = go.transform.parent == null ? null : go.transform.parent.GetComponent<moveButtonUI>();
            return menu != null && menu.GetComponent<Animator>().lastPlayed != "miniShow";
        }

        // ---- small helpers for hooks ----

        // Children by spec "name:Type" (Text, Image, Button, Toggle, InputField) or "name" (empty object).
        public static void Kids(GameObject go, params string[] specs)
        {
            // "count:Text" makes a child "count" with a Text, and a bare "mark2" makes a child
            // with only the Animator that Child always adds.
            foreach (var spec in specs)
            {
                var parts = spec.Split(':');
                var child = Child(go, parts[0]);
                // AddAndFill with depth 0. Unity UI types are not game types, so nothing is
                // filled, but a Button also gets an Image if its object has none.
                if (parts.Length > 1) AddAndFill(child, UiType(parts[1]), 0);
            }
        }

        /// <summary>
        /// Maps only the four names in its switch. Any other name, even one a spec comment lists,
        /// throws ArgumentException.
        /// </summary>
        static Type UiType(string name)
        {
            switch (name)
            {
                case "Text": return typeof(Text);
                case "Image": return typeof(Image);
                case "Button": return typeof(Button);
                case "Toggle": return typeof(Toggle);
                default: throw new ArgumentException("unknown UI type " + name);
            }
        }

        // A button child wired (as in the inspector) to a method of target.
        public static Button Btn(GameObject parent, string name, Component target, string method, string arg = null)
        {
            // Child<Button> gives an object with a Button, an Image (added by AddAndFill for
            // Button) and an Animator.
            var b = Child<Button>(parent, name);
            // The PersistentCall's listener reads target, method and argument only when the event
            // fires, so setting them after AddComponent is enough. An arg such as "0" is parsed to
            // the parameter type of the first method of that name that accepts it, for example int
            // 0.
            PersistentCall.Wire(b.gameObject, target, method, arg);
            return b;
        }

        // Wires an existing Button/Toggle object as the inspector did.
        public static void On(Component source, Component target, string method, string arg = null)
        {
            // A null source does nothing, so hooks can pass optional fields that were left empty
            // without checking them first.
            if (source == null) return;
            // The PersistentCall uses the first of Button, Toggle, Slider or InputField found on
            // the source object, checked in that order. With no arg, only a method with no
            // parameters is invoked.
            PersistentCall.Wire(source.gameObject, target, method, arg);
        }

        // A toggle listener that runs only when the toggle turns on (a tab being tapped).
        public static void OnTab(Toggle source, Component target, string method, string arg = null)
        {
            if (source == null) return;
            // With onlyWhenOn set, the listener skips the call when the toggle turns off. A group
            // switching tabs therefore calls the handler once, for the tab that turned on.
            PersistentCall.Wire(source.gameObject, target, method, arg).onlyWhenOn = true;
        }

        // The pages of a tabbed popup are the owner's page objects; extra pages are made when missing.
        public static void Pages(PopUpBehaviourScript pm, params GameObject[] pages)
        {
            // contents may already hold pages the filler made. Its length comes from the tabs size
            // given for the popup's context, through Filler.SizeOf.
            if (pm == null) return;
            var old = pm.contents;
            // The new array is as long as the larger of the two. For Minigame's popup, contents
            // has 5 filler pages (from "Minigame.popup.tabs" = 5) and two pages are given, so list
            // has 5 entries: 0 and 1 are the given pages and 2 to 4 keep the old ones.
            var list = new GameObject[Math.Max(pages.Length, old == null ? 0 : old.Length)];
            for (int i = 0; i < list.Length; i++)
            {
                // A null entry keeps the old page. The Slot hook passes null for tab 0 for this
                // reason.
                if (i < pages.Length && pages[i] != null)
                {
                    list[i] = pages[i];
                    // A replaced filler page is destroyed so it does not stay in the scene as an
                    // orphan object. The inequality check keeps a page from being destroyed when
                    // it is installed at its own index.
                    if (old != null && i < old.Length && old[i] != null && old[i] != pages[i])
                        UnityEngine.Object.DestroyImmediate(old[i]);
                }
                else list[i] = old != null && i < old.Length ? old[i] : null;
            }
            pm.contents = list;
        }

        // Tab handler of the owner on every tab: owner.method(i) when tab i is tapped.
        public static void TabHandlers(PopUpBehaviourScript pm, Component owner, string method)
        {
            // Tab i is wired with the string i, so tapping tab 3 calls method(3) when the method
            // takes an int, or method("3") when it takes a string.
            if (pm == null || pm.tabs == null) return;
            for (int i = 0; i < pm.tabs.Length; i++) OnTab(pm.tabs[i], owner, method, i.ToString());
        }

        // Moves objects under a new parent (keeping their local layout).
        public static void Move(GameObject parent, params UnityEngine.Object[] items)
        {
            // Items may be GameObjects or Components, and a component moves its whole object. Null
            // or destroyed items are skipped, because Unity's equality treats a destroyed object
            // as null.
            foreach (var o in items)
            {
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null) go.transform.SetParent(parent.transform, false);
            }
        }

        // ---- classes seen everywhere ----

        static void Shared()
        {
            // A popup panel (_PopupMessage used as a panel): only the UIHelper "PopupMessage" prefab has the
            // two answer buttons; every panel closes through its owner's own buttons.
            After<_PopupMessage>(p =>
            {
                // The object named "PopupMessage" is the one UIHelper's hook makes with Child.
                // Every other _PopupMessage loses its answer buttons.
                if (p.gameObject.name == "PopupMessage") return;
                // Btn_1 is destroyed first. Btn_1_Content was made inside it (see the Under rules
                // below), so it goes with it. ClearField then sees a destroyed object, skips the
                // destroy and only nulls the field.
                foreach (var f in new[] { "Btn_1", "Btn_2", "Btn_1_Content", "Btn_2_Content" })
                    ClearField(p, f);
            });
            // ParentFor fills Btn_1 first if it is still empty, so the content object lands inside
            // the button whatever the order of the fields.
            Under(typeof(_PopupMessage), "Btn_1", "Btn_1_Content");
            Under(typeof(_PopupMessage), "Btn_2", "Btn_2_Content");

            // PopUpBehaviourScript: tabs are toggles of one group; the owner gives the pages.
            Under(typeof(PopUpBehaviourScript), "tabGroup", "tabs");
            // Runs for every PopUpBehaviourScript once its tabs exist. The tabs were made inside
            // tabGroup's object, and the ToggleGroup added there keeps one tab on at a time.
            After<PopUpBehaviourScript>(p =>
            {
                if (p.tabGroup != null && p.tabs != null)
                {
                    var group = p.tabGroup.gameObject.AddComponent<ToggleGroup>();
                    foreach (var t in p.tabs) t.group = group;
                }
            });

            // A seat / avatar: the object is a button (taps open the player's info).
            After<_PlayerScript>(p =>
            {
                // The Button is added only when the object has none, so a seat that already has
                // one does not get a second.
                if (p.GetComponent<Button>() == null) p.gameObject.AddComponent<Button>();
            });
            // The text objects of these two fields carry a Gradient component next to their Text.
            With(typeof(_PlayerScript), "chipChangeTxt", typeof(Gradient));
            With(typeof(_PlayerScript), "statusChangeTxt", typeof(Gradient));
            // The array gets 5 objects named rankImgs_0 to rankImgs_4, made under the seat's
            // object. Without a Size entry, an array of Unity objects stays empty.
            Size(typeof(_PlayerScript), "rankImgs", 5);
            Size(typeof(_PlayerScript), "starImgs", 11);

            // Chat panel (lobby and casino tables).
            Prefab(typeof(_ChatView_Helper), "chatView");
            // The chat view prefab is made under the inactive prefab holder, and its
            // _ChatInListData is filled as one of the game's own components.
            With(typeof(_ChatView_Helper), "chatView", typeof(_ChatInListData));
            // NewChild deactivates these objects right after making them.
            Hidden(typeof(_ChatView_Helper), "cover", "chatNofity");
            // chatListView is made on demand first, then the list, the input and the send button
            // go inside it.
            Under(typeof(_ChatView_Helper), "chatListView", "contentListView", "inputField", "sendchatButton");
            After<_ChatView_Helper>(c =>
            {
                Btn(c.gameObject, "Show", c, "Show");
                On(c.sendchatButton, c, "SendChat");
                // cover starts hidden, so the PersistentCall added to it wakes, and adds its
                // listener, only once the cover is first activated.
                if (c.cover != null) PersistentCall.Wire(c.cover.AddComponent<Button>().gameObject, c, "Show");
            });

            // Slot / minigame history lists.
            Prefab(typeof(_HuHistory_BehaviourScript), "detailView");
            // Each detail prefab carries its own control component, which is filled in turn
            // because it belongs to the game.
            With(typeof(_HuHistory_BehaviourScript), "detailView", typeof(Control_HuHistory));
            Prefab(typeof(_UserHistory_BehaviourScript), "detailView");
            With(typeof(_UserHistory_BehaviourScript), "detailView", typeof(Control_UserHistory));
            // The content list sits inside the list view in both history classes.
            Under(typeof(_HuHistory_BehaviourScript), "listView", "contentListView");
            Under(typeof(_UserHistory_BehaviourScript), "listView", "contentListView");

            // Player list of the casino table.
            Prefab(typeof(_PlayerList_Helper), "playerDetail");
            With(typeof(_PlayerList_Helper), "playerDetail", typeof(_PlayerInListData));
            Under(typeof(_PlayerList_Helper), "playerListView", "contentListView");
            // A "Show" child button on the player list calls its Show.
            After<_PlayerList_Helper>(p => Btn(p.gameObject, "Show", p, "Show"));

            // The user popup prefab of GameUIController goes under the prefab holder and not onto
            // the controller's own object.
            Prefab(typeof(GameUIController), "popupUserPrefab");
        }

        // ---- UIHelper, its Minigame, ImageSheet, TemplateWarpClient ----

        static void Persistent()
        {
            // currentCanvas is made first if empty, and these objects go inside it.
            Under(typeof(UIHelper), "currentCanvas", "toastArea", "minigame", "loadingGO");
            // iconLoading sits two levels down: currentCanvas/loadingGO/iconLoading.
            Under(typeof(UIHelper), "loadingGO", "iconLoading");
            Hidden(typeof(UIHelper), "loadingGO");
            // The loading object also carries an Image.
            With(typeof(UIHelper), "loadingGO", typeof(Image));
            After<UIHelper>(u =>
            {
                ((RectTransform)u.currentCanvas.transform).sizeDelta = new Vector2(1280, 720);
                // The two prefabs UIHelper.Start pools.
                var toast = Child(PrefabHolder.gameObject, "Toast");
                // PrefabHolder must be set before a UIHelper is filled, or PrefabHolder.gameObject
                // throws here.
                Add<SystemToast>(toast);
                var popup = Child(PrefabHolder.gameObject, "PopupMessage");
                Add<_PopupMessage>(popup);
                // Replaces whatever uiPrefabs held with exactly these two objects.
                u.uiPrefabs = new[] { toast, popup };
            });

            Hidden(typeof(Minigame), "fadeCover", "popup", "taixiu");
            Prefab(typeof(Minigame), "specialEfxPrefabs");
            With(typeof(Minigame), "specialEfxPrefabs", typeof(SpecialEffect));
            // The two history lists are made inside the popup, which starts hidden, so they are
            // inactive until the popup shows.
            Under(typeof(Minigame), "popup", "jackpotHistory", "userHistory");
            After<Minigame>(m =>
            {
                // The floating button: a tap opens the mini menu; its buttons open the three games.
                var move = Child(m.gameObject, "moveButtonUI");
                // Add fills moveButtonUI as a game component before the button and the calls are
                // attached.
                var mb = Add<moveButtonUI>(move);
                move.AddComponent<Button>();
                // Both PersistentCalls listen to the same Button's onClick, so a single tap calls
                // both mouseDown and mouseUp.
                PersistentCall.Wire(move, mb, "mouseDown");
                PersistentCall.Wire(move, mb, "mouseUp");
                // playGame gets "0", "1" or "2", parsed to an int when that is its parameter type.
                // These buttons are the menu items that HeldClosed reports as closed until the
                // menu's Animator last played "miniShow".
                Btn(move, "playMiniPoker", mb, "playGame", "0");
                Btn(move, "playLuckySpin", mb, "playGame", "1");
                Btn(move, "playTaiXiu", mb, "playGame", "2");
                Btn(m.gameObject, "ShowMenu", m, "ShowMenu");
                // History popup: tab 0 the jackpot list, 1 my history (both games show these two), 2 the rules.
                Pages(m.popup, m.jackpotHistory.gameObject, m.userHistory.gameObject);
                // Tabs 0 and 1 exist because the popup has 5 tabs (set below). Each fires only
                // when turned on and calls a handler with no parameters.
                OnTab(m.popup.tabs[0], m, "GetHuHistory");
                OnTab(m.popup.tabs[1], m, "GetUserHistory");
                // popup.Show receives "0", parsed to the parameter type of the first Show that
                // accepts it.
                Btn(m.luckySpin.gameObject, "btnHistory", m.popup, "Show", "0");
                Btn(m.miniPoker.gameObject, "btnHistory", m.popup, "Show", "0");
            });
            // A per-context size. The popup made for Minigame.popup is filled with context
            // "Minigame.popup", so its tabs get 5 and its contents get 5 as well through SizeOf's
            // tabbed-popup rule.
            Size(typeof(Minigame), "popup.tabs", 5);
            After<LuckySpin>(l =>
            {
                Btn(l.gameObject, "SpinBtn_Click", l, "SpinBtn_Click");
                Btn(l.gameObject, "CloseBtn_Click", l, "CloseBtn_Click");
            });
            After<MiniPoker>(p =>
            {
                // The lever: its animation ends in an event that spins; here the spin follows at once.
                var lever = Child(p.gameObject, "lever");
                // SetField writes fields by name, searching base classes as well, and throws
                // MissingFieldException if no field has that name.
                var anim = lever.AddComponent<SpinAnimation>();
                SetField(anim, "miniPoker", p);
                // The lever's Animator is the one Child added through Decorate.
                SetField(anim, "animator", lever.GetComponent<Animator>());
                lever.AddComponent<Button>();
                PersistentCall.Wire(lever, anim, "onSpin");
                // A tap on the lever calls both onSpin and onFinishSpinAnimation.
                PersistentCall.Wire(lever, anim, "onFinishSpinAnimation");
                Btn(p.gameObject, "CloseBtn_Click", p, "CloseBtn_Click");
                // The last hand sits beside the reel: the reel hides itself when it stops.
                Move(p.gameObject, p.loopingList.resultPanel);
            });
            // The looping list's object also carries a GridLayoutGroup next to its own component.
            With(typeof(MiniPoker), "loopingList", typeof(GridLayoutGroup));
            Prefab(typeof(ZenLoopingList), "itemPrefab");
            // Each item prefab also carries a Card.
            With(typeof(ZenLoopingList), "itemPrefab", typeof(Card));
            With(typeof(ZenLoopingList), "resultPanel", typeof(MiniPokerLoopingListResult));
            // The result panel's MiniPokerLoopingListResult gets 5 card objects.
            Size(typeof(MiniPokerLoopingListResult), "cards", 5);
        }

        // ---- Main_2 ----

        static void Login()
        {
            // The login, register and forgot-password objects are made on demand, and each control
            // goes inside its group.
            Under(typeof(login), "loginGroup", "textLoginUsername", "textLoginPassword", "saveLogin", "btn_login",
                "btn_register", "btn_quickplay", "btn_facebook", "btn_forgotPassword");
            Under(typeof(login), "registerGroup", "textRegUsername", "textRegPassword", "textRegRepassword",
                "textRegMobile", "btn_registerM", "btn_back");
            Under(typeof(login), "forgotPassword", "textAccount", "textMobile", "btnSend", "btnClose",
                "btn_cancel_forgotpass");
        }

        // ---- List_game_Portable ----

        static void Lobby()
        {
            Type lg = typeof(list_game);
            // All these fields hold objects made under the inactive prefab holder, which the
            // scripts copy.
            Prefab(lg, "popup_cashout", "popup_info", "popup_topup", "popup_message", "popup_friend",
                "popup_dailylogin", "popupAchievement", "popup_annouce", "popup_giftcode", "gameCell", "lobbyCell",
                "betCell", "topCell", "slotCell", "parrentIns", "tableCell", "inviteMessage");
            // These objects start inactive. roomGroup hides everything made inside it as well.
            Hidden(lg, "roomGroup", "settingGroup", "listRoomGroup", "messDialog", "createTablePopup",
                "iconExchangeFake", "achiCount", "dailyCount", "consCount", "messageCount", "slotGroup");
            Under(lg, "hudGroup", "avatarGroup", "displayName", "userId", "gold", "koin", "btnGold", "btnChip",
                "btnUsercp", "btnBack");
            Under(lg, "botGroup", "btnCashout", "btnAchievement", "btnDailyQuest", "btnDailyLogin", "btnRanking",
                "btnFriend", "btnMessage", "btnTopup", "btnSetting", "btnAnnouce", "btnFanpageMenuTop", "btnGiftCode",
                "iconExchangeFake");
            // Each badge sits inside its button, which itself sits in botGroup, giving for example
            // botGroup/btnAchievement/achiCount.
            Under(lg, "btnAchievement", "achiCount");
            Under(lg, "btnDailyQuest", "dailyCount");
            Under(lg, "btnDailyLogin", "consCount");
            Under(lg, "btnMessage", "messageCount");
            Under(lg, "lobbyGroup", "lobbyContent");
            Under(lg, "roomGroup", "gameName", "roomGroupIn", "slotGroup");
            // roomGroup, then roomGroupIn, then listRoomGroup form a chain. ParentFor fills each
            // parent on demand, so the order of the fields never matters.
            Under(lg, "roomGroupIn", "normalGame", "casinoGame", "listRoomGroup", "soloToggle", "classicToggle",
                "bgSoloToggle", "tickSoloToggle", "txtSoloToggle", "btnGoldNew", "btnChipNew");
            Under(lg, "normalGame", "btnGoldBet", "btnChipBet", "goldBetGroup", "chipBetGroup");
            Under(lg, "casinoGame", "casinoGold", "casinoChip");
            Under(lg, "listRoomGroup", "parrentGroupGold", "parrentGroupChip");
            Under(lg, "slotGroup", "slotContent");
            Under(lg, "settingGroup", "fadeSetting", "btnConfig", "btnFeedBack", "btnSounds", "btnShowMessAgain",
                "btnFanpage", "fbSettingGroup");
            With(lg, "btnFanpage", typeof(melderia_button_web));
            With(lg, "btnFanpageMenuTop", typeof(melderia_button_web));
            With(lg, "headline", typeof(melderia_headline));
            With(lg, "parrentGroupGold", typeof(ScrollRect));
            With(lg, "parrentGroupChip", typeof(ScrollRect));
            With(lg, "messDialog", typeof(MessageDialog));
            With(lg, "createTablePopup", typeof(CreateTableControl));
            // The gift-code object also gets a Button, which the lobby hook reads through
            // GetComponent<Button>.
            With(lg, "btnGiftCode", typeof(Button));
            // Finish adds the With components first and runs these hooks after them, so the badge
            // Image and its "count" text come last.
            foreach (var badge in new[] { "achiCount", "dailyCount", "consCount", "messageCount" })
                Then(lg, badge, go =>
                {
                    go.AddComponent<Image>().sprite = BlankSprite("badge");
                    Kids(go, "count:Text");
                });
            // Two state icons each (on, off) that settingController flips.
            foreach (var setting in new[] { "btnSounds", "btnShowMessAgain" })
                Then(lg, setting, go =>
                {
                    // The state children are named "on" and "off", with a blank sprite named the
                    // same.
                    foreach (var state in new[] { "on", "off" }) Child(go, state).AddComponent<Image>().sprite = BlankSprite(state);
                });
            // Win/chip switches: the second image of each is the dimming mark.
            Then(lg, "btnGoldBet", go => Kids(go, "dim:Image"));
            // Each bet switch gets one child "dim" with an Image, after the switch's own
            // components.
            Then(lg, "btnChipBet", go => Kids(go, "dim:Image"));
            // The ticker's line: the template text the headlines are copied from.
            Then(typeof(melderia_headline), "headline", go => Kids(go, "text:Text"));
            // A bet cell gets one child text named "text" and a slot cell one named "funds".
            Then(lg, "betCell", go => Kids(go, "text:Text"));
            Then(lg, "slotCell", go => Kids(go, "funds:Text"));
            After<list_game>(g =>
            {
                // This Button exists through the With entry for btnGiftCode.
                On(g.btnGiftCode.GetComponent<Button>(), g, "ShowGiftCodePopup");
                // These buttons are private fields, so GetField reads them by name. It throws if a
                // field has no such name.
                On(GetField<Button>(g, "btnGoldNew"), g, "btnTableGold");
                On(GetField<Button>(g, "btnChipNew"), g, "btnTableChip");
                // Classic and solo are one toggle group; the solo toggle tells which is on.
                var solo = GetField<Toggle>(g, "soloToggle");
                var classic = GetField<Toggle>(g, "classicToggle");
                // soloToggle and classicToggle were both made inside roomGroupIn, so the group
                // sits on that object.
                var group = solo.transform.parent.gameObject.AddComponent<ToggleGroup>();
                // Classic is turned on before either toggle joins the group and before any call is
                // wired, so no handler runs here.
                classic.isOn = true;
                classic.group = group;
                solo.group = group;
                // The solo toggle's value is passed as is and fires both ways. Tapping classic
                // turns solo off and calls onSelectGameMode(false).
                PersistentCall.Wire(solo.gameObject, g, "onSelectGameMode", passEventValue: true);
                var rooms = GetField<GameObject>(g, "listRoomGroup");
                Btn(rooms, "quickPlay", g, "quickPlay");
                Btn(rooms, "createTable", g, "createTable");
                // The table list's sorting bar and its loading mark (CardUINew lives on the list).
                var ui = Add<CardUINew>(rooms);
                // The sorting buttons call CardUINew, which the hook has just added and filled on
                // the room list.
                Btn(rooms, "arrangementValue", ui, "arrangementValue");
                Btn(rooms, "arrangementStatus", ui, "arrangementStatus");
                Btn(rooms, "arrangementNumPlayer", ui, "arrangementNumPlayer");
                ((RectTransform)g.Canvas.transform).sizeDelta = new Vector2(1280, 720);
            });
            // The list's loading mark starts inactive.
            Hidden(typeof(CardUINew), "loadingFake");

            // A table row: tapping it joins the table.
            Size(typeof(tableCell), "imgMaxPlayer", 4);
            // Seat icons for a table of up to 4 and for one of 9: imgMaxPlayer_0 to _3, and
            // imgMaxPlayer9_0 to _8.
            Size(typeof(tableCell), "imgNumPlayer", 4);
            Size(typeof(tableCell), "imgMaxPlayer9", 9);
            Size(typeof(tableCell), "imgNumPlayer9", 9);
            // Seat icons: a free seat, and a taken one drawn over it; one layout for up to 4 seats, one for 9.
            Under(typeof(tableCell), "imgPlayer", "imgMaxPlayer", "imgNumPlayer");
            // The nine-seat icons are made inside imgPlayer9.
            Under(typeof(tableCell), "imgPlayer9", "imgMaxPlayer9", "imgNumPlayer9");
            // The hooks run once per array element, so every free seat gets a "seat" sprite and
            // every taken seat a "player" sprite.
            foreach (var seat in new[] { "imgMaxPlayer", "imgMaxPlayer9" })
                Then(typeof(tableCell), seat, go => go.AddComponent<Image>().sprite = BlankSprite("seat"));
            foreach (var seat in new[] { "imgNumPlayer", "imgNumPlayer9" })
                Then(typeof(tableCell), seat, go => go.AddComponent<Image>().sprite = BlankSprite("player"));
            After<tableCell>(t =>
            {
                // tableCell is made as a prefab, so every copy carries this Button and the call to
                // its own joinRoom.
                t.gameObject.AddComponent<Button>();
                PersistentCall.Wire(t.gameObject, t, "joinRoom");
            });

            // Create-table popup.
            Type ct = typeof(CreateTableControl);
            Prefab(ct, "cellTable");
            // Two check boxes and two type buttons. The type buttons go inside typeRoomGroup,
            // which starts hidden.
            Size(ct, "imgCheckBox", 2);
            Size(ct, "btnSelectType", 2);
            Hidden(ct, "valueGroup", "typeRoomGroup");
            Under(ct, "typeRoomGroup", "btnSelectType");
            // The seat-count check marks.
            Then(ct, "imgCheckBox", go => go.AddComponent<Text>().text = "✓");
            After<CreateTableControl>(c =>
            {
                // Reads the private fields made when CreateTableControl was filled. GetField
                // throws if a name is not a field.
                var valueGroup = GetField<GameObject>(c, "valueGroup");
                // Each stake list sits in its own holder; btnCellTypeRoom shows one holder.
                var goldList = Child(valueGroup, "goldList");
                var chipList = Child(valueGroup, "chipList");
                // Each stake group moves under its own holder, keeping its local layout.
                Move(goldList, GetField<GameObject>(c, "parrentGoldGroup"));
                Move(chipList, GetField<GameObject>(c, "parrentChipGroup"));
                var boxes = GetField<GameObject[]>(c, "imgCheckBox");
                // numPlayerControl gets "0" for two seats and "1" for four.
                var two = Btn(c.gameObject, "seats2", c, "numPlayerControl", "0");
                var four = Btn(c.gameObject, "seats4", c, "numPlayerControl", "1");
                // The check marks, which the Size entry makes exactly two, go inside the seat
                // buttons.
                Move(two.gameObject, boxes[0]);
                Move(four.gameObject, boxes[1]);
                var types = GetField<Button[]>(c, "btnSelectType");
                for (int i = 0; i < types.Length; i++)
                {
                    // Type button i calls btnCellTypeRoom(i).
                    On(types[i], c, "btnCellTypeRoom", i.ToString());
                    Kids(types[i].gameObject, "text:Text");
                    // includeInactive is true because the type buttons sit in typeRoomGroup, which
                    // is inactive when this hook runs.
                    types[i].GetComponentInChildren<Text>(true).text = i == 0 ? "Bàn " + textContent.winName : "Bàn " + textContent.chipName;
                }
                var chooseType = Btn(c.gameObject, "btnChooseTypeRoom", c, "btnChooseTypeRoom");
                // The label text goes inside the button that opens its choice.
                Move(chooseType.gameObject, GetField<Text>(c, "txtButtonTypeRoom"));
                var chooseValue = Btn(c.gameObject, "btnChooseValue", c, "btnChooseValue");
                Move(chooseValue.gameObject, GetField<Text>(c, "txtButtonValue"));
                Btn(c.gameObject, "createListValueTable", c, "createListValueTable");
                Btn(c.gameObject, "btnClosePopup", c, "btnClosePopup");
            });
            After<ValueTableCell>(v =>
            {
                // Tapping a stake row calls the row's own click.
                v.gameObject.AddComponent<Button>();
                PersistentCall.Wire(v.gameObject, v, "click");
            });

            // Invitation popup and its not-enough-money popup.
            Prefab(typeof(inviteMessage), "popup_not_money");
            // The not-enough-money prefab carries notMoneyPopup, which its hook fills out below.
            With(typeof(inviteMessage), "popup_not_money", typeof(notMoneyPopup));
            // Runs when the lobby's inviteMessage object is made. Add fills inviteMessage there,
            // which also makes its own imgOn and imgOff objects for the block button to take.
            Then(lg, "inviteMessage", go =>
            {
                var im = Add<inviteMessage>(go);
                Btn(go, "invite", im, "invite");
                Btn(go, "cancel", im, "cancel");
                var block = Btn(go, "blockInvite", im, "blockInvite");
                Move(block.gameObject, GetField<GameObject>(im, "imgOn"), GetField<GameObject>(im, "imgOff"));
            });
            After<notMoneyPopup>(n =>
            {
                Kids(n.gameObject, "text:Text");
                // The only Text under the popup at this point is the child "text" just made, so
                // the message lands there.
                n.GetComponentInChildren<Text>(true).text = "Bạn không đủ tiền để tham gia bàn chơi này";
                Btn(n.gameObject, "btnOKPopupNotMoney", n, "btnOKPopupNotMoney");
                Btn(n.gameObject, "btnCancelPopupNotMoney", n, "btnCancelPopupNotMoney");
            });


            // The flash announcement (a panel popup on the same object).
            Same(typeof(melderia_annoucement), "PopUp");
            // Tab buttons are made under the prefab holder, each with a child "text".
            Prefab(typeof(melderia_annoucement), "ButtonTab");
            Then(typeof(melderia_annoucement), "ButtonTab", go => Kids(go, "text:Text"));

            // Same means the popup component comes from the owner's own object, added there and
            // filled if it is not already present.
            Same(typeof(melderia_setting), "popUp");
            Same(typeof(melderia_feedback), "PopUp");
            After<melderia_feedback>(f =>
            {
                // The player types into a field whose text the script reads from its Text.
                TextMirror.Attach(f.TextSubmit);
                // Feedback kinds (SubmitFeedback reads four): toggles of the group, the first one on.
                Kids(f.ToggleS.gameObject, "kind0:Toggle", "kind1:Toggle", "kind2:Toggle", "kind3:Toggle");
                // Every kind toggle joins the ToggleGroup on ToggleS.
                foreach (var t in f.ToggleS.GetComponentsInChildren<Toggle>(true)) t.group = f.ToggleS;
                // Only the first Toggle found under the group is switched on.
                f.ToggleS.GetComponentInChildren<Toggle>(true).isOn = true;
            });

            // Messages dialog (the lobby's mailbox).
            Prefab(typeof(MessageDialog), "cellMess");
            // Message rows carry melderia_message and are made under the prefab holder.
            With(typeof(MessageDialog), "cellMess", typeof(melderia_message));
            Hidden(typeof(MessageDialog), "detailMessDialog");
            // The detail dialog starts hidden, and its title, content, reply and delete objects go
            // inside it.
            Under(typeof(MessageDialog), "detailMessDialog", "titleMessage", "contentMessage", "btnReply", "btnDelete");
            After<MessageDialog>(d =>
            {
                Btn(d.gameObject, "closeDialog", d, "closeDialog");
                // The close button sits inside the hidden detail dialog.
                Btn(GetField<GameObject>(d, "detailMessDialog"), "closeDetailMessage", d, "closeDetailMessage");
            });
        }

        // ---- popups made from prefabs in the lobby and the tables ----

        static void Popups()
        {
            // Top-up: six tabs (card, SMS, dealers, transfer, in-app purchase, exchange).
            Type tp = typeof(popup_topup);
            // pm is the popup on the top-up's own object, filled with context "popup_topup.pm",
            // which is how the "pm.tabs" size below applies to it.
            Same(tp, "pm");
            // Six tabs, and six filler pages through SizeOf's tabbed-popup rule. The hook then
            // replaces all six pages.
            Size(tp, "pm.tabs", 6);
            Prefab(tp, "cellDealer", "cellCard", "cellSMS", "cellKoinExchange");
            Hidden(tp, "dealerGroup");
            // tabCard is made on demand and its controls go inside it. The same applies to the
            // tabs below.
            Under(tp, "tabCard", "contentCard", "contentKoin", "cardName", "tfSerial", "tfCode", "btnTopup");
            // dealerGroup is hidden and holds the dealer list, so that list stays inactive until
            // the group shows.
            Under(tp, "tabAgency", "dealerGroup", "alertDealer");
            Under(tp, "dealerGroup", "contentDealer");
            Under(tp, "tabTransfer", "tfID", "tfValue", "tfReason", "btnTransfer", "labelContent",
                "labelDisplayName", "labelConvertGold", "currentGold");
            Under(tp, "tabExchange", "tfValueExchange", "goldExchangeSlider", "labelChip", "labelExchange",
                "btnExchange", "currentGoldExchange");
            Then(tp, "cellDealer", go =>
            {
                Kids(go, "index:Text", "name:Text", "tel:Text", "add:Text", "transfer:Button", "facebook:Button");
                // Find relies on the child name "facebook" that Kids gave it just before.
                go.transform.Find("facebook").gameObject.AddComponent<melderia_button_web>();
            });
            Then(tp, "cellCard", go =>
            {
                Kids(go, "selected:Image");
                // The selection mark starts disabled, not inactive.
                go.transform.Find("selected").GetComponent<Image>().enabled = false;
            });
            Then(tp, "cellSMS", go => Kids(go, "amount:Text", "message:Text"));
            After<popup_topup>(p =>
            {
                // The SMS page has no field of its own, so the hook builds a holder and moves the
                // SMS content and message into it.
                var sms = Child(p.gameObject, "tabSMS");
                Move(sms, p.contentSMS, p.contentMessage);
                // The page order matches the tab order: card, SMS, dealers, transfer, in-app
                // purchase, exchange.
                Pages(p.pm, p.tabCard, sms, p.tabAgency, p.tabTransfer, p.tabTAP, p.tabExchange);
                TabHandlers(p.pm, p, "tabHandle");
                // The in-app purchase page: the store's product button.
                var purchaser = p.tabTAP.AddComponent<Purchaser>();
                // The purchase page gets a Purchaser and a button that calls its Buy2000.
                Btn(p.tabTAP, "Buy2000", purchaser, "Buy2000");
            });

            // Cash-out: three pages (cards, products, history).
            Type co = typeof(popup_cashout);
            // The cash-out popup's pm also sits on its own object.
            Same(co, "pm");
            Prefab(co, "cellHistory", "cellButton");
            With(co, "cellButton", typeof(melderia_cashout));
            // The loading mark starts inactive.
            Hidden(co, "loadFake");
            Under(co, "tabCard", "contentCard", "currentGold");
            Under(co, "tabProduct", "contentProduct", "currentGoldProduct");
            Under(co, "tabHistory", "contentHistory");
            // Each history row has seven named text children.
            Then(co, "cellHistory", go => Kids(go, "index:Text", "code:Text", "item:Text", "gold:Text",
                "status:Text", "requestDate:Text", "processDate:Text"));
            // Three tabs, and three pages that the hook replaces.
            Size(co, "pm.tabs", 3);
            After<popup_cashout>(p => Pages(p.pm, p.tabCard, p.tabProduct, p.tabHistory));

            // Player info: tabs info, stats, achievements, quests.
            Type ui = typeof(popup_userInfo);
            // Here the popup field is named popupTab, so its size key is "popupTab.tabs".
            Same(ui, "popupTab");
            Prefab(ui, "cellStat", "cellAchieve");
            With(ui, "cellStat", typeof(melderia_stat));
            With(ui, "cellAchieve", typeof(melderia_achievement));
            // The info controls go inside popupUserinfo, which becomes page 0.
            Under(ui, "popupUserinfo", "avatar", "iconGold", "displayName", "asserts", "asserts1", "gender",
                "btnChangeOwner", "btnAddFriend", "btnDeleteFriend", "btnUpdate", "btnChangePass");
            Size(ui, "popupTab.tabs", 4);
            After<popup_userInfo>(p =>
            {
                // Stats, achievements and quests get holders built by the hook and become pages 1
                // to 3.
                var stats = Child(p.gameObject, "tabStat");
                Move(stats, p.contentStat);
                var achi = Child(p.gameObject, "tabAchievement");
                Move(achi, p.contentAchi);
                var quest = Child(p.gameObject, "tabQuest");
                Move(quest, p.contentQuest);
                Pages(p.popupTab, p.popupUserinfo, stats, achi, quest);
                TabHandlers(p.popupTab, p, "tabhandle");
                // The popup's close button also calls OnHide on the player info.
                On(p.popupTab.btnClose, p, "OnHide");
            });

            Type fr = typeof(popup_friend);
            Same(fr, "pm");
            Prefab(fr, "friendCell");
            With(fr, "friendCell", typeof(melderia_friend));
            // The friend list goes inside listFriendGroup, which the hook makes the only page.
            Under(fr, "listFriendGroup", "scrollViewFriend");
            // The detail controls go inside infoGroup.
            Under(fr, "infoGroup", "displayName", "assertGold", "assertChip", "status", "male", "female",
                "btnDeleteFriend", "btnSendMess");
            Size(fr, "pm.tabs", 1);
            After<popup_friend>(p => Pages(p.pm, p.listFriendGroup));
            // A friend row's online and offline marks (images in the scene).
            After<melderia_friend>(f =>
            {
                // tagOn and tagOff are filler-made GameObjects, so each gets an Image here.
                f.tagOn.AddComponent<Image>().sprite = BlankSprite("online");
                f.tagOff.AddComponent<Image>().sprite = BlankSprite("offline");
            });
            // The row's button comes from the row's own object, so tapping the row itself triggers
            // it.
            Same(typeof(melderia_friend), "thisButton");

            Type ml = typeof(popup_message);
            Same(ml, "pm");
            Prefab(ml, "cellMess");
            With(ml, "cellMess", typeof(melderia_message));
            // The read-message panel starts hidden, with its content and its buttons inside it.
            Hidden(ml, "popup_readmess");
            Under(ml, "popup_readmess", "contentReadmess", "btnReply", "btnDelete");
            Size(ml, "pm.tabs", 1);
            // Applies to the tabs of the popup made for popup_readmess, which is filled with
            // context "popup_message.popup_readmess".
            Size(ml, "popup_readmess.tabs", 1);
            After<popup_message>(p => Pages(p.pm, p.content));

            Type dl = typeof(popup_dailylogin);
            Same(dl, "pm");
            Prefab(dl, "cellAchieve", "cellDaily");
            With(dl, "cellAchieve", typeof(melderia_achievement));
            // A day: its day and amount, then the three marks of a day logged in.
            Size(dl, "pm.tabs", 3);
            Then(dl, "cellDaily", go =>
            {
                // "mark2" and "mark3" are bare objects. Only "mark1" carries a Text.
                Kids(go, "day:Text", "amount:Text", "mark1:Text", "mark2", "mark3");
                go.transform.Find("mark1").GetComponent<Text>().text = "✓";
            });
            // The progress bar also gets an Image.
            With(dl, "progressBar", typeof(Image));
            After<popup_dailylogin>(p =>
            {
                var daily = Child(p.gameObject, "tabDaily");
                // The day list, the progress bar and the reward and hint fields all move onto the
                // daily page.
                Move(daily, p.contentDaily, p.progressBar, p.dayLogin, p.gold_1_1, p.gold_1_2, p.gold_2_1,
                    p.gold_2_2, p.gold_3_1, p.gold_3_2, p.gold_4_1, p.gold_4_2, p.gold_5_1, p.gold_5_2, p.hint1,
                    p.hint2, p.hint3, p.hint4, p.hint5);
                var achi = Child(p.gameObject, "tabAchievement");
                Move(achi, p.contentAchi);
                var quest = Child(p.gameObject, "tabQuest");
                Move(quest, p.contentQuest);
                Pages(p.pm, daily, achi, quest);
                // tabhandle receives the tab index, 0 to 2.
                TabHandlers(p.pm, p, "tabhandle");
            });

            Type ad = typeof(AchievementDialog);
            Same(ad, "pm");
            Prefab(ad, "cellAchieve");
            // Achievement rows carry melderia_achievement. Its btnText gets "ĐI ĐẾN" from a hook.
            With(ad, "cellAchieve", typeof(melderia_achievement));
            // The row's button reads "ĐI ĐẾN" unless the list sets "NHẬN".
            Then(ad, "cellAchieve", go => go.GetComponent<melderia_achievement>().btnText.text = "ĐI ĐẾN");
            Hidden(ad, "loadingIcon");
            // Each content list goes inside its tab.
            Under(ad, "tabAchi", "contentAchi");
            Under(ad, "tabTask", "contentQuest");
            Size(ad, "pm.tabs", 1);

            Type an = typeof(popup_annouce);
            Same(an, "pm");
            Prefab(an, "cellButton");
            Then(an, "cellButton", go =>
            {
                Kids(go, "title:Text", "date:Text", "open:Button");
                // Find relies on the child name "open" that Kids gave it.
                go.transform.Find("open").gameObject.AddComponent<melderia_button_web>();
            });
            Size(an, "pm.tabs", 3);
            After<popup_annouce>(p =>
            {
                // One list serves the three tabs (the script refills it), so no tab hides it.
                p.pm.contents = new GameObject[0];
                // contents is emptied, so switching tabs hides no page. Each tab i still calls
                // tabHandle(i).
                TabHandlers(p.pm, p, "tabHandle");
            });

            // Each of these four scripts gets its pm popup from its own object.
            Same(typeof(popup_giftcode), "pm");
            Same(typeof(melderia_sendMess), "pm");
            Hidden(typeof(melderia_sendMess), "popupSendMess");
            Same(typeof(update), "pm");
            Same(typeof(changepass), "pm");
            After<update>(u =>
            {
                Kids(u.gender.gameObject, "male:Toggle", "female:Toggle");
                // Both gender toggles join the ToggleGroup on gender. Neither is turned on here.
                foreach (var t in u.gender.GetComponentsInChildren<Toggle>(true)) t.group = u.gender;
            });
            Hidden(typeof(update), "EmptyGO");
            Hidden(typeof(changepass), "EmptyGO");

            // Each top-user row gets 3 achievement objects.
            Size(typeof(melderia_topuser), "achievement", 3);
        }

        // ---- topUser and usercp ----

        static void TopAndProfile()
        {
            Type tu = typeof(topUser);
            Prefab(tu, "cellTopUser", "title");
            With(tu, "cellTopUser", typeof(melderia_topuser));
            With(tu, "title", typeof(melderia_title));
            // myPosition also gets a melderia_topuser, but as a scene object, not a prefab.
            With(tu, "myPosition", typeof(melderia_topuser));
            // The player info popup sits in the scene (it wakes with it), closed until a row is tapped.
            Hidden(tu, "popup");

            Type uc = typeof(usercp);
            // These three fields hold objects made under the prefab holder.
            Prefab(uc, "cellStat", "Rect", "avaCell");
            With(uc, "cellStat", typeof(melderia_stat));
            With(uc, "avaCell", typeof(melderia_avatar));
            // The avatar tab starts inactive, with its content inside it.
            Hidden(uc, "tabAva");
            Under(uc, "tabInfo", "contentStat", "displayName", "gold", "chip", "userId", "avaGroup", "star",
                "btnUpdate", "btnChangePass");
            Under(uc, "tabAva", "avaContent");
            // Each press mark sits inside its title.
            Under(uc, "titleInfo", "InfoPress");
            Under(uc, "titleAva", "AvaPress");
            // ReplaceWithSame destroys the object the filler made for each group field. It then
            // points the field at the component of the same type on the object of updateIns or
            // changepassIns, adding and filling one there if needed.
            After<usercp>(u =>
            {
                // The update and change-password panels are one object each with their popup.
                ReplaceWithSame(u, "updateGroup", u.updateIns.gameObject);
                ReplaceWithSame(u, "changepassGroup", u.changepassIns.gameObject);
            });
        }

        // ---- Game_Xocdia_V2, Game_Baucua_V2 ----

        static void Casino()
        {
            Type x = typeof(XocdiaUIController);
            Size(x, "doors", 6);
            // Four chip prefabs and four chip buttons. The buttons go inside chipsPanelTransform.
            Size(x, "chipPrefabs", 4);
            Size(x, "chipButtons", 4);
            // Chip prefabs, the user popup and the top-up go under the prefab holder, each with
            // the component given by the With entries.
            Prefab(x, "chipPrefabs", "popupUserPrefab", "popupTopup");
            With(x, "popupUserPrefab", typeof(popup_userInfo));
            With(x, "popupTopup", typeof(popup_topup));
            With(x, "chipPrefabs", typeof(ChipSprite));
            With(x, "huycuocBtn", typeof(Button));
            Hidden(x, "historyPopup");
            Under(x, "chipsPanelTransform", "chipButtons");
            After<XocdiaUIController>(c =>
            {
                for (int i = 0; i < c.chipPrefabs.Length; i++)
                {
                    c.chipPrefabs[i].tag = "chip";
                    // chipIndex follows the array position, so prefab 2 gets chipIndex 2.
                    c.chipPrefabs[i].GetComponent<ChipSprite>().chipIndex = i;
                }
                var group = c.chipsPanelTransform.gameObject.AddComponent<ToggleGroup>();
                for (int i = 0; i < c.chipButtons.Length; i++)
                {
                    var t = c.chipButtons[i].toggle;
                    // Button 0 is turned on before the call is wired, so this does not call
                    // CoinClick.
                    t.isOn = i == 0;
                    t.group = group;
                    // Turning on chip button i calls CoinClick(i). Turning one off does nothing.
                    OnTab(t, c, "CoinClick", i.ToString());
                }
                for (int i = 0; i < c.doors.Length; i++)
                {
                    c.doors[i].gameObject.AddComponent<Button>();
                    // Door i calls BetClick(i).
                    PersistentCall.Wire(c.doors[i].gameObject, c, "BetClick", i.ToString());
                }
                // This Button exists through the With entry for huycuocBtn.
                On(c.huycuocBtn.GetComponent<Button>(), c, "ClearBetClick");
                Btn(c.gameObject, "BackClick", c, "BackClick");
                Btn(c.gameObject, "HistoryClick", c, "HistoryClick");
                Btn(c.gameObject, "BuyCoinClick", c, "BuyCoinClick");
                Btn(c.gameObject, "SoundClick", c, "SoundClick");
                Btn(c.gameObject, "SettingClick", c, "SettingClick");
                // Tapping the current player calls Avatar_Click with "0", through whatever Button
                // its object carries.
                On(c.currentUser.GetComponent<Button>(), c, "Avatar_Click", "0");
            });
            // Each door gets 5 chip holders.
            Size(typeof(Door), "chipsTransform", 5);
            Size(typeof(BatDia), "visImages", 4);
            Size(typeof(BatDia), "visSprites", 2);
            Size(typeof(HistoryPopup), "potsCountTxt", 2);
            Size(typeof(HistoryPopup), "spriteImages", 6);
            // The history rows' item prefab goes under the prefab holder.
            Prefab(typeof(HistoryPopup), "itemPrefab");
            After<HistoryPopup>(h => Btn(h.gameObject, "QuitClick", h, "QuitClick"));
            Size(typeof(BaucuaHistoryItem), "images", 3);
        }

        // ---- Game_BACAY_V2 ----

        static void CardTable()
        {
            Type g = typeof(GameUIController);
            // Five seats, gamers_0 to gamers_4.
            Size(g, "gamers", 5);
            Prefab(g, "coinBusrtEfxPrefab", "cardPrefab", "popupUserPrefab");
            With(g, "cardPrefab", typeof(Card));
            // The chip burst prefab gets an Image with a blank sprite.
            Then(g, "coinBusrtEfxPrefab", go => go.AddComponent<Image>().sprite = BlankSprite("chipBurst"));
            With(g, "popupUserPrefab", typeof(popup_userInfo));
            // The card area starts inactive, and the remaining-card count goes inside it.
            Hidden(typeof(Gamer_Script), "CardUI");
            Size(typeof(Gamer_Script), "PHOM_suitesTransform", 3);
            Under(typeof(Gamer_Script), "CardUI", "remainCardTxt");
            // The bet and the chicken pot each sit on a panel that the scripts show and hide.
            After<Gamer_Script>(s =>
            {
                Move(Child(s.gameObject, "betPanel"), s.BACAY_BetTxt);
                // The owner image gets a blank sprite.
                s.playerUI.ownerImg.sprite = BlankSprite("owner");
            });
            After<GameUIController>(c => Btn(c.gameObject, "BackClick", c, "BackClick"));
            After<BacayUIController>(b =>
            {
                // The bet slider runs from 1 to 10 in whole steps.
                b.sliderBet.minValue = 1;
                b.sliderBet.maxValue = 10;
                b.sliderBet.wholeNumbers = true;
                Move(Child(b.gameObject, "potPanel"), b.gaMoneyTxt);
                // No argument and no event value, so only a BACAY_slider_value_changed with no
                // parameters is called on each change.
                PersistentCall.Wire(b.sliderBet.gameObject, b, "BACAY_slider_value_changed");
                // Buttons found by name (SetButtonActive) and the Lieng moves.
                var submit = Btn(b.gameObject, "BACAY_submit_btn", b, "BACAY_submit_btn_click");
                // The move buttons start inactive. SetButtonActive finds them by name.
                submit.gameObject.SetActive(false);
                foreach (var m in new[] { "LIENG_fold_btn", "LIENG_call_btn", "LIENG_raise_btn" })
                {
                    // Each button calls its own name plus "_click", for example
                    // LIENG_fold_btn_click.
                    var btn = Btn(b.gameObject, m, b, m + "_click");
                    btn.gameObject.SetActive(false);
                }
            });
            Prefab(typeof(BacayUIController), "chipTypePrefab");

            // Invite players to my table.
            Prefab(typeof(InviteFriend), "cellFriend");
            // An onClose child button closes the invite list.
            After<InviteFriend>(f => Btn(f.gameObject, "onClose", f, "onClose"));
            After<cellInviteFriend>(c =>
            {
                // Each friend row in the invite list is itself a button that calls its
                // inviteFriend.
                c.gameObject.AddComponent<Button>();
                PersistentCall.Wire(c.gameObject, c, "inviteFriend");
            });
        }

        // ---- Scene_Slot ----

        static void Slot()
        {
            Type s = typeof(SlotUIController);
            Prefab(s, "specialEfxPrefabs", "coinRainEfxPrefab", "popupTopup");
            With(s, "specialEfxPrefabs", typeof(SpecialEffect));
            With(s, "popupTopup", typeof(popup_topup));
            Hidden(s, "popup");
            // The popup made for SlotUIController.popup gets 3 tabs, 3 pages and 7 room images.
            Size(s, "popup.tabs", 3);
            Size(s, "popup.roomImages", 7);
            Size(typeof(SlotMachine), "columns", 5);
            Size(typeof(LoopingListResult), "resultImages", 3);
            // Twenty pay lines, lines_0 to lines_19. Each starts inactive, because the Hidden key
            // applies to every element made for the field.
            Size(typeof(_SlotBehaviourScript), "lines", 20);
            Hidden(typeof(_SlotBehaviourScript), "lines");
            // Each pay line is a drawing over the reels.
            Then(typeof(_SlotBehaviourScript), "lines", go => go.AddComponent<Image>().sprite = BlankSprite(go.name));
            After<SlotUIController>(c =>
            {
                Btn(c.gameObject, "BackClick", c, "BackClick");
                Btn(c.gameObject, "BuyCoinClick", c, "BuyCoinClick");
                Btn(c.gameObject, "SettingClick", c, "SettingClick");
                // History popup: tab 0 the pay table, 1 the jackpot list, 2 my history.
                Pages(c.popup, null, c.HuHistory.gameObject, c.UserHistory.gameObject);
                // With passSource set, Get_Data receives the tab toggle's own component of the
                // parameter type. The call is not limited to turning on, so it runs both when the
                // tab turns on and when it turns off.
                PersistentCall.Wire(c.popup.tabs[1].gameObject, c.HuHistory, "Get_Data", passSource: true);
                PersistentCall.Wire(c.popup.tabs[2].gameObject, c.UserHistory, "Get_Data", passSource: true);
                // The history button calls the popup's Show with "1".
                Btn(c.gameObject, "btnHistory", c.popup, "Show", "1");
            });
            // Registered after the hook above, but all rules are in place before any filling, so
            // both the pages and the Under rule apply.
            Under(typeof(SlotUIController), "popup", "HuHistory", "UserHistory");
        }
    }
}
