/*
 * Drives the dice-shaking table as a scene singleton: Awake stores the instance in Instance, and
 * every static entry point checks it for null, logging instead of acting once it is gone, before
 * forwarding to the dish, the doors, the player list, chat or the popups. Chips are pooled prefab
 * instances chosen by a chip index. AddChips spawns them at a start point and either stacks them
 * on a door's column or scatters them over the door area. TakeChipToHost and TakeChipToUser fly
 * chips off the table and reset the doors, and ClearChips recycles whatever is left. SetRoomData
 * rebuilds the whole board from a room snapshot. ownerCoins records the local player's chips so
 * that ClearBet can send them back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MsgPack.Serialization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class XocdiaUIController : MonoBehaviour
{
    /// <summary>
    /// Id set on the staggered delayed calls that AddChips creates, so that those pending spawns
    /// can be addressed as one group through DOTween's id-based calls.
    /// </summary>
    public static readonly string AddChipsTweenId = "AddChipsTweenId";
    /// <summary>
    /// Assigned in Awake. All static methods test it for null before use.
    /// </summary>
    public static XocdiaUIController Instance;

    /// <summary>
    /// Bet areas. Callers pass 1-based pot numbers (pot 1 maps to doors[0]).
    /// </summary>
    public Door[] doors;
    /// <summary>
    /// One prefab per chip index. The same index also selects the door column chipsTransform[j]
    /// that the chip stacks on.
    /// </summary>
    public GameObject[] chipPrefabs;
    public Transform hostTransform;
    public ChipButton[] chipButtons;
    public GameObject huycuocBtn;
    public Transform anotherTransform;
    public Image chipTypeImg;
    public Transform chipsPanelTransform;
    public BatDia batdia;

    public _PlayerScript currentUser;
    public _PlayerList_Helper playerListView;
    public _ChatView_Helper chatViewHelper;
    /// <summary>
    /// Index into chipButtons and Ultility.listMoney. It is set by CoinClick and read by BetClick.
    /// </summary>
    public int coinSelected = 0;
    /// <summary>
    /// Chips spawned for the local player, meaning calls that passed a coinIndex. ClearBet consumes
    /// this list and then clears it.
    /// </summary>
    public List<GameObject> ownerCoins;
    public HistoryPopup historyPopup;
    private RoomInfo roomData;
    public GameObject popupUserPrefab;
    public GameObject popupTopup;
    popup_userInfo popupUserInfo;
    GameObject topupPopup;
    /// <summary>
    /// Created empty in Start. SetHistory replaces it with the caller's list, AddHistory appends to
    /// it, and HistoryClick trims it to 30 entries.
    /// </summary>
    private List<CasinoVi> historyData;

    #region STATIC FUNC
    public static void SetTime(int time)
    {
        if (Instance != null)
        {
            Instance.batdia.SetTime(time);
        }
        else
        {
            UIHelper.Log("SetTime: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void StartShake()
    {
        if (Instance != null)
        {
            Instance.batdia.StartShake();
        }
        else
        {
            UIHelper.Log("StartShake: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void StopShake()
    {
        if (Instance != null)
        {
            Instance.batdia.StopShake();
        }
        else
        {
            UIHelper.Log("StopShake: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void Open()
    {
        if (Instance != null)
        {
            Instance.batdia.Open();
        }
        else
        {
            UIHelper.Log("Open: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void Close()
    {
        if (Instance != null)
        {
            Instance.batdia.Close();
        }
        else
        {
            UIHelper.Log("Close: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void SetVis(List<int> vis)
    {
        if (Instance != null)
        {
            Instance.batdia.SetVis(vis);
        }
        else
        {
            UIHelper.Log("SetVis: Xocdia UI Controller has been destroyed", true);
        }
    }

    /// <summary>
    /// Pots are 1-based: door i is marked as a winner when pot contains i + 1, so SetResult(2, 5)
    /// marks doors[1] and doors[4]. Doors that are not listed are left as they are, not set back to
    /// non-winning.
    /// </summary>
    public static void SetResult(params int[] pot)
    {
        if (Instance != null)
        {
            for (int i = 0; i < Instance.doors.Length; i++)
            {
                if (pot.Contains(i + 1))
                {
                    Door door = Instance.doors[i];
                    door.SetWin(true);
                }
            }
        }
        else
        {
            UIHelper.Log("SetResult: Xocdia UI Controller has been destroyed", true);
        }
    }

    /// <summary>
    /// When animated, eight delayed calls fire 0.4 s apart, at 0, 0.4 and so on up to 2.8 s. Each
    /// one lights a random door, and at 3.5 s the real door is lit. Without animation the real door
    /// is lit at once.
    /// </summary>
    public static void SetLucky(int pot, int rate, bool isAnimate = true)
    {
        if (Instance != null)
        {
            if (isAnimate)
            {
                for (int i = 0; i < 8; i++)
                {
                    DOVirtual.DelayedCall(0.4f * i, () =>
                    {
                        // The integer overload of Random.Range excludes its upper bound, so this
                        // picks one of doors[0] to doors[5].
                        int rand = UnityEngine.Random.Range(0, 6);
                        Instance.doors[rand].SetLucky(true, rate, delay: 0.4f);
                    });
                }

                DOVirtual.DelayedCall(3.5f, () =>
                {
                    Instance.doors[pot - 1].SetLucky(true, rate, delay: 0f);
                });
            }
            else
            {
                Instance.doors[pot - 1].SetLucky(true, rate, delay: 0f);
            }
        }
        else
        {
            UIHelper.Log("SetLucky: Xocdia UI Controller has been destroyed", true);
        }
    }

    public static void SetUsers(List<UserData> users)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUsers: Game UI Controller has been destroyed", true);
            return;
        }

        Instance.UpdateUIPlayers(users);
    }

    /// <summary>
    /// Reads roomData.chipType, so SetRoomData must have stored a room before this is called.
    /// </summary>
    public static void SetPlayersInRoom(List<UserData> users)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetPlayersInRoom: Game UI Controller has been destroyed", true);
            return;
        }

        Instance.playerListView.ClearList();
        Instance.playerListView.FillData(users, Instance.roomData.chipType);
    }

    /// <summary>
    /// roomData is stored before the null test, so passing null clears the stored room but leaves
    /// the board untouched.
    /// </summary>
    public static void SetRoomData(RoomInfo roomData)
    {
        if (Instance != null)
        {
            Instance.roomData = roomData;
            if (roomData != null)
            {
                // Clears the previous chips and labels before the snapshot's bets are drawn again.
                Instance.ResetBoard();
                
                Instance.roomData = roomData;

                // Same rule as in Awake: the chip-type image is hidden only when chipType is 1.
                Instance.chipTypeImg.gameObject.SetActive(roomData.chipType != 1);
                if (roomData.slots != null && roomData.slots.Any())
                {
                    foreach (var slot in roomData.slots)
                    {
                        if (slot.bet > 0)
                        {
                            // Splits the slot's total bet into chip indexes for this chip type.
                            // Each entry becomes one chip, placed without animation and without
                            // owner marking because no coinIndex is passed.
                            List<int> coins = Ultility.ConvertBet2Chip(slot.bet, roomData.chipType);
                            Instance.AddChipsFromUser(slot.pot, coins, isAnimate: false);
                        }
                    }

                    Instance.UpdateRoomBet(roomData.slots);

                }

                int timeCountDown = roomData.timeCountDown;
                // Cancelling a bet is only offered while the room is taking bets.
                Instance.huycuocBtn.SetActive(roomData.state == (int)CASINOGameState.BET);
                switch ((CASINOGameState)roomData.state)
                {
                    // In the DEAL state the countdown is forced to 0 whatever the snapshot says.
                    case CASINOGameState.DEAL: timeCountDown = 0; break;
                    case CASINOGameState.BET: UIHelper.Toast("Nhà cái bắt đầu nhận cược", -130); StopShake(); break;
                    case CASINOGameState.WAIT: UIHelper.Toast("Nhà cái kết thúc nhận cược", -130); break;
                    case CASINOGameState.END: break;
                    case CASINOGameState.CALCULATE: UIHelper.Toast("Xin vui lòng chờ ván mới", -130); break;
                }

                SetTime(timeCountDown);
            }
        }
        else
        {
            UIHelper.Log("SetRoomData: Game UI Controller has been destroyed", true);
        }
    }

    public static RoomInfo GetRoomData()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
            return null;
        }

        return Instance.roomData;
    }

    public static _PlayerScript GetUser()
    {
        if (Instance == null)
        {
            UIHelper.Log("GetRoomData: Game UI Controller has been destroyed", true);
            return null;
        }

        return Instance.currentUser;
    }

    public static void SetChat(RootChatData data)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetUIPlayers: Game UI Controller has been destroyed", true);
            return;
        }

        Instance.chatViewHelper.FillData(data, true);
    }

    /// <summary>
    /// Expects a 1-based index: GetDoor(1) returns doors[0] and GetDoor(doors.Length) returns the
    /// last door, while larger values return null.
    /// </summary>
    public static Door GetDoor(int doorIndex)
    {
        if (Instance == null)
        {
            UIHelper.Log("GetDoor: Game UI Controller has been destroyed", true);
            return null;
        }

        if (doorIndex <= Instance.doors.Length)
        {
            return Instance.doors[doorIndex - 1];
        }

        return null;
    }

    /// <summary>
    /// Keeps a reference to the caller's list, not a copy. Null leaves the current history in
    /// place.
    /// </summary>
    public static void SetHistory(List<CasinoVi> hisData)
    {
        if (Instance == null)
        {
            UIHelper.Log("SetHistory: Game UI Controller has been destroyed", true);
            return;
        }

        if (hisData != null)
        {
            Instance.historyData = hisData;
        }
    }

    /// <summary>
    /// Appends one result and, if the history popup is open, refreshes it through HistoryClick.
    /// That refresh also trims the list to 30 entries.
    /// </summary>
    public static void AddHistory(CasinoVi hisData)
    {
        if (Instance == null)
        {
            UIHelper.Log("AddHistory: Game UI Controller has been destroyed", true);
            return;
        }

        if (hisData != null)
        {
            Instance.historyData.Add(hisData);
        }

        if (Instance.historyPopup.gameObject.activeSelf)
        {
            Instance.HistoryClick();
        }
    }
    public static void SetUserInfo(RootUserInfo data)
    {
        if (Instance != null)
        {
            Instance.popupUserInfo.displayInfo(data);
        }
        else
        {
            UIHelper.Log("SetUserInfo: Xocdia UI Controller has been destroyed", true);
        }
    }
    #endregion STATIC FUNC

    #region PRIVATE FUNCTIONS
    /// <summary>
    /// Awake must run before any static call can take effect. The size-change subscription made
    /// here is removed in OnLeaveScene.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        UIHelper.Init(this.gameObject);
        Instance.chipTypeImg.gameObject.SetActive(Global._G.currentRoom.room.chipType!=1);
        for (int i = 0; i < chipPrefabs.Length; i++)
        {
            // Sets up a pool of 200 for each chip prefab. Spawn and Recycle in this class draw
            // from and return to these pools.
            chipPrefabs[i].CreatePool(200);
        }

        UIHelper.instance.OnSizeChanged += Instance_OnSizeChanged;
    }

    /// <summary>
    /// After a one-second delayed call, moves every chip on every door to its spot for the new
    /// layout without animation. Area chips get a fresh random offset around chipsTransform[4], and
    /// column chips are restacked in list order.
    /// </summary>
    void Instance_OnSizeChanged()
    {
        DOVirtual.DelayedCall(1f, delegate
        {
            for (int i = 0; i < doors.Length; i++)
            {
                int count = 0;
                foreach (ChipSprite chip in doors[i].chipOnArea)
                {
                    Vector3 v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.4f, 0.4f), 0);
                    chip.SetPosition(doors[i].chipsTransform[4].position + v, false, 0, false, 0);

                    count++;
                }

                count = 0;
                foreach (ChipSprite chip in doors[i].chipOnColumn)
                {
                    // Each chip sits 0.01 above the one before it, with the height capped at 40
                    // steps. The 50th chip, with a count of 49, therefore sits 0.4 above the
                    // column base, the same as the 41st.
                    Vector3 v = Vector3.up * Mathf.Min(count, 40) * 0.01f;
                    chip.SetPosition(doors[i].chipsTransform[chip.chipIndex].position + v, false, 0, false, 0);
                    count++;
                }
            }
        });
    }

    /// <summary>
    /// Labels the chip buttons. Rooms with chipType 1 get the first label set, and every other case
    /// gets the second, including a missing room. Each set has four labels, so at most four buttons
    /// are labelled.
    /// </summary>
    private void Start()
    {
        ownerCoins = new List<GameObject>();
        historyData = new List<CasinoVi>();

        string[] goldChipLabels = { "500", "2K", "10K", "50K" };
        string[] koinChipLabels = { "5K", "20K", "100K", "500K" };
        
        for (int i = 0; i < chipButtons.Length; i++)
        {
            if (Global._G != null && Global._G.currentRoom != null && Global._G.currentRoom.room != null && Global._G.currentRoom.room.chipType == 1)
            {
                chipButtons[i].SetText(goldChipLabels[i]);
            }
            else
            {
                chipButtons[i].SetText(koinChipLabels[i]);
            }
        }

        UpdateChipStage();
    }

    private void ClearChips()
    {
        try
        {
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < doors.Length; i++)
            {
                foreach (ChipSprite chip in doors[i].chipOnArea)
                {
                    list.Add(chip.gameObject);
                }

                foreach (ChipSprite chip in doors[i].chipOnColumn)
                {
                    list.Add(chip.gameObject);
                }

                doors[i].Reset();
            }

            foreach (var item in list)
            {
                item.Recycle();
            }
            
        }
        catch (Exception exc)
        {
            UIHelper.Log("XocdiaUIController/ClearChips: " + exc.Message, true);
        }

        // This second pass runs even if the first one threw. It recycles any object tagged "chip"
        // that is still in the scene, whether or not a door list held it.
        try
        {
            GameObject[] objs = GameObject.FindGameObjectsWithTag("chip");
            if (objs.Any())
            {
                foreach (GameObject obj in objs)
                {
                    obj.Recycle();
                }
            }
        }
        catch (Exception exc)
        {
            UIHelper.Log("XocdiaUIController/ClearChips: " + exc.Message, true);
        }
    }
    
    /// <summary>
    /// When a batch has more than three chips and beDelay is set, the spawns are spread evenly over
    /// about 2 s. With 10 chips the delay is 0.2 s each, so the last chip spawns at 1.8 s. Smaller
    /// batches, or calls with beDelay off, spawn every chip immediately.
    /// </summary>
    private void AddChips(List<int> coins, Vector3 from, Door door, bool isOwner, bool beDelay, bool isAnimate)
    {
        var delay = coins.Count > 3 ? 2f / coins.Count : 0f;
        for (int i = 0; i < coins.Count; i++)
        {
            // Copies the loop index so that each delayed closure reads its own coin rather than
            // the loop's final value.
            int ii = i;
            var callback = new TweenCallback(() =>
            {
                int j = coins[ii];
                GameObject obj = chipPrefabs[j].Spawn();
                ChipSprite chip = obj.GetComponent<ChipSprite>();

                // Parents the chip without keeping its world position, then places it at the start
                // point in world space.
                obj.transform.SetParent(chipsPanelTransform, false);
                obj.transform.position = from;
                chip.isOwner = isOwner;
                chip.chipIndex = j;

                Vector3 v = Vector3.zero;
                // Once a column already holds more than 40 chips of this index, Random.Range(0, 9)
                // < 3 sends roughly one new chip in three to a random spot on the door area,
                // within ±1 horizontally and ±0.4 vertically of chipsTransform[4].
                if (UnityEngine.Random.Range(0, 9) < 3 && door.ChipCountAt(j) > 40)
                {
                    v = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-0.4f, 0.4f), 0);
                    chip.SetPosition(door.chipsTransform[4].position + v, isAnimate, 0, false, 0);
                    j = 4;
                }
                else
                {
                    // The stack height stops growing at 40 chips (0.4 units), so chips past that
                    // point are drawn at the top height.
                    v = Vector3.up * Mathf.Min(door.ChipCountAt(j), 40) * 0.01f;
                    chip.SetPosition(door.chipsTransform[j].position + v, isAnimate, 0, door.ChipCountAt(j) >= 40 && !isOwner, door.ChipCountAt(j) < 40 ? 0 : 400);
                }

                // Only owner chips are recorded in ownerCoins, however tall the column is.
                if (door.ChipCountAt(j) < 40 || isOwner)
                {
                    if (isOwner)
                    {
                        ownerCoins.Add(obj);
                    }
                }

                // The flag passed here is false only for a non-owner chip that arrives at a column
                // already holding 40 or more chips of this index.
                door.AddChip(j, chip, door.ChipCountAt(j) < 40 || isOwner == true);
            });


            // Delayed spawns carry AddChipsTweenId. Immediate spawns run within this call.
            if (delay > 0 && beDelay == true)
            {
                DOVirtual.DelayedCall(delay * ii, callback).SetId(AddChipsTweenId);
            }
            else
            {
                callback();
            }
        }
    }
    #endregion PRIVATE FUNCTIONS 

    #region PUBLIC
    /// <summary>
    /// Removes the size-change handler added in Awake before clearing the board.
    /// </summary>
    public void OnLeaveScene()
    {
        UIHelper.instance.OnSizeChanged -= Instance_OnSizeChanged;

        Instance.ResetBoard();
    }

    /// <summary>
    /// Recycles all chips, sets every door's total and own bet to 0, switches off lucky marks, and
    /// returns the local player's panel to ready, not on turn, with an empty status.
    /// </summary>
    public void ResetBoard()
    {
        ClearChips();

        foreach (var door in doors)
        {
            door.SetAllBet(0);
            door.SetOwnerBet(0);
            door.SetLucky(false, 2);
        }

        if (currentUser != null)
        {
            currentUser.Reset();
            currentUser.SetReady(true);
            currentUser.SetTurn(false);
            currentUser.SetStatus(string.Empty);
        }
    }

    /// <summary>
    /// doorIndex is 1-based. A coinIndex makes the chips fly from that chip button and marks them
    /// as owner chips. The default of -1 starts them at anotherTransform and leaves them unmarked.
    /// isAnimate controls both the staggering and the flight.
    /// </summary>
    public void AddChipsFromUser(int doorIndex, List<int> coins, int coinIndex = -1, bool isAnimate = true)
    {
        if (doorIndex > doors.Length)
        {
            UIHelper.Log(this.GetType().Name + " AddChips: doorIndex is out of array 'doors'", true);
            return;
        }

        Vector3 from = coinIndex != -1 ? chipButtons[coinIndex].gameObject.transform.position : anotherTransform.position;

        AddChips(coins, from, doors[doorIndex - 1], coinIndex != -1, isAnimate, isAnimate);
    }

    /// <summary>
    /// Sets each door's total from the slots, mapping pot to doors[pot - 1]. When a user is given,
    /// their pot_bet_1 to pot_bet_6 fill doors[0] to doors[5], so this needs at least six doors.
    /// Their balance shows koin, or gold when chipType is 1.
    /// </summary>
    public void UpdateRoomBet(List<Slot> slots, UserData user = null)
    {
        if (slots == null || slots.Any() == false)
        {
            UIHelper.Log("UpdateRoomBet: slots is null or empty", true);
            return;
        }

        foreach (var slot in slots)
        {
            if (slot.pot > doors.Length)
            {
                UIHelper.Log(this.GetType().Name + " UpdateRoomBet: 'pot' is out of array 'doors'", true);
                continue;
            }
            doors[slot.pot - 1].SetAllBet(slot.bet);
        }

        if (user != null)
        {
            if (user.properties != null)
            {
                doors[0].SetOwnerBet(user.properties.pot_bet_1);
                doors[1].SetOwnerBet(user.properties.pot_bet_2);
                doors[2].SetOwnerBet(user.properties.pot_bet_3);
                doors[3].SetOwnerBet(user.properties.pot_bet_4);
                doors[4].SetOwnerBet(user.properties.pot_bet_5);
                doors[5].SetOwnerBet(user.properties.pot_bet_6);
            }

            currentUser.SetCoin(roomData.chipType != 1 ? user.koin : user.gold);
        }
    }

    /// <summary>
    /// Chips start at the host position and fly to the door without staggering. An empty coin list
    /// does nothing.
    /// </summary>
    public void AddChipFromHost(int doorIndex, List<int> coins, bool isOwner)
    {
        if (doorIndex > doors.Length)
        {
            UIHelper.Log(this.GetType().Name + " AddChips: doorIndex is out of array 'doors'", true);
            return;
        }

        if (coins.Any())
        {
            AddChips(coins, hostTransform.position, doors[doorIndex - 1], isOwner, false, true);
        }
    }

    /// <summary>
    /// The pots passed in are kept. Every other door has all its chips flown to the host and is
    /// then reset, so TakeChipToHost(3) sweeps doors 1, 2, 4, 5 and 6.
    /// </summary>
    public void TakeChipToHost(params int[] pots)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (pots.Contains(i + 1))
            {
                continue;
            }

            foreach (ChipSprite chip in doors[i].chipOnArea)
            {
                chip.SetPosition(hostTransform.position, true, 0, true, 0);
            }

            foreach (ChipSprite chip in doors[i].chipOnColumn)
            {
                chip.SetPosition(hostTransform.position, true, 0, true, 0);
            }

            doors[i].Reset();
        }
    }

    /// <summary>
    /// On each listed door, other players' chips fly to anotherTransform and owner chips fly to
    /// chipTypeImg. Start times are staggered in 0.1 s steps, repeating every 15 chips for others
    /// and every 5 for the owner. count includes owner chips and carries over from the area loop
    /// into the column loop, so the 20th chip on a door starts at 19 % 15 × 0.1 = 0.4 s if it is
    /// not an owner chip.
    /// </summary>
    public void TakeChipToUser(params int[] pots)
    {
        for (int i = 0; i < doors.Length; i++)
        {
            if (pots.Contains(i + 1))
            {
                int count = 0;
                int ownerCount = 0;
                foreach (ChipSprite chip in doors[i].chipOnArea)
                {
                    chip.SetPosition(chip.isOwner == false ? anotherTransform.position : chipTypeImg.transform.position, true, (chip.isOwner == false ? count % 15 : ownerCount % 5) * 0.1f, true, 0);

                    count++;
                    if (chip.isOwner)
                    {
                        ownerCount++;
                    }
                }
                
                foreach (ChipSprite chip in doors[i].chipOnColumn)
                {
                    chip.SetPosition(chip.isOwner == false ? anotherTransform.position : chipTypeImg.transform.position, true, (chip.isOwner == false ? count % 15 : ownerCount % 5) * 0.1f, true, 0);

                    count++;
                    if (chip.isOwner)
                    {
                        ownerCount++;
                    }
                }

                doors[i].Reset();
            }
        }
    }

    /// <summary>
    /// For each owner chip, spawns a new chip of the same index at its position and flies it to
    /// chipTypeImg. The original chip stays on the door but stops counting as an owner chip.
    /// Emptying the list afterwards means a second call does nothing until new owner chips are
    /// added.
    /// </summary>
    public void ClearBet()
    {
        foreach (var item in ownerCoins)
        {
            ChipSprite chip = item.GetComponent<ChipSprite>();
            chip.isOwner = false;
            int j = Mathf.Clamp(chip.chipIndex, 0, chipPrefabs.Length - 1);
            GameObject obj = chipPrefabs[j].Spawn();
            ChipSprite returningChip = obj.GetComponent<ChipSprite>();
            obj.transform.SetParent(chipsPanelTransform, false);
            obj.transform.position = item.transform.position;
            returningChip.SetPosition(chipTypeImg.transform.position, true, 0, true, 0);
        }
        ownerCoins.Clear();
    }

    /// <summary>
    /// The top-up popup is created once, on first use, and is shown again on later clicks.
    /// </summary>
    public void BuyCoinClick()
    {
        if (topupPopup == null)
        {
            topupPopup = Instantiate(popupTopup);
            topupPopup.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        }

        topupPopup.GetComponent<popup_topup>().OnShow();
    }
    #endregion

    #region FOR INSPECTOR

    /// <summary>
    /// doorIndex is 0-based from the Inspector and is sent as doorIndex + 1. The amount is the
    /// selected listMoney entry, divided by 10 in chipType 1 rooms, so an entry of 5000 would send
    /// 500. With no current room the amount stays 0. The lambda only runs the timeout log.
    /// </summary>
    public void BetClick(int doorIndex)
    {
        int amountBet = 0;
        if (Global._G.currentRoom != null && Global._G.currentRoom.room != null)
        {
            amountBet = Ultility.listMoney[coinSelected] / (Global._G.currentRoom.room.chipType != 1 ? 1 : 10);
        }

        BuildWarpHelper.CASINO_SetBet(doorIndex + 1, amountBet, () =>
        {
            UIHelper.Log("CASINO_SetBet is time out", true);
        });
    }

    /// <summary>
    /// Stores the selected chip index for BetClick and refreshes the chip buttons' on and off
    /// animations.
    /// </summary>
    public void CoinClick(int coinIndex)
    {
        coinSelected = coinIndex;
        UpdateChipStage();
    }

    public void BackClick()
    {
        BuildWarpHelper.LeaveRoom(() =>
        {
            UIHelper.Log("Leave room is timeout", true);
        });
    }

    /// <summary>
    /// Removes entries from the front, oldest first, until 30 remain; 35 entries lose their first
    /// 5. The list is changed in place, so a list handed to SetHistory is trimmed too.
    /// </summary>
    public void HistoryClick()
    {
        while (historyData.Count > 30)
        {
            historyData.RemoveAt(0);
        }

        historyPopup.SetData(historyData);
    }

    public void SoundClick()
    {
        UIHelper.Toast("Chức năng chưa được hoàn thiện", -130);
    }

    public void SettingClick()
    {
        UIHelper.Toast("Chức năng chưa được hoàn thiện", -130);
    }

    /// <summary>
    /// The loading indicator is turned on here, but in this method only the timeout callback turns
    /// it off.
    /// </summary>
    public void ClearBetClick()
    {
        UIHelper.Loading(true);
        BuildWarpHelper.CASINO_ClearBet(() =>
        {
            UIHelper.Log("CASINO_ClearBet is time out", true);

            UIHelper.Loading(false);
        });
    }

    /// <summary>
    /// Only index 0 fills in the local user's id, and the popup path runs only when that id is
    /// positive. The popup is created once and reused. It first shows the locally held user data,
    /// and SetUserInfo can later refresh it.
    /// </summary>
    public void Avatar_Click(int index)
    {
        userRequest request = new userRequest();
        RootUserInfo userInfo = new RootUserInfo();
        if ((index == 0))
        {
            request.userId = Global._G.user.id;
            userInfo.user = Global._G.user;
        }

        if (request.userId > 0)
        {
            request.userId = Global._G.user.id;
            userInfo.user = Global._G.user;
            TemplateWarpRequestBuilder.getUserInfo(request);
            if (popupUserInfo == null)
            {
                GameObject popupUser = Instantiate(popupUserPrefab);
                popupUserInfo = popupUser.GetComponent<popup_userInfo>();
            }
            popupUserInfo.displayInfo(userInfo);
            popupUserInfo.displayType(true, false);
            popupUserInfo.OnShow(0);
            popupUserInfo.transform.SetParent(UIHelper.GetCurrentCanvas(), false);
        }
    }
    #endregion

    #region FOR UI
    /// <summary>
    /// Only the entry whose id matches the local user is used. The first time, that entry becomes
    /// currentUser.Data. Later calls copy only gold and koin into the existing Data before SetData
    /// receives the new entry with owner cleared.
    /// </summary>
    private void UpdateUIPlayers(List<UserData> users)
    {
        foreach (var x in users)
        {
            if (x.id == Global._G.user.id)
            {
                if (currentUser.Data == null)
                {
                    currentUser.Data = x;
                }
                else
                {
                    currentUser.Data.gold = x.gold;
                    currentUser.Data.koin = x.koin;
                }
                x.owner = false;
                
                currentUser.SetData(x);
                currentUser.SetCoin(roomData.chipType != 1 ? x.koin : x.gold);

                currentUser.SetReady(true);
                currentUser.SetTurn(false);
                currentUser.SetStatus(string.Empty);
            }
        }
    }

    /// <summary>
    /// Sends the "IsOn" or "IsOff" trigger to each chip button's Animator to match its toggle, so
    /// every toggle must carry an Animator.
    /// </summary>
    public void UpdateChipStage()
    {
        foreach (ChipButton chipButton in chipButtons)
        {
            if (chipButton.toggle.isOn)
            {
                chipButton.toggle.gameObject.GetComponent<Animator>().SetTrigger("IsOn");
            }
            else
            {
                chipButton.toggle.gameObject.GetComponent<Animator>().SetTrigger("IsOff");
            }
        }
    }
    #endregion
}
