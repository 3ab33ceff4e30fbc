/*
 * Builds a leaderboard screen with one tab per ranking: a richest tab, a top-level tab and one tab
 * per game. Tab buttons are created once in Start, and each tab's data is fetched from the server
 * the first time it is opened and cached after that. Server replies arrive through callbacks on
 * the shared WarpClient. These callbacks only push work onto a static queue, and Update runs that
 * work on Unity's main thread. initTopUser then rebuilds the scrolling list of player cells and
 * fills the fixed "my position" row for the current player. Clicking either kind of row requests
 * that user's profile, and the reply opens the info popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class topUser : MonoBehaviour
{
    public GameObject Canvas;
    public GameObject hudGroup;

    public GameObject contentTitle;
    public GameObject contentTopUser;

    public Button cellTopUser;
    public Button myPosition;

    public popup_userInfo popupUserInfo;
    public GameObject popup;

    public Button title;
    public Button btnBack;

    /// <summary>
    /// Title buttons, one per entry of listTitle, created once in initTitle.
    /// </summary>
    private Button[] listTabTitle;
    /// <summary>
    /// Player cells of the tab now shown; null until the first list is built. initTopUser uses its
    /// length to undo the previous content height.
    /// </summary>
    private Button[] listTabCell;
    /// <summary>
    /// Per-tab cache of server replies, indexed like listTitle and filled in onTopUserDone.
    /// </summary>
    private RootTopUser[] listTopUser;
    /// <summary>
    /// Zone ids for the per-game tabs: tab index i uses listGameId[i - 2]. The 12 ids cover the 14
    /// titles minus the first two tabs.
    /// </summary>
    private int[] listGameId;
    private string[] listTitle;
    /// <summary>
    /// Callbacks from the network layer are wrapped into actions here, because Unity objects may
    /// only be touched on the main thread. The queue is static, so it is shared by every instance.
    /// </summary>
    public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

    /// <summary>
    /// True once a tab's reply has been cached, so later clicks reuse listTopUser instead of asking
    /// again.
    /// </summary>
    private bool[] loadedData;
    private Image[] starCell;
    /// <summary>
    /// Tab whose data is being loaded or shown. onTopUserDone stores the reply under this index, so
    /// it must not change while a request is pending.
    /// </summary>
    private int currentTab;
    /// <summary>
    /// Set while one request is in flight. tabHandle refuses to switch tabs until onTopUserDone
    /// clears it.
    /// </summary>
    private bool isLoadingData;
    /// <summary>
    /// Full width of a cell's level bar, read from a freshly instantiated cell before scaling. The
    /// reused myPosition row borrows it because its own bar may have been shrunk by an earlier
    /// render.
    /// </summary>
    private float currentSizeTab2;
    // Use this for initialization
    void Start()
    {
        listGameId = new int[] { 7, 25, 9, 26, 16, 27, 11, 17, 15, 13, 19, 20 };
        listTitle = new string[] { "TOP ĐẠI GIA", "TOP CAO THỦ", "TOP TLMN", "TOP TLMN SOLO", "TOP PHỎM", "TOP PHỎM SOLO", "TOP SÂM", "TOP SÂM SOLO", "TOP 3 CÂY", "TOP 3 CÂY GÀ", "TOP LIÊNG", "TOP MẬU BINH", "TOP XÓC ĐĨA", "TOP BẦU CUA" };
        loadedData = new bool[listTitle.Length];
        listTopUser = new RootTopUser[listTitle.Length];
        for (var i = 0; i < loadedData.Length; i++)
            loadedData[i] = false;
        isLoadingData = false;
        // Listeners are attached before initTitle sends the first request, so its reply has a
        // handler.
        addListener();
        btnBack.onClick.AddListener(delegate () {
            OnBack();
        });
        initTitle();
        UIHelper.Init(Canvas);
    }

    void Update()
    {
        // Drains every queued callback each frame, in the order the network layer delivered them.
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
    }

    private void addListener()
    {
        // The handler only enqueues. popupUserInfo is touched later, from Update.
        TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => ExecuteOnMainThread.Enqueue(() => {
            onGetUserInfoDone(status, data);
        });

        TemplateWarpClient._wc.onTopUserDone = (status, data) => ExecuteOnMainThread.Enqueue(() => {
            onTopUserDone(status, data);
        });
    }

    /// <summary>
    /// Clears both callbacks, so replies arriving after leaving the scene no longer enqueue work
    /// for this screen.
    /// </summary>
    private void removeListener()
    {
        TemplateWarpClient._wc.onGetUserInfoDone = null;
        TemplateWarpClient._wc.onTopUserDone = null;
    }

    private void onGetUserInfoDone(int resultCode, RootUserInfo data)
    {
        // Any non-zero result code is ignored and no popup opens.
        if (resultCode == 0)
        {
            popupUserInfo.displayInfo(data);
            popupUserInfo.displayType(false, false);
            popupUserInfo.OnShow(0);
        }
    }

    private void onTopUserDone(int resultCode, RootTopUser data)
    {
        // Cleared even on failure, so the user can retry by clicking the tab again. A failed tab
        // stays not loaded and is requested again on the next click.
        isLoadingData = false;
        if (resultCode == 0)
        {
            listTopUser[currentTab] = data;
            loadedData[currentTab] = true;
            initTopUser(currentTab);
        }
    }

    private void OnGotoScene(string _sceneName)
    {
        SceneManager.LoadScene(_sceneName);
        removeListener();
    }

    private void OnBack()
    {
        // Returns to the scene named in Global._G.list_game. The listeners are not cleared here.
        SceneManager.LoadScene(Global._G.list_game);
    }

    private void initTitle()
    {
        int numberTitle = listTitle.Length;
        RectTransform contentRT = contentTitle.GetComponent(typeof(RectTransform)) as RectTransform;
        // Content width is multiplied by the tab count, so the prefab width is assumed to be that
        // of one tab. With 14 titles, 200 becomes 2800.
        contentRT.sizeDelta = new Vector2(contentRT.sizeDelta.x * numberTitle, contentRT.sizeDelta.y);
        listTabTitle = new Button[numberTitle];

        for (int i = 0; i < numberTitle; i++)
        {
            // Copies the loop variable so each delegate captures its own tab index.
            var index = i;
            listTabTitle[i] = Instantiate(title);
            listTabTitle[i].transform.SetParent(contentTitle.transform, false);
            listTabTitle[i].onClick.AddListener(delegate () {
                tabHandle(index);
            });
            listTabTitle[i].GetComponent<melderia_title>().text.text = listTitle[index];
            // An inactive `title` child marks the selected tab. tabHandle uses the same
            // convention.
            if (i == 0)
                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(false);
            else
                listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(true);
        }
        currentTab = 0;
        // Tab 0 is loaded at start-up and tab clicks are blocked until the reply arrives.
        isLoadingData = true;
        TemplateWarpRequestBuilder.getTopGold(new idRequest() { id = Global._G.user.id });
    }

    private void tabHandle(int index)
    {
        {
            // While loading, currentTab keeps its value. The highlight loop below then snaps back
            // to the tab being loaded, and a warning toast is shown.
            if (!isLoadingData)
                currentTab = index;
            for (int i = 0; i < listTabTitle.Length; i++)
            {
                if (i == currentTab)
                    listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(false);
                else
                    listTabTitle[i].GetComponent<melderia_title>().title.gameObject.SetActive(true);
            }
            if (!isLoadingData)
            {
                if (loadedData[index])
                {
                    initTopUser(index);
                }
                else
                {
                    isLoadingData = true;
                    // Tab 0 asks for the gold ranking for the current user id, and tab 1 for the
                    // overall level ranking. Tabs 2 and up ask for a per-game ranking. For
                    // example, tab 4 sends zone_id listGameId[2].
                    if (index == 0)
                    {
                        TemplateWarpRequestBuilder.getTopGold(new idRequest() { id = Global._G.user.id });
                    }
                    else if (index == 1)
                    {
                        TemplateWarpRequestBuilder.getTopLevel();
                    }
                    else
                    {
                        TemplateWarpRequestBuilder.getTopLevelByGame(new getTopRequest() { zone_id = listGameId[index - 2] });
                    }
                }
            }
            else
            {
                UIHelper.Toast("Đang xử lý dữ liệu, vui lòng không chuyển tab", -130, null);
            }
        }
    }

    private void initTopUser(int index)
    {
        RootTopUser data = listTopUser[index];

        // Dividing by the old cell count brings the height back to one cell before it is
        // multiplied by the new count. With a 100-unit cell, 20 old rows and 15 new ones, the
        // height goes 2000 → 100 → 1500. Unity's Destroy runs at the end of the frame, so old
        // cells are only removed then.
        if (listTabCell != null && listTabCell.Length > 0)
        {
            RectTransform contentRT = contentTopUser.GetComponent(typeof(RectTransform)) as RectTransform;
            contentRT.sizeDelta = new Vector2(contentRT.sizeDelta.x, contentRT.sizeDelta.y / listTabCell.Length);
            foreach (Transform cell in contentTopUser.transform)
            {
                Destroy(cell.gameObject);
            }
            listTabCell = null;
        }
        RectTransform contentTopUserRT = contentTopUser.GetComponent(typeof(RectTransform)) as RectTransform;
        if (contentTopUserRT != null)
            contentTopUserRT.sizeDelta = new Vector2(contentTopUserRT.sizeDelta.x, contentTopUserRT.sizeDelta.y * data.topUsers.Count);

        listTabCell = new Button[data.topUsers.Count];
        for (int i = 0; i < data.topUsers.Count; i++)
        {
            // Copied per iteration so each click delegate opens its own row's user.
            var _index = i;
            listTabCell[i] = Instantiate(cellTopUser);
            listTabCell[i].transform.SetParent(contentTopUser.transform, false);
            listTabCell[i].onClick.AddListener(delegate () {
                GetUserInfo(data.topUsers[_index].id);
            });
            listTabCell[i].GetComponent<melderia_topuser>().displayName.text = data.topUsers[_index].displayName;

            // Tabs 0 and 1 show gold and hide the game group. Game tabs show level, an experience
            // bar and achievements.
            if (index < 2)
            {
                listTabCell[i].GetComponent<melderia_topuser>().gameGroup.SetActive(false);
                listTabCell[i].GetComponent<melderia_topuser>().gold.text = Ultility.CoinToStringNoMark(data.topUsers[_index].gold) + " " + Global._G.goldName;
            }
            else
            {
                listTabCell[i].GetComponent<melderia_topuser>().gold.text = string.Empty;
                listTabCell[i].GetComponent<melderia_topuser>().level.text = "Level " + data.topUsers[_index].level;
                RectTransform imgLevelBar = listTabCell[i].GetComponent<melderia_topuser>().levelBar.GetComponent(typeof(RectTransform)) as RectTransform;
                // Read before scaling, while the fresh instance still has the prefab's full width.
                currentSizeTab2 = imgLevelBar.sizeDelta.x;
                
                // The percentage is floored from the unclamped ratio. Only the bar width and the
                // text use the value clamped to 1. For example, exp 30 and target 120 give 0.25,
                // which shows 25% and a quarter-width bar. Exp 250 and target 100 give 2.5, which
                // becomes 1 and shows 100%.
                float convertExp = (float)data.topUsers[_index].exp / (float)data.topUsers[_index].target;
                double roundPercent = Math.Floor(convertExp * 100);
                if (convertExp > 1.0f)
                    convertExp = 1.0f;

                // A ratio under 1% hides the bar entirely instead of drawing a sliver.
                if (roundPercent == 0)
                    listTabCell[i].GetComponent<melderia_topuser>().levelBar.SetActive(false);
                else
                    imgLevelBar.sizeDelta = new Vector2(imgLevelBar.sizeDelta.x * convertExp, imgLevelBar.sizeDelta.y);

                listTabCell[i].GetComponent<melderia_topuser>().currentText.text = Math.Floor(convertExp * 100) + "%";

                //Achievement
                if (data.topUsers[i].archs != null && data.topUsers[i].archs.Count > 0)
                {
                    List<Arch> achievementList = data.topUsers[i].archs;
                    // Three achievement kinds, each with six thresholds. Tier = 1 + the highest
                    // index k ≥ 1 whose threshold the actual count reaches, so tiers run from 1 to
                    // 6.
                    int[][] tierThresholds = new int[3][];
                    int typeAchievement = 1;
                    for (int k = 0; k < 3; k++)
                    {
                        if (k == 0)
                        {
                            tierThresholds[k] = new int[] { 0, 5, 50, 500, 5000, 10000 };
                        }
                        else if (k == 1)//boss
                        {
                            tierThresholds[k] = new int[] { 0, 5, 25, 250, 2500, 5000 };
                        }
                        else if (k == 2)//dealer
                        {
                            tierThresholds[k] = new int[] { 0, 1, 5, 10, 100, 500 };
                        }
                    }

                    for (int j = 0; j < 3; j++)
                    {
                        typeAchievement = 1;
                        // For example, on the third kind ({0,1,5,10,100,500}), actual 7 passes 1
                        // and 5 and fails 10, so the tier is 3 and the sprite key is "3_3".
                        for (int k = 1; k < tierThresholds[j].Length; k++)
                        {
                            if (achievementList.Count >= j + 1 && achievementList[j] != null && achievementList[j].actual >= tierThresholds[j][k])
                            {
                                typeAchievement = k + 1;
                            }
                        }
                        // type and level are declared inside the loop, so each click delegate
                        // captures its own pair.
                        int type = j + 1;
                        int level = typeAchievement;

                        // A missing or null entry keeps tier 1 and gets no click handler, but it
                        // still gets the tier-1 sprite below.
                        if (achievementList.Count >= j + 1 && achievementList[j] != null)
                        {
                            listTabCell[i].GetComponent<melderia_topuser>().achievement[j].onClick.AddListener(delegate () {
                                initToastAchievement(achievementList[type - 1].type, level);
                            });
                        }

                        Image itemAchievement = listTabCell[i].GetComponent<melderia_topuser>().achievement[j].GetComponent<Image>();
                        itemAchievement.sprite = ImageSheet.instance.otherDics[type + "_" + typeAchievement];
                    }
                }
            }

            // Builds a UserData just for the avatar widget. The current player's row passes
            // Global._G.user instead.
            UserData userData = new UserData()
            {
                id = data.topUsers[_index].id,
                displayName = data.topUsers[_index].displayName,
                avatar = data.topUsers[_index].avatar,
                allLevel = data.topUsers[_index].allLevel,
                owner = false,
                faceBookId = data.topUsers[_index].faceBookId
            };
            listTabCell[i].GetComponent<melderia_topuser>().avatar.SetData(userData, false);
            // Ranks 1–3 get a medal sprite keyed "stt_N". Lower ranks hide the image and show the
            // number as text.
            if (data.topUsers[_index].position <= 3)
            {
                listTabCell[_index].GetComponent<melderia_topuser>().position.sprite = ImageSheet.instance.iconDics["stt_" + data.topUsers[_index].position];
            }
            else
            {
                Image img = listTabCell[i].GetComponent<melderia_topuser>().position;
                img.enabled = false;
                string number = data.topUsers[_index].position.ToString();
                if (data.topUsers[_index].position > 1000)
                    number = Ultility.FormatNumber(data.topUsers[_index].position);
                listTabCell[_index].GetComponent<melderia_topuser>().tPosition.text = number;
            }
        }
        // myPosition is one persistent row reused across tabs. Every field set here must be reset
        // on each call, or a previous tab's values would remain.
        RectTransform imgLevel = myPosition.GetComponent<melderia_topuser>().levelBar.GetComponent(typeof(RectTransform)) as RectTransform;
        myPosition.GetComponent<melderia_topuser>().displayName.text = data.myPosition.displayName;
        if (index < 2)
        {
            myPosition.GetComponent<melderia_topuser>().gameGroup.SetActive(false);
            myPosition.GetComponent<melderia_topuser>().gold.text = Ultility.CoinToStringNoMark(data.myPosition.gold) + " " + Global._G.goldName;
        }
        else
        {
            // Set active explicitly because an earlier gold tab may have hidden the group on this
            // shared row.
            myPosition.GetComponent<melderia_topuser>().gameGroup.SetActive(true);
            myPosition.GetComponent<melderia_topuser>().gold.text = string.Empty;
            myPosition.GetComponent<melderia_topuser>().level.text = "Level " + data.myPosition.level;
            float convertExp = (float)data.myPosition.exp / (float)data.myPosition.target;
            double roundPercent = System.Math.Floor(convertExp * 100);
            if (convertExp > 1.0f)
                convertExp = 1.0f;

            if (roundPercent == 0)
                myPosition.GetComponent<melderia_topuser>().levelBar.SetActive(false);
            else
            {
                // Uses the full width captured from the list cells, since this row's own bar may
                // already be shrunk from a previous tab.
                imgLevel.sizeDelta = new Vector2(currentSizeTab2 * convertExp, imgLevel.sizeDelta.y);
                myPosition.GetComponent<melderia_topuser>().levelBar.SetActive(true);
            }


            myPosition.GetComponent<melderia_topuser>().currentText.text = Math.Floor(convertExp * 100) + "%";

            //Achievement
            for (int j = 0; j < 3; j++)
            {
                Image itemAchievement = myPosition.GetComponent<melderia_topuser>().achievement[j].image;
                myPosition.GetComponent<melderia_topuser>().achievement[j].onClick.RemoveAllListeners();
                itemAchievement.sprite = ImageSheet.instance.otherDics[(j + 1) + "_1"];
            }

            // The tier rule is the same as for the list cells above.
            if (data.myPosition.archs != null && data.myPosition.archs.Count > 0)
            {
                List<Arch> achievementList = data.myPosition.archs;
                int[][] tierThresholds = new int[3][];
                int typeAchievement = 1;
                for (int k = 0; k < 3; k++)
                {
                    if (k == 0)
                    {
                        tierThresholds[k] = new int[] { 0, 5, 50, 500, 5000, 10000 };
                    }
                    else if (k == 1)//boss
                    {
                        tierThresholds[k] = new int[] { 0, 5, 25, 250, 2500, 5000 };
                    }
                    else if (k == 2)//dealer
                    {
                        tierThresholds[k] = new int[] { 0, 1, 5, 10, 100, 500 };
                    }
                }

                for (int j = 0; j < 3; j++)
                {
                    typeAchievement = 1;
                    for (int k = 1; k < tierThresholds[j].Length; k++)
                    {
                        if (achievementList.Count >= j + 1 && achievementList[j] != null && achievementList[j].actual >= tierThresholds[j][k])
                        {
                            typeAchievement = k + 1;
                        }
                    }
                    int type = j + 1;
                    int level = typeAchievement;

                    if (achievementList.Count >= j + 1 && achievementList[j] != null)
                    {
                        myPosition.GetComponent<melderia_topuser>().achievement[j].onClick.AddListener(delegate () {
                            initToastAchievement(achievementList[type - 1].type, level);
                        });
                    }

                    Image itemAchievement = myPosition.GetComponent<melderia_topuser>().achievement[j].GetComponent<Image>();
                    itemAchievement.sprite = ImageSheet.instance.otherDics[type + "_" + typeAchievement];
                }
            }
        }
        myPosition.GetComponent<melderia_topuser>().avatar.SetData(Global._G.user, false);
        if (data.myPosition.position <= 3)
        {

            myPosition.GetComponent<melderia_topuser>().position.sprite = ImageSheet.instance.iconDics["stt_" + data.myPosition.position];
            // Re-enabled and the text cleared because an earlier render may have switched this row
            // to the number display.
            myPosition.GetComponent<melderia_topuser>().position.enabled = true;
            myPosition.GetComponent<melderia_topuser>().tPosition.text = string.Empty;
        }
        else
        {
            Image img = myPosition.GetComponent<melderia_topuser>().position;
            img.enabled = false;
            string number = data.myPosition.position.ToString();
            // Ranks over 1000 are shown in thousands, rounded to a whole number by the "0" format.
            // For example, 12345 gives 12.345, which shows as "12K".
            if (data.myPosition.position > 1000)
                number = ((data.myPosition.position / 1000.0).ToString("0", new CultureInfo("vi-VN"))).Replace(",", ".") + "K";
            myPosition.GetComponent<melderia_topuser>().tPosition.text = number;
        }

        myPosition.gameObject.SetActive(true);
        // Old handlers are removed so one click opens only the current tab's own entry.
        myPosition.onClick.RemoveAllListeners();
        myPosition.onClick.AddListener(delegate () {
            GetUserInfo(data.myPosition.id);
        });
    }

    /// <summary>
    /// Shows a two-line toast. The first line is the achievement's name looked up by the
    /// server-sent type, and the second is the tier name looked up by the computed level from 1 to
    /// 6.
    /// </summary>
    private void initToastAchievement(int _type, int _level)
    {
        string title = "Cao thủ " + listAchievementName.achiDic[_type] + "\n";
        title = title + "Cấp độ \"" + listAchievementType.typeDic[_level] + "\"";
        UIHelper.Toast(title, 0, null);
    }

    /// <summary>
    /// Only sends the request. The popup opens later, from onGetUserInfoDone, if the server answers
    /// with code 0.
    /// </summary>
    private void GetUserInfo(int userId)
    {
        TemplateWarpRequestBuilder.getUserInfo(new userRequest() { userId = userId });
    }
}
