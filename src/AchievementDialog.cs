/*
 * Shows two server-fed lists, achievements and daily quests, as rows built from one cell prefab
 * inside two scrolling content objects. Awake and OnShow hook network callbacks that only enqueue work, and
 * Update drains that queue so every UI change runs on Unity's main thread. OnShow opens the popup
 * and, after a one-second wait, requests whichever list the global achievement flag selects. The
 * reply filters entries to displayable lobbies, sorts them by progress and builds the rows. A
 * row's button either claims a finished reward, whose reply credits the balance and refetches the
 * list, or jumps to that entry's game lobby.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AchievementDialog : MonoBehaviour {
    public PopUpBehaviourScript pm;
    public GameObject tabAchi;
    public GameObject tabTask;
	public GameObject contentAchi;
	public GameObject contentQuest;
	public GameObject cellAchieve;
	[SerializeField] private GameObject loadingIcon;
    [SerializeField] private Text titleOption;
	/// <summary>
	/// Cells built by the latest list reply; each builder checks its own content for old rows to
	/// destroy before new ones are added.
	/// </summary>
	GameObject[] listAchieve;

	/// <summary>
	/// Amounts remembered from the clicked entry at claim time; the bonus callbacks credit them
	/// whenever the server reply carries zero or a negative amount.
	/// </summary>
	int rewardChip = 0;
	int rewardGold = 0;
	LoginValue currLValue;
	Button currShow;
	Button currHide;
	int consecutiveDays = 0;
	bool isGetUserAchi = false;
	/// <summary>
	/// Set when the first reply for each tab arrives, so the loading icon is shown only on the
	/// first request per tab and later refreshes keep the old rows visible during the wait.
	/// </summary>
	bool isAchiRequested = false;
	bool isQuestRequested = false;

	void Awake()
	{
		addListener ();
	}

	/// <summary>
	/// Work handed over by network callbacks; Update runs it so Unity objects are touched only from
	/// the main thread. Items enqueued during a drain run in the same frame because the loop
	/// rechecks Count.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<System.Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	void Update()
	{
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
			action.Invoke();
		}
	}

	void addListener(){
		// Each callback is assigned rather than added, so it replaces whatever handler the shared
		// client held before; the handlers only enqueue and never touch the UI themselves.
		TemplateWarpClient._wc.onClaimRewardDone = ((int status) => ExecuteOnMainThread.Enqueue(() => onClaimRewardDone(status)));
		TemplateWarpClient._wc.onGetUserAchievementDone = ((int status,RootAchievement data) => ExecuteOnMainThread.Enqueue(() => onGetUserAchievementDone(status,data)));
		TemplateWarpClient._wc.onGetAchievementBonusDone = ((int status,Reward data) => ExecuteOnMainThread.Enqueue(() => onGetAchievementBonusDone(status,data)));

		TemplateWarpClient._wc.onGetDailyMissionDone = ((int status,RootAchievement data) => ExecuteOnMainThread.Enqueue(() => onGetDailyMissionDone(status,data)));
		TemplateWarpClient._wc.onGetDailyBonusDone = ((int status,Reward data) => ExecuteOnMainThread.Enqueue(() => onGetDailyBonusDone(status,data)));
	}

    void removeListener() {
		TemplateWarpClient._wc.onGetDailyMissionDone = null;
		TemplateWarpClient._wc.onClaimRewardDone = null;
	}

    /// <summary>
    /// Picks the tab from Global._G.IS_ACHIEVEMENT, switches the title and visible tab at once,
    /// then waits one second before sending the matching request; the reply comes back through the
    /// queued callbacks.
    /// </summary>
    IEnumerator handle() {
        if (Global._G.IS_ACHIEVEMENT) {
            titleOption.text = "Thành tựu";
			if(!isAchiRequested){
				loadingIcon.SetActive(true);
			}
            tabAchi.SetActive(true);
            tabTask.SetActive(false);

			yield return new WaitForSeconds(1f);
            TemplateWarpRequestBuilder.getUserAchievement();

        } else {
            titleOption.text = "Nhiệm vụ";
			if(!isQuestRequested){
				loadingIcon.SetActive(true);
			}
            tabAchi.SetActive(false);
            tabTask.SetActive(true);

			yield return new WaitForSeconds(1f);
            TemplateWarpRequestBuilder.getDailyMission();
        }
    }

	public void handleData() {
        // The coroutine is started by its name string, so renaming handle would stop it from
        // starting.
        StartCoroutine("handle");
    }

	void onClaimRewardDone(int resultCode)
	{
		string msg;
		// On success the reward button is hidden and its replacement shown, the balance is raised
		// by currLValue's amounts, and the message count and user info are requested again so the
		// client reloads them from the server.
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			msg = string.Empty;
			currShow.gameObject.SetActive(false);
			currHide.gameObject.SetActive(true);

			Global._G.user.koin += currLValue.koin;
			Global._G.user.gold += currLValue.gold;
			string str = "Bạn đã nhận được ";
			if (currLValue.gold > 0) {
				str = str + Ultility.CoinToStringNoMark(currLValue.gold) + " " + Global._G.goldName;
			}
			if (currLValue.koin > 0) {
				str = str + Ultility.CoinToStringNoMark(currLValue.koin) + " " + Global._G.chipName;
			}
			UIHelper.ShowPopup ("Phần thưởng", str, string.Empty, null, string.Empty, null, string.Empty, null);

			TemplateWarpRequestBuilder.getUserMessageCount();
			userRequest request = new userRequest();
			request.userId = Global._G.user.id;
			TemplateWarpRequestBuilder.getUserInfo(request);
		}
		else if (resultCode == 26) // BAD_PARAM
			msg = "Nhận thưởng thất bại";
		else if (resultCode == 27) //ALREADY_GIF_TODAY
			msg = "Bạn đã nhận thưởng";
		else
			msg = "Nhận thưởng thất bại (" + resultCode + ")";

		// msg stays empty on success, so only failure codes produce a toast; success has already
		// shown the popup.
		if (msg != string.Empty)
			UIHelper.Toast (msg, -130, null);
	}

	void onGetUserAchievementDone(int resultCode, RootAchievement _data)
	{
		isAchiRequested = true;
		loadingIcon.SetActive (false);
        List<Achievement> list = new List<Achievement>();
        List<Achievement> listDisplay = new List<Achievement>();
        // An entry is kept only if its zoneId equals the id of a lobby whose name is in
        // list_game.availableDisplayLobby, or -1, which the added sentinel lobby matches; zoneId
        // -1 survives even with no lobbies, while zoneId 7 is dropped unless lobby 7's name is in
        // that list.
        if (_data != null)
        {
            list = _data.data;
            // Get lobby tu API
            List<Lobby> ls_lobby = new List<Lobby>();
            RootLobby rl = Global._G.listLobby;
            foreach (Lobby l in rl.lobbies)
            {
                if (Array.IndexOf(list_game.availableDisplayLobby, l.name) != -1)
                {
                    ls_lobby.Add(l);
                }
            }
            Lobby lb_showall = new Lobby();
            lb_showall.id = -1;
            ls_lobby.Add(lb_showall);
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < ls_lobby.Count; j++)
                {
                    if (list[i].zoneId == ls_lobby[j].id)
                    {
                        listDisplay.Add(list[i]);
                    }
                }
            }
        }
        else
        {
            // A null payload becomes a non-zero code, so the success branch is skipped and the
            // current rows stay as they are.
            resultCode = 4;
        }
        if (resultCode == (int)WarpResponseResultCode.SUCCESS)
        {
			isGetUserAchi = true;
			// Old rows are destroyed and the content reset before rebuilding; Destroy takes effect
			// at the end of the frame, so the new rows added below briefly coexist with them.
			if(contentAchi.transform.Cast<Transform>().Any()) {
				RectTransform init_rectTransform = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
				init_rectTransform.sizeDelta = new Vector2 (1151, 126f);
				foreach(Transform child in contentAchi.transform) {
					GameObject.Destroy(child.gameObject);
				}
				listAchieve=null;
			}

			RectTransform rectTransform = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
			// Content height is 126 units per row, so four entries give a 1151 by 504 area to
			// scroll.
			rectTransform.sizeDelta = new Vector2 (1151, 126f*listDisplay.Count);
			listAchieve = new GameObject[listDisplay.Count];
			// The lambda's first parameter is named y and its second x, so it returns
			// second.CompareTo(first) and the list ends up in descending order of actual/target;
			// ratios 0.25, 1.0 and 0.5 become 1.0, 0.5, 0.25, putting finished entries first.
			listDisplay.Sort((y,x)=>(((float)x.actual/(float)x.target).CompareTo((float)y.actual/(float)y.target)));
			for(int i=0;i<listDisplay.Count;i++){
				listAchieve[i] = Instantiate (cellAchieve);
				string text = listDisplay [i].desc.ToString ();
				listAchieve [i].GetComponent<melderia_achievement> ().SetText (text);
				listAchieve [i].GetComponent<melderia_achievement> ().SetMoney (listDisplay [i].gold, listDisplay [i].koin);
				float numerator = listDisplay [i].actual;
				float denominator = listDisplay [i].target;
				float percent = numerator / denominator;
				listAchieve [i].GetComponent<melderia_achievement> ().SetPercent (percent, numerator, denominator);
                // The icon is "icon_lobby_" plus the matching lobby's id, e.g. "icon_lobby_5" for
                // zoneId 5, falling back to "yoker" when no lobby has that id, as with the -1
                // entries.
                string _icon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++)
                {
                    if (Global._G.listLobby.lobbies[j].id == listDisplay[i].zoneId)
						{
							_icon = Global._G.listLobby.lobbies [j].id.ToString ();
						}
                }
                listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + _icon);
				// Status 1 marks a finished, unclaimed entry; its button text changes, and
				// OnAchieveClick then claims instead of navigating.
				if (listDisplay [i].status == 1)
					listAchieve [i].GetComponent<melderia_achievement> ().SetBtnText ("NHẬN");
				// A per-iteration copy is needed because all closures share the for loop variable;
				// capturing i directly would make every button read listDisplay at the final
				// count.
				int index = i;
				listAchieve [i].GetComponent<melderia_achievement> ().button.onClick.AddListener (delegate {
					OnAchieveClick (listDisplay [index]);});
				listAchieve [i].transform.SetParent (contentAchi.transform, false);
				
			}
		}
	}

	void onGetAchievementBonusDone(int resultCode,Reward data)
	{
		string msg = string.Empty;
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			// A non-positive amount in the reply falls back to what was remembered at click:
			// data.koin 0 with rewardChip 500 credits 500 chips, while data.koin 800 credits 800.
			int nhanchip = (data.koin <= 0) ? rewardChip : data.koin;
			int nhangold = (data.gold <= 0) ? rewardGold : data.gold;
			Global._G.user.koin += nhanchip;
			Global._G.user.gold += nhangold;
			string chip = Ultility.FormatNumber(nhanchip);
			string gold = Ultility.FormatNumber(nhangold);
			// The message names chips, then gold after a dash, including only the amounts that are
			// positive.
			msg = "Nhận thưởng thành công. Phần thưởng là ";
			if (nhanchip > 0) {
				msg = msg + chip + " " + Global._G.chipName;
				if (nhangold > 0) {
					msg = msg + " - " + gold + " " + Global._G.goldName;
				}
			} else {
				if (nhangold > 0) {
					msg = msg + gold + " " + Global._G.goldName;
				}
			}
			TemplateWarpRequestBuilder.getUserMessageCount();
		}
		else if (resultCode == 26) // BAD_PARAM
			msg = "Nhận thưởng thất bại";
		else if (resultCode == 27) //ALREADY_GIF_TODAY
			msg = "Bạn đã nhận thưởng";

		UIHelper.Toast (msg, 0, null);
		// The list is requested again whatever the result, so the claimed row is rebuilt with its
		// new status.
		TemplateWarpRequestBuilder.getUserAchievement ();
	}

	public void OnShow()
	{
		addListener ();
		pm.Show (0);
		handleData ();
	}

	public void OnAchieveClick(Achievement data)
	{
		// The entry's amounts are recorded when the claim is sent so onGetAchievementBonusDone can
		// credit them if the reply omits them.
		if (data.status == 1) {
			idRequest request = new idRequest();
			request.id = data.id;
			TemplateWarpRequestBuilder.claimAchievementBonus(request);
			rewardChip = data.koin;
			rewardGold = data.gold;
		} else {
			// Otherwise this navigates: lobbyName and gameId come from the lobby whose id equals
			// zoneId, and the sub-game request is sent for the resulting gameId.
			Global._G.lobbyId = data.zoneId;
			for (int i = 0; i < Global._G.listLobby.lobbies.Count; i++) {
				if (Global._G.listLobby.lobbies [i].id == Global._G.lobbyId) {
					Global._G.lobbyName = Global._G.listLobby.lobbies [i].name;
					Global._G.gameId = Global._G.listLobby.lobbies [i].gameId;
				}
			}
            if (!Global._G.listLobby.lobbies.Exists(l => l.id == Global._G.lobbyId))
            {
                // Ordering by a fresh Guid per lobby shuffles the list, and the first lobby after
                // the shuffle becomes the target.
                Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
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
    /// <summary>
    /// Runs the same filter, sort and row building as onGetUserAchievementDone, but into
    /// contentQuest, with rows wired to OnQuestClick and status 2 entries shown as done.
    /// </summary>
    void onGetDailyMissionDone(int resultCode, RootAchievement _data)
    {
		isQuestRequested = true;
		loadingIcon.SetActive (false);
        List<Achievement> list = new List<Achievement>();
        List<Achievement> listDisplay = new List<Achievement>();
        if (_data != null)
        {
            list = _data.data;
            // Get lobby tu API
            List<Lobby> ls_lobby = new List<Lobby>();
            RootLobby rl = Global._G.listLobby;
            foreach (Lobby l in rl.lobbies)
            {
                if (Array.IndexOf(list_game.availableDisplayLobby, l.name) != -1)
                {
                    ls_lobby.Add(l);
                }
            }
            Lobby lb_showall = new Lobby();
            lb_showall.id = -1;
            ls_lobby.Add(lb_showall);
            for (int i = 0; i < list.Count; i++)
            {
                for (int j = 0; j < ls_lobby.Count; j++)
                {
                    if (list[i].zoneId == ls_lobby[j].id)
                    {
                        listDisplay.Add(list[i]);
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
			if(contentQuest.transform.Cast<Transform>().Any()) {
				RectTransform init_rectTransform = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
				init_rectTransform.sizeDelta = new Vector2 (1151, 126f);
				foreach(Transform child in contentQuest.transform) {
					GameObject.Destroy(child.gameObject);
				}
				listAchieve=null;
			}

			RectTransform rectTransform = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
			rectTransform.sizeDelta = new Vector2 (1151, 126f*listDisplay.Count);
			listAchieve = new GameObject[listDisplay.Count];
			listDisplay.Sort((y,x)=>(((float)x.actual/(float)x.target).CompareTo((float)y.actual/(float)y.target)));
			for(int i=0;i<listDisplay.Count;i++){
				listAchieve[i] = Instantiate (cellAchieve);
				string text = listDisplay [i].desc.ToString ();
				listAchieve [i].GetComponent<melderia_achievement> ().SetText (text);
				listAchieve [i].GetComponent<melderia_achievement> ().SetMoney (listDisplay [i].gold, listDisplay [i].koin);
				float numerator = listDisplay [i].actual;
				float denominator = listDisplay [i].target;
				float percent = numerator / denominator;
				listAchieve [i].GetComponent<melderia_achievement> ().SetPercent (percent, numerator, denominator);
                string _icon = "yoker";
                for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++)
                {
                    if(Global._G.listLobby.lobbies[j].id == listDisplay[i].zoneId)
						_icon = Global._G.listLobby.lobbies[j].id.ToString();
                }
                listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_" + _icon);
				if (listDisplay [i].status == 1)
					listAchieve [i].GetComponent<melderia_achievement> ().SetBtnText ("NHẬN");
				// Status 2 hides the action button and shows the done marker, so a finished and
				// claimed quest cannot be tapped.
				if(listDisplay [i].status == 2){
					listAchieve [i].GetComponent<melderia_achievement> ().button.gameObject.SetActive (false);
					listAchieve [i].GetComponent<melderia_achievement> ().done.gameObject.SetActive(true);
				}
				int index = i;
				listAchieve [i].GetComponent<melderia_achievement> ().button.onClick.AddListener (delegate {
					OnQuestClick (listDisplay [index]);});
				listAchieve [i].transform.SetParent (contentQuest.transform, false);
			}
		}
	}
	
	void onGetDailyBonusDone(int resultCode,Reward data)
	{
		string msg = string.Empty;
		if (resultCode == (int)WarpResponseResultCode.SUCCESS)
		{
			// Uses the same crediting rule as the achievement bonus reply, then requests the daily
			// list again so the rows reflect the claim.
			int nhanchip = (data.koin <= 0) ? rewardChip : data.koin;
			int nhangold = (data.gold <= 0) ? rewardGold : data.gold;
			Global._G.user.koin += nhanchip;
			Global._G.user.gold += nhangold;
			string chip = Ultility.FormatNumber(nhanchip);
			string gold = Ultility.FormatNumber(nhangold);
			msg = "Nhận thưởng thành công. Phần thưởng là ";
			if (nhanchip > 0) {
				msg = msg + chip + " " + Global._G.chipName;
				if (nhangold > 0) {
					msg = msg + " - " + gold + " " + Global._G.goldName;
				}
			} else {
				if (nhangold > 0) {
					msg = msg + gold + " " + Global._G.goldName;
				}
			}
			TemplateWarpRequestBuilder.getUserMessageCount();
		}
		else if (resultCode == 26) // BAD_PARAM
			msg = "Nhận thưởng thất bại";
		else if (resultCode == 27) //ALREADY_GIF_TODAY
			msg = "Bạn đã nhận thưởng";

		UIHelper.Toast (msg, 0, null);
		TemplateWarpRequestBuilder.getDailyMission ();
	}

   public void OnQuestClick(Achievement data)
    {
        // Mirrors OnAchieveClick, but the claim goes through claimDailyQuestBonus, whose reply
        // arrives in onGetDailyBonusDone.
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
                Lobby lobby = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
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
