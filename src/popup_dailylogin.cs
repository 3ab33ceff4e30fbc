/*
 * Runs a Unity popup that shows this month's login calendar, five streak reward chests, a daily
 * mission list and an achievement list, and lets the player claim their rewards. Server callbacks
 * on the shared TemplateWarpClient._wc only enqueue work on a static queue, and Update drains that
 * queue so every handler runs on Unity's main thread. Awake registers the callbacks and asks for
 * the login state, whose response draws the calendar and wires the chest buttons. A claim stores
 * its pending reward and buttons in fields that the matching done-handler reads later. The mission
 * and achievement tabs fetch on demand and rebuild their rows on each response.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class popup_dailylogin : MonoBehaviour {
    public PopUpBehaviourScript pm;
    public GameObject contentAchi;
    public GameObject contentQuest;
    /// <summary>
    /// cellAchieve is the row prefab for both the mission and the achievement lists; cellDaily is
    /// cloned once per calendar day into contentDaily.
    /// </summary>
    public GameObject cellAchieve, contentDaily, cellDaily;
    public GameObject progressBar;
    public Text dayLogin;
    [SerializeField]
    private Text userCoin;
    /// <summary>
    /// Each pair is one chest tier: the first button is the claim button, and the second is the
    /// claimed state shown after a successful claim.
    /// </summary>
    public Button gold_1_1, gold_1_2, gold_2_1, gold_2_2, gold_3_1, gold_3_2, gold_4_1, gold_4_2, gold_5_1, gold_5_2;
    /// <summary>
    /// One hint button per tier, in the same order as the chest pairs; a tap shows a toast
    /// previewing that tier's reward.
    /// </summary>
    public Button hint1, hint2, hint3, hint4, hint5;
    /// <summary>
    /// Shared by both list tabs and replaced by whichever list response was handled last.
    /// </summary>
    private GameObject[] listAchieve;
    /// <summary>
    /// Reward amounts remembered when a mission or achievement is clicked, used when the server's
    /// Reward reports zero or less.
    /// </summary>
    private int rewardChip, rewardGold;
    private Button[][] listBtn_consecutive;
    private Button[] hint;
    /// <summary>
    /// Set by ChestHandle and read by onClaimRewardDone, so they describe the most recent chest
    /// claim.
    /// </summary>
    private LoginValue currLValue;
    private Button currShow;
    private Button currHide;

    /// <summary>
    /// Tier names compared against the streak count; "All" marks the tier that needs every day of
    /// the month.
    /// </summary>
    private string[] list_consecutive;
    /// <summary>
    /// Same tiers with lowercase "all", used as keys into the server's claimed object and as the
    /// claim request value.
    /// </summary>
    private string[] list_consecutive_1;


    /// <summary>
    /// Static, so every instance of this popup drains the same queue.
    /// </summary>
    public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();


    /// <summary>
    /// Number of days this month whose login_stats entry is "1"; it only grows inside
    /// onGetCurrentDailyLoginDone.
    /// </summary>
    private int consecutiveDays;

    /// <summary>
    /// Set after the first successful achievement load so that tabhandle does not fetch again.
    /// </summary>
    private bool isGetUserAchi;
    private bool isGetUserQuest;

    /// <summary>
    /// Callbacks must be registered before getCurrentDailyLogin is sent so that its response has a
    /// handler.
    /// </summary>
    private void Awake()
    {
        addListener();
        list_consecutive = new string[] { "2", "5", "10", "20", "All" };
        list_consecutive_1 = new string[] { "2", "5", "10", "20", "all" };

        // Array order must match the tier order in list_consecutive: 2, 5, 10, 20, all.
        hint = new Button[] { hint1, hint2, hint3, hint4, hint5 };

        listBtn_consecutive = new Button[][]
        {
            new[] { gold_1_1, gold_1_2 },
            new[] { gold_2_1, gold_2_2 },
            new[] { gold_3_1, gold_3_2 },
            new[] { gold_4_1, gold_4_2 },
            new[] { gold_5_1, gold_5_2 },
        };

        // The reply arrives through onGetCurrentDailyLoginDone via the main-thread queue.
        TemplateWarpRequestBuilder.getCurrentDailyLogin();
    }
    /// <summary>
    /// Refreshes the coin label each time the popup becomes active, since the balance may have
    /// changed while it was hidden.
    /// </summary>
    private void OnEnable()
    {
        userCoin.text = Ultility.FormatNumber(Global._G.user.koin);
    }

    /// <summary>
    /// Adds to the cached local user balances; only koin is shown on this popup.
    /// </summary>
    private void plusCurrency(int goldValue, int coinValue)
    {
        Global._G.user.koin += coinValue;
        Global._G.user.gold += goldValue;
        userCoin.text = Ultility.FormatNumber(Global._G.user.koin);
    }

    /// <summary>
    /// TryDequeue in a loop runs every action queued so far in the same frame, and an action queued
    /// while draining also runs this frame.
    /// </summary>
    private void Update()
    {
        // dispatch stuff on main thread
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
    }
    /// <summary>
    /// Uses plain assignment, so calling it again replaces the handlers instead of stacking them,
    /// and it overwrites whatever other handlers the shared client had.
    /// </summary>
    private void addListener() {
        TemplateWarpClient._wc.onGetCurrentDailyLoginDone = delegate (int status, JSONObject data) {
            ExecuteOnMainThread.Enqueue(() => { onGetCurrentDailyLoginDone(status, data); });
        };
        TemplateWarpClient._wc.onClaimRewardDone = delegate (int status) {
            ExecuteOnMainThread.Enqueue(() => { onClaimRewardDone(status); });
        };
        
        TemplateWarpClient._wc.onGetUserAchievementDone = delegate (int status, RootAchievement data) {
            ExecuteOnMainThread.Enqueue(() => { onGetUserAchievementDone(status, data); });
        };
        TemplateWarpClient._wc.onGetAchievementBonusDone = delegate (int status, Reward data) {
            ExecuteOnMainThread.Enqueue(() => { onGetAchievementBonusDone(status, data); });
        };
    
        TemplateWarpClient._wc.onGetDailyMissionDone = delegate (int status, RootAchievement data) {
            ExecuteOnMainThread.Enqueue(() => { onGetDailyMissionDone(status, data); });
        };
        TemplateWarpClient._wc.onGetDailyBonusDone = delegate (int status, Reward data) {
            ExecuteOnMainThread.Enqueue(() => { onGetDailyBonusDone(status, data); });
        };
    }

    /// <summary>
    /// Clears only the mission and chest-claim callbacks on the shared client.
    /// </summary>
    private void removeListener() {
        TemplateWarpClient._wc.onGetDailyMissionDone = null;
        TemplateWarpClient._wc.onClaimRewardDone = null;
    }

    /* response */
    private void onGetCurrentDailyLoginDone(int resultCode, JSONObject data)
    {
        // On any other result code nothing is drawn and the chest buttons stay unwired.
        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            #region  ngày đăng nhập

            // login_stats is keyed by "yyyy-MM-dd" date strings with "1" for a logged-in day;
            // claimed is keyed by tier names from list_consecutive_1.
            JSONObject login_stats = data["login_stats"];
            JSONObject claimed     = data["claimed"];

            // The month comes from the device's local clock, so the calendar follows the device
            // date rather than the server date.
            DateTime dateNow = System.DateTime.Now;
            int month = dateNow.Month;
            int year = dateNow.Year;
            int numberOfDays = DateTime.DaysInMonth(year, month);

            // One cell per day of the month; for February 2024, DaysInMonth gives 29 cells.
            for (int i = 0; i < numberOfDays; i++)
            {
                int _day = i + 1;
                string day = _day.ToString();
                string _month = month.ToString();

                // Zero-pads the day and month to build the key: day 5 of March 2024 gives
                // "2024-03-05".
                if ((i + 1) < 10)
                {
                    day = "0" + day;
                }
                if (month < 10)
                {
                    _month = "0" + month;
                }
                var key = year + "-" + _month + "-" + day;
                GameObject dailyCell = Instantiate(cellDaily);
                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                dailyCell.transform.SetParent(contentDaily.transform, false);
                // Relies on the prefab's child order: textList[0] is the day label and textList[1]
                // the reward amount; index 0 of the Transform array is the cell root, and indices
                // 3 to 5 are the logged-in markers.
                Text[] textList = dailyCell.GetComponentsInChildren<Text>();
                Transform[] textCell = dailyCell.GetComponentsInChildren<Transform>();
                textList[0].text = "Ngày " + (i + 1);
                // days_login.days is indexed by day, so it needs at least as many entries as the
                // month has days.
                string gold = Ultility.FormatNumber(Global._G.days_login.days[i].amount);
                textList[1].text = gold + "";

                // ToString on a JSON string value keeps its quotes, so they are trimmed before
                // comparing with "1".
                if (login_stats[key].ToString().Trim('"') == "1")
                {
                    consecutiveDays = consecutiveDays + 1;
                }
                else
                {
                    // Hides the logged-in markers for days without a login.
                    textCell[3].gameObject.SetActive(false);
                    textCell[4].gameObject.SetActive(false);
                    textCell[5].gameObject.SetActive(false);
                }
            }
            #endregion

            #region hop qua
            // Maps the count onto four quarter segments of the bar: 2–5, 5–10, 10–20 and 20–month
            // end. Example: 7 days gives 0.25 + 0.25·2/5 = 0.35. A count at or above numberOfDays
            // keeps progress at 1.
            float progress = 1;
            if (consecutiveDays > 2)
            {
                progressBar.SetActive(true);
            
                if (consecutiveDays > 2 && consecutiveDays < 5)
                {
                    // Within the first segment, 3 days gives 0.25·1/3 ≈ 0.083 and 4 days gives ≈
                    // 0.167; two or fewer days hide the bar instead.
                    progress = 0.25f * (consecutiveDays - 2) * (1 / 3f);
                }
                else if (consecutiveDays >= 5 && consecutiveDays < 10)
                {
                    progress = 0.25f + 0.25f * (consecutiveDays - 5) * (1 / 5f);
                }
                else if (consecutiveDays >= 10 && consecutiveDays < 20)
                {
                    progress = 0.5f + 0.25f * (consecutiveDays - 10) * (1 / 10f);
                }              
                else if (consecutiveDays >= 20 && consecutiveDays < numberOfDays)
                {
                    // The last segment stretches over the days left after 20: with 31 days and 30
                    // logged, 0.75 + 0.25·10/11 ≈ 0.977.
                    progress = 0.75f + 0.25f * (consecutiveDays - 20) * (1 / (numberOfDays - 20f));
                }
                Image img = progressBar.GetComponent<Image>();
                img.fillAmount = progress;
            }
            else
            {
                progressBar.SetActive(false);
            }
            #endregion

            // Pads to two digits: 7 becomes "07".
            if (consecutiveDays < 10)
            {
                dayLogin.text = "0" + consecutiveDays;
            }
            else
            {
                dayLogin.text = consecutiveDays + "";
            }

            for (int i = 0; i < listBtn_consecutive.Length; i++)
            {
                // Declared inside the loop, so each hint and chest closure captures its own tier's
                // value.
                LoginValue lValue = new LoginValue();
                if (i == 0)
                {
                    lValue = Global._G.consecutive_days_login.login2Day;
                }
                else if (i == 1)
                {
                    lValue = Global._G.consecutive_days_login.login5Day;
                }
                else if (i == 2)
                {
                    lValue = Global._G.consecutive_days_login.login10Day;
                }
                else if (i == 3)
                {
                    lValue = Global._G.consecutive_days_login.login20Day;
                }
                else if (i == 4)
                {
                    lValue = Global._G.consecutive_days_login.loginAllDay;
                }
                hint[i].onClick.AddListener(() => { onHintTouch(lValue); });

                // A claimed value of 1 hides the claim button; otherwise the claimed-state button
                // is hidden and the claim button is enabled or locked.
                int _claimed = Convert.ToInt32(claimed[list_consecutive_1[i]].ToString().Trim('"'));
                if (_claimed == 1)
                {
                    listBtn_consecutive[i][0].gameObject.SetActive(false);
                }
                else
                {
                    listBtn_consecutive[i][1].gameObject.SetActive(false);
                    // A tier is locked while the count is below its threshold; "All" needs a count
                    // of at least days_login.days.Count. Example: with 7 days, tiers 2 and 5 are
                    // claimable, and 10, 20 and all are locked.
                    if ((list_consecutive[i] != "All" && Convert.ToInt32(list_consecutive[i]) > consecutiveDays)
                       || (list_consecutive[i] == "All" && consecutiveDays < Global._G.days_login.days.Count))
                    {
                        // Takes the color of the claimed-state button, sets alpha to 0.5, applies
                        // it to the claim button, and disables the Button component so it cannot
                        // be clicked.
                        Color color = listBtn_consecutive[i][1].image.color;
                        color.a = 0.5f;
                        listBtn_consecutive[i][0].image.color = color;
                        listBtn_consecutive[i][0].enabled = false;
                    }
                    else
                    {
                        // Copies the loop variable so each closure keeps its own tier index rather
                        // than the final value of i.
                        int index = i;
                        listBtn_consecutive[i][0].onClick.AddListener(() => {
                            ChestHandle(index, lValue, listBtn_consecutive[index][0], listBtn_consecutive[index][1]);
                        });
                    }
                }
            }
        }
    }

    /// <summary>
    /// A successful claim swaps the chest buttons, credits the reward locally, shows a popup and
    /// refreshes the message count and user info. The empty string on success keeps the toast from
    /// showing.
    /// </summary>
    private void onClaimRewardDone(int resultCode)
    {
        string str;
        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            str = string.Empty;
            currShow.gameObject.SetActive(false);
            currHide.gameObject.SetActive(true);
            // Credits the amounts from currLValue, which must have been set by ChestHandle before
            // this response.
            plusCurrency(currLValue.gold, currLValue.koin);
            string msg = "Bạn đã nhận được ";
            if (currLValue.gold > 0)
            {
                msg += Ultility.CoinToStringNoMark(currLValue.gold) + " " + Global._G.goldName;
            }
            if (currLValue.koin > 0)
            {
                msg += Ultility.CoinToStringNoMark(currLValue.koin) + " " + Global._G.chipName;
            }
            UIHelper.ShowPopup("Phần thưởng", msg, string.Empty, null, string.Empty, null, string.Empty, null);
            TemplateWarpRequestBuilder.getUserMessageCount();

            // Asks the server for fresh user info after the local credit.
            userRequest req = new userRequest();
            req.userId = Global._G.user.id;
            TemplateWarpRequestBuilder.getUserInfo(req);
        }
        else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIM_FAIL)
        {
            str = "Nhận thưởng thất bại";
        }
        else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIMED)
        {
            str = "Bạn đã nhận thưởng";
        }
        else
        {
            str = "Nhận thưởng thất bại (" + resultCode + ")";
        }
        if (!(str == string.Empty))
        {
            UIHelper.Toast(str, -130, null);
        }
    }

    #region tat ca nhiem vu
    /// <summary>
    /// Keeps only achievements whose zoneId belongs to a displayable lobby or equals -1, then
    /// rebuilds the achievement rows. When the data is null the list stays empty and the result
    /// code is replaced with 4.
    /// </summary>
    private void onGetUserAchievementDone(int resultCode, RootAchievement _data) {

        List<Achievement> achievements = new List<Achievement>();
        List<Achievement> list = new List<Achievement>();
        if (_data != null)
        {
            achievements = _data.data;
     
            List<Lobby> displayLobbies = new List<Lobby>();
            RootLobby rootLobby = Global._G.listLobby;
            foreach (Lobby lobby in rootLobby.lobbies)
            {
                // A lobby is displayable when its name appears in list_game.availableDisplayLobby.
                if (Array.IndexOf(list_game.availableDisplayLobby, lobby.name) != -1)
                {
                    displayLobbies.Add(lobby);
                }
            }
            List<Lobby> listLobby = displayLobbies;
            {
                // A placeholder lobby with id -1 so that achievements with zoneId -1 also pass the
                // filter.
                Lobby showAllLobby = new Lobby();
                showAllLobby.id = -1;
                listLobby.Add(showAllLobby);
                // An achievement is added once for each lobby entry with a matching id, so two
                // lobbies that share an id would list it twice.
                for (int i = 0; i < achievements.Count; i++)
                {
                    for (int ii = 0; ii < listLobby.Count; ii++)
                    {
                        if (achievements[i].zoneId == listLobby[ii].id)
                        {
                            list.Add(achievements[i]);
                        }
                    }
                }
            }
        }
        else
        {
            resultCode = 4;
        }

        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            isGetUserAchi = true;

            // Clears rows from a previous load; Destroy takes effect at the end of the frame,
            // after the new rows are added.
            if (contentAchi.transform.Cast<Transform>().Any()) {
                RectTransform rTransform = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
                rTransform.sizeDelta = new Vector2(1151, 126f);

                foreach (Transform tran in contentAchi.transform) {
                    Destroy(tran.gameObject);
                }
                listAchieve = null;
            }
            RectTransform rTransform1 = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
            // Sizes the scroll content at 126 units per row: 8 rows give 1008.
            rTransform1.sizeDelta = new Vector2(1151, 126f * list.Count);

            listAchieve = new GameObject[list.Count];
            // The lambda parameters are swapped, so rows sort by descending progress: 3/4 (0.75)
            // comes before 1/5 (0.2).
            list.Sort((y, x) => (((float)x.actual / x.target).CompareTo((float)y.actual / y.target)));
            for (int i = 0; i < list.Count; i++)
            {
                listAchieve[i] = Instantiate(cellAchieve);
                string text = (list[i].desc).ToString();
                listAchieve[i].GetComponent<melderia_achievement>().SetText(text);
                listAchieve[i].GetComponent<melderia_achievement>().SetMoney(list[i].gold, list[i].koin);
                float actual = (float)list[i].actual;
                float target = (float)list[i].target;
                float percent = ((float)list[i].actual) / ((float)list[i].target);
                listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, actual, target);

                // Uses the lobby id as the icon suffix when zoneId matches a lobby, so zoneId 12
                // gives "icon_lobby_12"; zoneId -1 keeps "icon_lobby_yoker".
                string icon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++)
                {

                    if (Global._G.listLobby.lobbies[j].id == list[i].zoneId)
                    {
                        icon = Global._G.listLobby.lobbies[j].id.ToString();
                       
                    }
                }
                    listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + icon);
                // Status 1 marks a claimable item and relabels its button as "NHẬN".
                if (list[i].status == 1)
                {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
                }
                int idx = i;
                // idx pins the row, so each button claims or navigates for its own achievement.
                listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(() => { OnAchieveClick(list[idx]); });
                listAchieve[i].transform.SetParent(contentAchi.transform, false);
            }
        }
    }
    /// <summary>
    /// Uses the server's amounts when they are positive and otherwise falls back to those
    /// remembered in OnAchieveClick. Example: data.koin 0 with rewardChip 500 credits 500 chips. It
    /// then refetches achievements to redraw their states.
    /// </summary>
    private void onGetAchievementBonusDone(int resultCode, Reward data) {
        string response = string.Empty;
        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            int chip = data.koin <= 0 ? rewardChip : data.koin;
            int gold = data.gold <= 0 ? rewardGold : data.gold;

            // convert chip and golds to abbreviated format
            string abbrevChip  = Ultility.FormatNumber(chip);
            string abbrevGold  = Ultility.FormatNumber(gold);

            plusCurrency(gold, chip);

            response = "Nhận thưởng thành công. Phần thưởng là ";

            // Shows the chip amount first, then " - " and the gold amount when both are positive.
            if (chip > 0) {

                response += abbrevChip + " " + Global._G.chipName;

                if (gold > 0) {

                    response = response +  " - " + abbrevGold + " " + Global._G.goldName;
                }

            } else if (gold > 0) {

                response += abbrevGold + " " + Global._G.goldName;
            }

            TemplateWarpRequestBuilder.getUserMessageCount();
        }
        else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIM_FAIL)
        {
            response = "Nhận thưởng thất bại";
        }
        else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIMED)
        {
            response = "Bạn đã nhận thưởng";
        }
        // Runs for every result code, so a code other than the three handled shows an empty toast.
        UIHelper.Toast(response, 0, null);
        TemplateWarpRequestBuilder.getUserAchievement();

    }
    #endregion 

    #region nhiem vu trong ngay
    /// <summary>
    /// Same filter and rebuild as onGetUserAchievementDone, but into contentQuest; rows with status
    /// 2 also hide their button and show the done marker.
    /// </summary>
    private void onGetDailyMissionDone(int resultCode, RootAchievement _data) {
        List<Achievement> achievements = new List<Achievement>();
        List<Achievement> list = new List<Achievement>();
        if (_data != null)
        {
            achievements = _data.data;
           
            List<Lobby> displayLobbies = new List<Lobby>();
            RootLobby rootLobby = Global._G.listLobby;
            foreach (Lobby lobby in rootLobby.lobbies)
            {
                if (Array.IndexOf(list_game.availableDisplayLobby, lobby.name) != -1)
                {
                    displayLobbies.Add(lobby);
                }
            }
            List<Lobby> listLobby = displayLobbies;
            {
                Lobby showAllLobby = new Lobby();
                showAllLobby.id = -1;
                listLobby.Add(showAllLobby);
                for (int i = 0; i < achievements.Count; i++)
                {
                    for (int ii = 0; ii < listLobby.Count; ii++)
                    {
                        if (achievements[i].zoneId == listLobby[ii].id)
                        {
                            list.Add(achievements[i]);
                        }
                    }
                }
            }
        }
        else
        {
            resultCode = 4;
        }

        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
            if (contentQuest.transform.Cast<Transform>().Any())
            {
                RectTransform rTransform = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
                rTransform.sizeDelta = new Vector2(1151, 126f);

                foreach (Transform tran in contentQuest.transform)
                {
                    Destroy(tran.gameObject);
                }
                // Clears the same listAchieve array the achievement tab uses.
                listAchieve = null;
            }
            RectTransform rTransform1 = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
            rTransform1.sizeDelta = new Vector2(1151, 126f * list.Count);

            listAchieve = new GameObject[list.Count];
            list.Sort((y, x) => (((float)x.actual / x.target).CompareTo((float)y.actual / y.target)));
            for (int i = 0; i < list.Count; i++)
            {
                listAchieve[i] = Instantiate(cellAchieve);
                string text = (list[i].desc).ToString();
                listAchieve[i].GetComponent<melderia_achievement>().SetText(text);
                listAchieve[i].GetComponent<melderia_achievement>().SetMoney(list[i].gold, list[i].koin);
                float actual = (float)list[i].actual;
                float target = (float)list[i].target;
                float percent = ((float)list[i].actual) / ((float)list[i].target);
                listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, actual, target);

                string icon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++)
                {

                    if (Global._G.listLobby.lobbies[j].id == list[i].zoneId)
                    {
                        icon = Global._G.listLobby.lobbies[j].id.ToString();
                       
                    }
                }
                    listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + icon);
                if (list[i].status == 1)
                {
                    listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
                }
                // Status 2 marks a claimed mission: the button is hidden and the done marker
                // shown.
                if (list[i].status == 2)
                {
                    listAchieve[i].GetComponent<melderia_achievement>().button.gameObject.SetActive(false);
                    listAchieve[i].GetComponent<melderia_achievement>().done.gameObject.SetActive(true);
                }
                int idx = i;
                // Mission rows route to OnQuestClick, which claims through claimDailyQuestBonus
                // instead of the achievement call.
                listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(() => { OnQuestClick(list[idx]); });
                listAchieve[i].transform.SetParent(contentQuest.transform, false);
            }
        }
    }
    /// <summary>
    /// Same reward fallback and message as onGetAchievementBonusDone, followed by a refetch of the
    /// daily missions.
    /// </summary>
    private void onGetDailyBonusDone(int resultCode, Reward data) {
        string response = string.Empty;
        if (resultCode == (int)WarpResponseResultCode.SUCCESS) {
            int chip = data.koin <= 0 ? rewardChip : data.koin;
            int gold = data.gold <= 0 ? rewardGold : data.gold;
            plusCurrency(gold, chip);

            string abbrevChip = Ultility.FormatNumber(chip);
            string abbrevGold = Ultility.FormatNumber(gold);

            response = "Nhận thưởng thành công. Phần thưởng là ";
            if (chip > 0)
            {
                response = response + abbrevChip + " " + Global._G.chipName;
                if (gold > 0)
                {
                    response = response + " - " + abbrevGold + " " + Global._G.goldName;
                }
            }
            else if (gold > 0)
            {
                response = response + abbrevGold + " " + Global._G.goldName;
            }
            TemplateWarpRequestBuilder.getUserMessageCount();
        } else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIM_FAIL) {
            response = "Nhận thưởng thất bại";
        } else if (resultCode == (int)WarpResponseResultCode.DAILY_LOGIN_CLAIMED) {
            response = "Bạn đã nhận thưởng";
        }
        UIHelper.Toast(response, 0, null);
        TemplateWarpRequestBuilder.getDailyMission();
    }
    #endregion


    /// <summary>
    /// Builds the preview from the tier's LoginValue; gold and chip parts are added only when
    /// positive.
    /// </summary>
    private void onHintTouch(LoginValue lValue) {
        string str = "Bạn sẽ nhận được ";
        if (lValue.gold > 0)
        {
            str += Ultility.CoinToStringNoMark(lValue.gold) + " " + Global._G.goldName;
        }
        if (lValue.koin > 0)
        {
            str += Ultility.CoinToStringNoMark(lValue.koin) + " " + Global._G.chipName;
        }
        UIHelper.Toast(str, 0, null);
    }

    /// <summary>
    /// Saves the reward and the button pair for onClaimRewardDone, then sends a claim with type 0
    /// and the tier key: index 4 sends "all".
    /// </summary>
    private void ChestHandle(int index, LoginValue lValue, Button btnShow, Button btnHide) {
        currLValue = lValue;
        currShow = btnShow;
        currHide = btnHide;
        claimRequest request = new claimRequest();
        request.type = 0;
        request.value = list_consecutive_1[index];
        TemplateWarpRequestBuilder.claimReward(request);
    }

    /// <summary>
    /// Reassigns the callbacks on the shared client before showing, so this popup's handlers are
    /// the ones in place.
    /// </summary>
    public void OnShow()
    {
        addListener();
        pm.Show(0);
        pm.SetCellSize(3);
    }

    /// <summary>
    /// Tab 1 loads missions and tab 2 loads achievements, each only until its loaded flag is set.
    /// </summary>
    public void tabhandle(int _index)
    {
        if (_index == 1 && !isGetUserQuest)
        {
            TemplateWarpRequestBuilder.getDailyMission();
        }
        if (_index == 2 && !isGetUserAchi)
        {
            TemplateWarpRequestBuilder.getUserAchievement();
        }
    }

    /// <summary>
    /// Status 1 claims the bonus; any other status sends the player to the achievement's lobby. The
    /// reward is stored after the request, but the response only runs from Update on the main
    /// thread, so the stored values are ready before it is handled.
    /// </summary>
    public void OnAchieveClick(Achievement data)
    {
        if (data.status == 1)
        {
            idRequest request = new idRequest();
            request.id = data.id;
            TemplateWarpRequestBuilder.claimAchievementBonus(request);
            rewardChip = data.koin;
            rewardGold = data.gold;
        }
        else
        {
            // Looks up the lobby name and game for the zone; when no lobby has that id (such as
            // -1), a random lobby is picked by ordering on fresh GUIDs.
            Global._G.lobbyId = data.zoneId;
            for (int i = 0; i < Global._G.listLobby.lobbies.Count; i++)
            {
                if (Global._G.listLobby.lobbies[i].id == Global._G.lobbyId)
                {
                    Global._G.lobbyName = Global._G.listLobby.lobbies[i].name;
                    Global._G.gameId = Global._G.listLobby.lobbies[i].gameId;
                }
            }

            if (!Global._G.listLobby.lobbies.Exists(l => l.id == Global._G.lobbyId))
            {
                Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault<Lobby>();
                Global._G.lobbyId = lobby.id;
                Global._G.gameId = lobby.gameId;
                Global._G.lobbyName = lobby.name;
            }
            // currentLobby becomes the lobby whose id now matches lobbyId, which is the zone's
            // lobby or the random pick.
            list_game.instance.currentLobby = Global._G.listLobby.lobbies.Find(l => l.id == Global._G.lobbyId);

            // Requests the sub-game list for the chosen game.
            gameRequest request = new gameRequest();
            request.gameId = Global._G.gameId;
            TemplateWarpRequestBuilder.getSubGame(request);
        }
    }
    /// <summary>
    /// Same flow as OnAchieveClick, but a claim goes through claimDailyQuestBonus, whose reply
    /// onGetDailyBonusDone then refetches the missions.
    /// </summary>
    public void OnQuestClick(Achievement data)
    {
        if (data.status == 1)
        {
            idRequest request = new idRequest();
            request.id = data.id;
            TemplateWarpRequestBuilder.claimDailyQuestBonus(request);
            rewardChip = data.koin;
            rewardGold = data.gold;
        }
        else
        {
            Global._G.lobbyId = data.zoneId;
            for (int i = 0; i < Global._G.listLobby.lobbies.Count; i++)
            {
                if (Global._G.listLobby.lobbies[i].id == Global._G.lobbyId)
                {
                    Global._G.lobbyName = Global._G.listLobby.lobbies[i].name;
                    Global._G.gameId = Global._G.listLobby.lobbies[i].gameId;
                }
            }

            if (!Global._G.listLobby.lobbies.Exists(l => l.id == Global._G.lobbyId))
            {
                Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault<Lobby>();
                Global._G.lobbyId = lobby.id;
                Global._G.gameId = lobby.gameId;
                Global._G.lobbyName = lobby.name;
            }
            list_game.instance.currentLobby = Global._G.listLobby.lobbies.Find(l => l.id == Global._G.lobbyId);

            gameRequest request = new gameRequest();
            request.gameId = Global._G.gameId;
            TemplateWarpRequestBuilder.getSubGame(request);
        }
    }

}
