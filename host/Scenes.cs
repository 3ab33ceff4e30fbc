// The scenes: one builder per scene name the code loads. Each makes the scene's root objects with the
// game's MonoBehaviours that scene holds; the filler (Filler.cs) and the per-class knowledge (Knowledge.cs)
// make the rest. The first scene built also brings the objects that live on across scenes (DontDestroyOnLoad):
// TemplateWarpClient, ImageSheet and UIHelper with its Minigame and prefabs; they stay until the game quits.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Filler;

namespace Host
{
    public static class Scenes
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>
        {
            { "Main_2", Main2 },
            { "List_game_Portable", Lobby },
            { "topUser", TopUser },
            { "usercp", UserCp },
            { "Game_Xocdia_V2", () => Casino(false) },
            { "Game_Baucua_V2", () => Casino(true) },
            { "Game_BACAY_V2", CardTable },
            { "Scene_Slot", Slot },
            { "Game_TLMNDL_V2", () => { } }, // no script of this scene is in src/: it loads empty
        };

        public static bool Known(string name) => builders.ContainsKey(name);

        // Engine.BuildScene: called by LoadScene after the old scene's objects are gone.
        public static void Build(string name)
        {
            Knowledge.Register();
            if (!builders.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: the host has no builder for it");
                return;
            }
            if (TemplateWarpClient._wc == null) Persistent();
            PrefabHolder = Holder("Prefabs", false);
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            build();
        }

        // An inactive root object that holds prefabs: a prefab is active itself, so its copies are, but
        // nothing under the holder ever wakes.
        static Transform Holder(string name, bool persistent)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            if (persistent) UnityEngine.Object.DontDestroyOnLoad(go);
            return go.transform;
        }

        static GameObject Root(string name)
        {
            var go = new GameObject(name);
            ((RectTransform)go.transform).sizeDelta = new Vector2(1280, 720);
            return go;
        }

        // The scene's canvas holding its main script; the script's Canvas field (when it has one) is the
        // canvas itself.
        static T Canvas<T>() where T : Component
        {
            var canvas = Root("Canvas");
            var c = canvas.AddComponent<T>();
            var f = typeof(T).GetField("Canvas");
            if (f != null && f.FieldType == typeof(GameObject)) f.SetValue(c, canvas);
            Fill(c);
            return c;
        }

        // ---- the objects that live on ----

        static Transform persistentHolder;

        static void Persistent()
        {
            if (persistentHolder != null) UnityEngine.Object.Destroy(persistentHolder.gameObject);
            persistentHolder = Holder("PersistentPrefabs", true);
            PrefabHolder = persistentHolder;

            var wc = new GameObject("TemplateWarpClient");
            Add<TemplateWarpClient>(wc);
            var sheet = new GameObject("ImageSheet");
            sheet.AddComponent<ImageSheet>();
            var ui = new GameObject("UIHelper");
            Add<UIHelper>(ui);
        }

        // ---- scenes ----

        static void Main2()
        {
            Canvas<login>();
            var push = new GameObject("OneSignal");
            Add<OneSignalManager>(push);
        }

        static void Lobby()
        {
            Canvas<list_game>();
        }

        static void TopUser()
        {
            Canvas<topUser>();
        }

        static void UserCp()
        {
            Canvas<usercp>();
        }

        static void Casino(bool baucua)
        {
            // Xoc Dia shows four coins (two faces) and counts odd and even; Bau Cua three dice of six
            // faces and counts each face.
            Size(typeof(BatDia), "visImages", baucua ? 3 : 4);
            Size(typeof(BatDia), "visSprites", baucua ? 6 : 2);
            Size(typeof(HistoryPopup), "potsCountTxt", baucua ? 6 : 2);
            var ui = Canvas<XocdiaUIController>();
            var type = baucua ? CASINOGameType.BAUCUA : CASINOGameType.XOCDIA;
            ui.batdia.gameType = type;
            ui.historyPopup.gameType = type;
            var item = GetField<GameObject>(ui.historyPopup, "itemPrefab");
            if (baucua) Add<BaucuaHistoryItem>(item);
            else Add<XocdiaHistoryItem>(item);
            var manager = new GameObject("GameManager");
            if (baucua) Add<BAUCUAGameManager>(manager);
            else Add<XOCDIAGameManager>(manager);
        }

        static void CardTable()
        {
            // One scene for Ba Cay, Ba Cay Ga and Lieng; Lieng's turns need its own manager.
            var ui = Canvas<BacayUIController>();
            var manager = new GameObject("GameManager");
            if (Global._G.lobbyName == "LIENG") Add<LIENG_GameManager>(manager);
            else Add<CardGameManager>(manager);
            // Inviting players who wait in the table's lobby.
            var invite = Child(ui.gameObject, "InviteFriend");
            invite.SetActive(false);
            Add<InviteFriend>(invite);
            var open = Child<Button>(ui.gameObject, "btnInvite");
            PersistentCall.Wire(open.gameObject, invite, "SetActive", "true");
        }

        static void Slot()
        {
            var ui = Canvas<SlotUIController>();
            var grid = ui.slotMachine.gameObject;
            if (grid.GetComponent<GridLayoutGroup>() == null) grid.AddComponent<GridLayoutGroup>();
            grid.AddComponent<ResizeColumn>();
            var manager = new GameObject("GameManager");
            Add<SlotGameManager>(manager);
        }
    }
}
