/*
 * Runs a user-profile popup. addListener sets callbacks on the shared TemplateWarpClient._wc
 * client, and each callback only queues a closure in a static queue. Update then runs the queued
 * closures, so every UI change happens on Unity's main thread. displayInfo must run before
 * displayType, tabhandle and the stat, user-info and change-owner paths, because they read the
 * stored userInfo. Tab switches ask the server for stats, achievements or daily missions, and each
 * reply rebuilds a scroll list from a cell prefab. Clicking a cell either claims its reward or
 * starts the sub-game → join lobby → subscribe lobby chain, which ends in list_game.goRoom.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;

/// <summary>
/// Every public Button, Text and GameObject field is read with no null check, so each must be
/// assigned in the inspector.
/// </summary>
public class popup_userInfo : MonoBehaviour
{
	/// <summary>
	/// False only when the loaded scene is "List_game_Portable". displayInfo reads it to decide
	/// whether the own profile shows both balances.
	/// </summary>
	private bool userInRoom;
	
	public PopUpBehaviourScript		popupTab;
	public GameObject               popupUserinfo;
	public Button 					btnChangeOwner,btnAddFriend,btnDeleteFriend,btnUpdate,btnChangePass;
	public update		            updateGroup;
	public changepass	            changepassGroup;
	
	public _PlayerScript			avatar;
	public Image 					iconGold;
	public Text 					displayName,asserts,asserts1,gender;	
	public GameObject 				contentStat,cellStat,contentAchi,cellAchieve,contentQuest;
	
	/// <summary>
	/// Hold the instantiated rows. Both the achievement rebuild and the daily-mission rebuild
	/// assign listAchieve, so it holds whichever list was built last.
	/// </summary>
	private GameObject[]      		listStat,listAchieve;
	private Image[]           		starCell;

	private RootUserInfo     		userInfo;	
	/// <summary>
	/// Saved by OnAchieveClick and OnQuestClick when a claim is sent. The bonus handlers use them
	/// when the reply reports zero or negative amounts.
	/// </summary>
	private int              		rewardChip;
	private int              		rewardGold;
	/// <summary>
	/// The stat and achievement flags are set on a successful reply so tabhandle skips refetching.
	/// isInGame is set by displayType and decides whether cells offer the "go to" action.
	/// </summary>
	private bool              		isGetUserStat,isGetUserAchi,isGetUserQuest,isInGame;

	/// <summary>
	/// Sprites that displayInfo puts on iconGold to match the currency being shown.
	/// </summary>
	[SerializeField]
	private Sprite					win;
	[SerializeField]
	private Sprite					chip;
	
	/// <summary>
	/// Network callbacks may fire off the main thread, and Unity objects may only be touched from
	/// the main thread. Handlers therefore enqueue closures here and Update runs them. The queue is
	/// static, so every instance of this popup shares it.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();
	
	void Awake()
	{
		// The callbacks are set with plain assignment, not +=. Each one replaces whatever delegate
		// _wc held, so this popup receives these replies until someone else reassigns them; OnHide
		// and onSubscribeLobbyDone call list_game.addListener.
		addListener();
		btnChangeOwner.onClick.AddListener(()=>{OnChangeOwner();});
		btnUpdate.onClick.AddListener(()=>{OnUpdate();});
		btnChangePass.onClick.AddListener(()=>{OnChangePass();});
		avatar.isPopup = true;
		// Application.loadedLevelName is the name of the currently loaded scene.
		if(Application.loadedLevelName == "List_game_Portable"){
			userInRoom = false;
		}else{
			userInRoom = true;
		}
	}


	void Update()
	{
		// TryDequeue loops until the queue is empty, so an action enqueued while draining also
		// runs in the same frame.
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action.Invoke();
		}
	}

	void addListener()
	{
		// Each closure captures the status and data of its own reply, so values from earlier
		// replies are not overwritten before Update runs the closure.
		TemplateWarpClient._wc.onAddFriendsDone = (int status)=>{ ExecuteOnMainThread.Enqueue(()=>{onAddFriendsDone(status);}); };
		TemplateWarpClient._wc.onDeleteFriendDone = (int status)=>{ ExecuteOnMainThread.Enqueue(()=>{onDeleteFriendDone(status);}); };
		
		TemplateWarpClient._wc.onGetUserStatDone = (int status, RootStat data)=>{ ExecuteOnMainThread.Enqueue(()=>{onGetUserStatDone(status, data);}); };
		TemplateWarpClient._wc.onGetUserAchievementDone = (int status, RootAchievement data)=>{ ExecuteOnMainThread.Enqueue(()=>{onGetUserAchievementDone(status, data);}); };
		TemplateWarpClient._wc.onGetAchievementBonusDone = (int status, Reward data)=>{ ExecuteOnMainThread.Enqueue(()=>{onGetAchievementBonusDone(status, data);}); };
		TemplateWarpClient._wc.onGetDailyMissionDone = (int status, RootAchievement data)=>{ ExecuteOnMainThread.Enqueue(()=>{onGetDailyMissionDone(status, data);}); };
		TemplateWarpClient._wc.onGetDailyBonusDone = (int status, Reward data)=>{ ExecuteOnMainThread.Enqueue(()=>{onGetDailyBonusDone(status, data);}); };
		TemplateWarpClient._wc.onChangeOwnerDone = (int status)=>{ ExecuteOnMainThread.Enqueue(()=>{onChangeOwnerDone(status);}); };
		
		TemplateWarpClient._wc.onGetUserInfoDone = (int status, RootUserInfo data) => {ExecuteOnMainThread.Enqueue(()=>{onGetUserInfoDone(status, data);});};
		
		TemplateWarpClient._wc.onSubGameDone = (int status)=>{ExecuteOnMainThread.Enqueue(()=>{onSubGameDone(status);});};
		TemplateWarpClient._wc.onJoinLobbyDone = (int status)=>{ExecuteOnMainThread.Enqueue(()=>{onJoinLobbyDone(status);});};
		TemplateWarpClient._wc.onSubscribeLobbyDone = (int status, RootRoom data)=>{ExecuteOnMainThread.Enqueue(()=>{onSubscribeLobbyDone(status,data);});};
	}
	
	
	/// <summary>
	/// Nulls every callback that addListener sets on _wc.
	/// </summary>
	void removeListener()
	{
		TemplateWarpClient._wc.onAddFriendsDone = null;
		TemplateWarpClient._wc.onDeleteFriendDone = null;
		
		TemplateWarpClient._wc.onGetUserStatDone = null;
		TemplateWarpClient._wc.onGetUserAchievementDone = null;
		TemplateWarpClient._wc.onGetAchievementBonusDone = null;
		TemplateWarpClient._wc.onGetDailyMissionDone = null;
		TemplateWarpClient._wc.onGetDailyBonusDone = null;
		TemplateWarpClient._wc.onChangeOwnerDone = null;
		
		TemplateWarpClient._wc.onGetUserInfoDone = null;
		
		TemplateWarpClient._wc.onSubGameDone = null;
		TemplateWarpClient._wc.onJoinLobbyDone = null;
		TemplateWarpClient._wc.onSubscribeLobbyDone = null;
	}
	
	void onAddFriendsDone(int resultCode)
	{
		string contentText;
		// Code 0 counts as success. Any other code is appended to the failure toast, and the popup
		// hides in both cases.
		if(resultCode == 0){
			contentText = "Kết bạn thành công";
		}
		else{
			contentText = "Kết bạn thất bại, Mã lỗi " + resultCode;
		}
		UIHelper.Toast(contentText, 0, null);
		popupTab.Hide();
	}
	
	void onDeleteFriendDone(int resultCode)
	{
		string contentText;
		if(resultCode == 0){
			contentText = "Xóa bạn thành công";
		}
		else{
			contentText = "Xóa bạn thất bại (" + resultCode + ")";
		}
		UIHelper.Toast(contentText, 0, null);
		// OnClose only hides popupTab, which gives the same result as the add-friend path.
		OnClose();
	}
	
	//Callback
	void onGetUserStatDone(int resultCode, RootStat _data)
	{
		List<Stat> data = _data.data;
		if(resultCode == 0)
		{
			// Only for the player's own profile, the per-lobby stats are cached as a JSON array of
			// {zoneId, level, win}. The array goes into Global._G.lobbiesOrder and PlayerPrefs key
			// "lobbiesOrder". Save flushes PlayerPrefs to disk at once.
			if(userInfo.user.id == Global._G.user.id)
			{
				JSONObject arrLobbyOrder = new JSONObject(JSONObject.Type.ARRAY);
				foreach(Stat item in _data.data)
				{
					JSONObject lobby = new JSONObject(JSONObject.Type.OBJECT);
					lobby.AddField("zoneId", item.zoneId);
					lobby.AddField("level", item.level);
					lobby.AddField("win", item.win);
					arrLobbyOrder.Add(lobby);
				}
				Global._G.lobbiesOrder = arrLobbyOrder.ToString();
				PlayerPrefs.SetString("lobbiesOrder",Global._G.lobbiesOrder);
				PlayerPrefs.Save();
			}

			isGetUserStat = true;
			
			// Destroy is deferred to the end of the frame, so old rows still exist while the new
			// ones are appended. listStat is then rebuilt from scratch.
			if(listStat != null && listStat.Length > 0 ){
				RectTransform rectTrans = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
				rectTrans.sizeDelta = new Vector2(903,100);
				
				foreach (Transform child in contentStat.transform) {
					Destroy(child.gameObject);
				}
				listStat = null;
			}
			
			RectTransform rectTransForm = contentStat.GetComponent(typeof(RectTransform)) as RectTransform;
			// Each row is 95 units tall. For example, 4 stats give a content size of 903×380.
			rectTransForm.sizeDelta = new Vector2(903,95 * data.Count);
			listStat = new GameObject[data.Count];
			
			// Threshold rows for the first three archs. A badge tier is 1 plus the index of the
			// last threshold that is ≤ actual. For example, arch 1 with actual 30 passes 0, 5 and
			// 25, so k=2 and tier=3, which gives sprite key "2_3". Negative values stay at tier 1,
			// and the top tier is 6.
			int[][] levelArr = {new int[] { 0, 5, 50, 500, 5000, 10000},
				new int[] { 0, 5, 25, 250, 2500, 5000},
				new int[] { 0, 1, 5, 10, 100, 500}};
			
			//Sort
			data.Sort((x, y) => -x.level.CompareTo(y.level));
			
			// Rows are built after the descending level sort above, so the highest-level lobby is
			// the first row.
			for (int i = 0; i < data.Count; i++)
			{
				listStat[i] = Instantiate(cellStat);

				// Fallback icon key for a zoneId that matches no lobby. On a match the key becomes
				// "icon_lobby_" plus the lobby's numeric id, and if several lobbies match, the
				// last one wins.
				string lobbyName = "TLMNDL";

				for(int k=0;k<Global._G.listLobby.lobbies.Count;k++)
				{
					if(Global._G.listLobby.lobbies[k].id == data[i].zoneId)
					{
						lobbyName = Global._G.listLobby.lobbies[k].id.ToString();
					}
				}
				listStat[i].GetComponent<melderia_stat>().gameIcon.sprite = ImageSheet.instance.gameDics[("icon_lobby_"+lobbyName)];
				listStat[i].GetComponent<melderia_stat>().gameName.text = data[i].zoneDesc;
				listStat[i].GetComponent<melderia_stat>().level = data[i].level;
				listStat[i].GetComponent<melderia_stat>().levelCount.text = data[i].level.ToString();
				listStat[i].GetComponent<melderia_stat>().winCount.text = data[i].win.ToString();
				listStat[i].GetComponent<melderia_stat>().loseCount.text = data[i].loss.ToString();
				// Badges are set only when there are at least two archs. At most the first three
				// are used, and arch j goes to statIcon j+1.
				if(data[i].archs != null && data[i].archs.Count > 1)
				{
					List<Arch> archs = data[i].archs;
					int tier = 1;
					
					for(int j=0;j<3 && j<archs.Count;j++){
						tier = 1;
						
						for(int k=0;k<levelArr[j].Length;k++){
							if(archs[j].actual >= levelArr[j][k])
							{
								tier = k + 1;
							}
						}
						
						if(j == 0){
							listStat[i].GetComponent<melderia_stat>().statIcon1.sprite = ImageSheet.instance.otherDics[((j+1).ToString() + "_" + tier)];
						}else if(j == 1){
							listStat[i].GetComponent<melderia_stat>().statIcon2.sprite = ImageSheet.instance.otherDics[((j+1).ToString() + "_" + tier)];
						}else if(j == 2){
							listStat[i].GetComponent<melderia_stat>().statIcon3.sprite = ImageSheet.instance.otherDics[((j+1).ToString() + "_" + tier)];
						}
					}
				}
				
				// worldPositionStays=false keeps the prefab's local layout under the content
				// transform.
				listStat[i].transform.SetParent(contentStat.transform,false);
			}
		}
	}
	
	void onGetUserAchievementDone(int resultCode, RootAchievement _data)
	{

		// Both lists start empty, and a null reply is forced to code 4. As a result nothing is
		// rebuilt and the existing rows stay.
		List<Achievement> data = new List<Achievement>();
		List<Achievement> listDisplay = new List<Achievement>();
		if(_data != null)
		{
			data = _data.data;
			// Keeps only achievements whose zoneId belongs to a lobby named in
			// list_game.availableDisplayLobby. A synthetic lobby with id -1 is added so that
			// achievements with zoneId -1 also pass the filter.
			List<Lobby> displayLobbies = new List<Lobby>();
			RootLobby allLobby = Global._G.listLobby;
			foreach(Lobby item in allLobby.lobbies)
			{
				if(Array.IndexOf(list_game.availableDisplayLobby,item.name) != -1)
				{
					displayLobbies.Add(item);
				}
			}
			
			Lobby special = new Lobby();
			special.id = -1;
			displayLobbies.Add(special);
			
			for(int i=0;i<data.Count;i++)
			{
				for(int j=0;j<displayLobbies.Count;j++){
					if(data[i].zoneId == displayLobbies[j].id){
						listDisplay.Add(data[i]);
					}
				}
			}
		}else{
			resultCode = 4;
		}
		
		if(resultCode == 0)
		{

			isGetUserAchi = true;

			// Checks whether contentAchi has any child before clearing it.
			if(contentAchi.transform.Cast<Transform>().Any()){
				RectTransform rectTransForm = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
				rectTransForm.sizeDelta = new Vector2(1151,126 * 1);
				
				foreach (Transform child in contentAchi.transform) {
					Destroy(child.gameObject);
				}
				listAchieve = null;
			}
			
			RectTransform rectTransForm1 = contentAchi.GetComponent(typeof(RectTransform)) as RectTransform;
			// Each row is 126 units tall, so 3 achievements give a height of 378.
			rectTransForm1.sizeDelta = new Vector2(1151,126 * listDisplay.Count);
			listAchieve = new GameObject[listDisplay.Count];
			

			listDisplay.Sort((x, y) => -(((float)x.actual/(float)x.target).CompareTo((float)y.actual/(float)y.target)));
			
			// listDisplay was just sorted by progress ratio actual/target, descending. For
			// example, 3/4=0.75 comes before 1/2=0.5.
			for (int i = 0; i < listDisplay.Count; i++)
			{
				listAchieve[i] = Instantiate(cellAchieve);
				string text = listDisplay[i].desc.ToString();
				listAchieve[i].GetComponent<melderia_achievement>().SetText(text);
				listAchieve[i].GetComponent<melderia_achievement>().SetMoney(listDisplay[i].gold,listDisplay[i].koin);
				
				float fActual = listDisplay[i].actual;
				float fTarget = listDisplay[i].target;
				// The ratio is passed together with the raw counts, which lets the cell show both.
				float percent = fActual/fTarget;
				listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, fActual, fTarget);

				// Same icon-key fallback as the stats list: "yoker" unless a lobby id matches.
				string lobbyName = "yoker";
				for(int j=0;j<Global._G.listLobby.lobbies.Count;j++){
					if(Global._G.listLobby.lobbies[j].id == listDisplay[i].zoneId){
						lobbyName = Global._G.listLobby.lobbies[j].id.ToString();
					}
				}
				listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_"+lobbyName);
				
				// Status 1 is the state OnAchieveClick treats as claimable, and it gets the claim
				// label. Other states get the "go to" label only when not in game; in game they
				// keep the prefab's label.
				if(listDisplay[i].status == 1){
					listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
				}
				
				if(listDisplay[i].status != 1 && !isInGame)
				{
					listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("ĐI ĐẾN");
				}
				
				// Copies i so each click closure captures its own index instead of the final loop
				// value.
				int index = i;
				listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(()=>{OnAchieveClick(listDisplay[index]);});
				
				listAchieve[i].transform.SetParent(contentAchi.transform,false);
			}
		}
	}
	
	/// <summary>
	/// Amounts come from the reply and fall back to the values saved on click when they are ≤0.
	/// They are added to the local user balance. The toast lists chip first, then " - " and gold.
	/// For example, chip 500 and gold 0 gives only the chip part. Codes 26 and 27 have their own
	/// text, and any other code toasts an empty string.
	/// </summary>
	void onGetAchievementBonusDone(int resultCode, Reward data)
	{
		string contentText = "";
		if(resultCode == 0)
		{
			int chip = data.koin <= 0 ? rewardChip : data.koin;
			int gold = data.gold <= 0 ? rewardGold : data.gold;
			string chipString = Ultility.FormatNumber(chip);
			string goldString = Ultility.FormatNumber(gold);
			Global._G.user.koin += chip;
			Global._G.user.gold += gold;
			
			contentText = "Nhận thưởng thành công. Phần thưởng là ";
			if(chip > 0)
			{
				contentText += (chipString + " " + Global._G.chipName);
				if(gold > 0)
				{
					contentText += (" - " + goldString + " " + Global._G.goldName);
				}
			}
			else
			{
				if(gold > 0)
				{
					contentText += (goldString + " " + Global._G.goldName);
				}
			}
			TemplateWarpRequestBuilder.getUserMessageCount();
		}
		else if( resultCode == 26 ){
			contentText = "Nhận thưởng thất bại";
		}
		else if( resultCode == 27 ){
			contentText = "Bạn đã nhận thưởng";
		}
		
		UIHelper.Toast(contentText, 0, null);
		// Refetches achievements so the claimed item's new status is redrawn.
		TemplateWarpRequestBuilder.getUserAchievement();
	}
	
	/// <summary>
	/// Builds the daily-mission list into contentQuest with the same filter, sort, icons and labels
	/// as the achievement handler. Clicks go to OnQuestClick.
	/// </summary>
	void onGetDailyMissionDone(int resultCode, RootAchievement _data)
	{

		
		List<Achievement> data = new List<Achievement>();
		List<Achievement> listDisplay = new List<Achievement>();
		if(_data != null)
		{
			data = _data.data;
			List<Lobby> displayLobbies = new List<Lobby>();
			RootLobby allLobby = Global._G.listLobby;
			foreach(Lobby item in allLobby.lobbies)
			{
				if(Array.IndexOf(list_game.availableDisplayLobby,item.name) != -1)
				{
					displayLobbies.Add(item);
				}
			}
			
			Lobby special = new Lobby();
			special.id = -1;
			displayLobbies.Add(special);
			
			for(int i=0;i<data.Count;i++)
			{
				for(int j=0;j<displayLobbies.Count;j++){
					if(data[i].zoneId == displayLobbies[j].id){
						listDisplay.Add(data[i]);
					}
				}
			}
		}else{
			resultCode = 4;
		}

		if(resultCode == 0)
		{
			if(contentQuest.transform.Cast<Transform>().Any()){
				RectTransform rectTransForm = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
				rectTransForm.sizeDelta = new Vector2(1151,126 * 1);
				
				foreach (Transform child in contentQuest.transform) {
					Destroy(child.gameObject);
				}
				listAchieve = null;
			}
			
			RectTransform rectTransForm1 = contentQuest.GetComponent(typeof(RectTransform)) as RectTransform;
			rectTransForm1.sizeDelta = new Vector2(1151,126 * listDisplay.Count);
			listAchieve = new GameObject[listDisplay.Count];
			
			//Sort
			listDisplay.Sort((x, y) => -(((float)x.actual/(float)x.target).CompareTo((float)y.actual/(float)y.target)));
			
			for (int i = 0; i < listDisplay.Count; i++)
			{
				listAchieve[i] = Instantiate(cellAchieve);
				string text = listDisplay[i].desc.ToString();
				listAchieve[i].GetComponent<melderia_achievement>().SetText(text);
				listAchieve[i].GetComponent<melderia_achievement>().SetMoney(listDisplay[i].gold,listDisplay[i].koin);
				
				float fActual = listDisplay[i].actual;
				float fTarget = listDisplay[i].target;
				float percent = fActual/fTarget;
				listAchieve[i].GetComponent<melderia_achievement>().SetPercent(percent, fActual, fTarget);

				string lobbyName = "yoker";
				for(int j=0;j<Global._G.listLobby.lobbies.Count;j++){
					if(Global._G.listLobby.lobbies[j].id == listDisplay[i].zoneId){
						lobbyName = Global._G.listLobby.lobbies[j].id.ToString();
					}
				}
				listAchieve[i].GetComponent<melderia_achievement>().SetIcon("icon_lobby_"+lobbyName);
				
				if(listDisplay[i].status == 1){
					listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("NHẬN");
				}
				
				if(listDisplay[i].status != 1 && !isInGame)
				{
					listAchieve[i].GetComponent<melderia_achievement>().SetBtnText("ĐI ĐẾN");
				}
				
				// Status 2 hides the action button and shows the cell's done marker.
				if(listDisplay[i].status == 2){
					listAchieve[i].GetComponent<melderia_achievement>().button.gameObject.SetActive(false);
					listAchieve[i].GetComponent<melderia_achievement>().done.gameObject.SetActive(true);
				}
				
				int index = i;
				listAchieve[i].GetComponent<melderia_achievement>().button.onClick.AddListener(()=>{OnQuestClick(listDisplay[index]);});
				
				listAchieve[i].transform.SetParent(contentQuest.transform,false);
			}
		}
	}
	
	/// <summary>
	/// Handles a daily-mission claim in the same way as onGetAchievementBonusDone, then refetches
	/// the daily missions.
	/// </summary>
	void onGetDailyBonusDone(int resultCode, Reward data)
	{
		
		string contentText = "";
		if(resultCode == 0)
		{
			int chip = data.koin <= 0 ? rewardChip : data.koin;
			int gold = data.gold <= 0 ? rewardGold : data.gold;
			string chipString = Ultility.FormatNumber(chip);
			string goldString = Ultility.FormatNumber(gold);
			Global._G.user.koin += chip;
			Global._G.user.gold += gold;
			
			contentText = "Nhận thưởng thành công. Phần thưởng là ";
			if(chip > 0)
			{
				contentText += (chipString + " " + Global._G.chipName);
				if(gold > 0)
				{
					contentText += (" - " + goldString + " " + Global._G.goldName);
				}
			}
			else
			{
				if(gold > 0)
				{
					contentText += (goldString + " " + Global._G.goldName);
				}
			}
			TemplateWarpRequestBuilder.getUserMessageCount();
		}
		else if( resultCode == 26 ){
			contentText = "Nhận thưởng thất bại";
		}
		else if( resultCode == 27 ){
			contentText = "Bạn đã nhận thưởng";
		}
		
		UIHelper.Toast(contentText, 0, null);
		TemplateWarpRequestBuilder.getDailyMission();
	}
	
	void onChangeOwnerDone(int resultCode)
	{

		if(resultCode == 0)
		{
			UIHelper.Toast("Chuyển chủ phòng thành công", 0, null);
		}else{
			UIHelper.Toast("Chuyển chủ phòng thất bại", 0, null);
		}
	}
	
	/// <summary>
	/// Global user fields are updated only when the profile shown last belongs to the player. Note
	/// that the id compared is the stored userInfo's, not the reply's.
	/// </summary>
	void onGetUserInfoDone(int resultCode, RootUserInfo data)
	{
		if(resultCode == 0)
		{
			if(userInfo.user.id == Global._G.user.id)
			{
				Global._G.user.displayName = data.user.displayName;
				Global._G.user.gold = data.user.gold;
				Global._G.user.koin = data.user.koin;
				Global._G.user.avatar = data.user.avatar;
				Global._G.user.passport = data.passport;
				Global._G.user.mobile = data.mobile;
				Global._G.user.gender = data.user.gender;

				displayName.text = Global._G.user.displayName;

			}
		}
	}
	
	/// <summary>
	/// The first step of the enter-lobby chain: a successful getSubGame reply triggers joinLobby
	/// for Global._G.lobbyId.
	/// </summary>
	void onSubGameDone(int resultCode)
	{
		if(resultCode == 0)
		{
			lobbyRequest lobbyRQ = new lobbyRequest();
			lobbyRQ.lobbyId = Global._G.lobbyId;
			TemplateWarpRequestBuilder.joinLobby(lobbyRQ);
		}
	}
	
	/// <summary>
	/// The second step of the chain: a successful join triggers subscribeLobby for the same lobby.
	/// </summary>
	public void onJoinLobbyDone(int resultCode)
	{
		if(resultCode == 0)
		{
			lobbyRequest lobbyRQ = new lobbyRequest();
			lobbyRQ.lobbyId = Global._G.lobbyId;
			TemplateWarpRequestBuilder.subscribeLobby(lobbyRQ);
		}
	}

	public void onSubscribeLobbyDone(int resultCode, RootRoom data)
	{

		if(resultCode == 0)
		{
			// The last step of the chain: it stores the room, lets list_game open it and reclaim
			// its callbacks, then hides the popup.
			Global._G.goChosser = true;
			Global._G.rootRoom = data;
			if(list_game.instance != null)
			{
				list_game.instance.goRoom();
				list_game.instance.addListener();
			}
			popupTab.Hide();
		}
	}
	
	/*
	 * Button onClick
	 */
	public void OnClose()
	{
		popupTab.Hide();
	}

	/// <summary>
	/// Calls list_game.addListener to hand callbacks back, then requests fresh info for the
	/// player's own user id.
	/// </summary>
	public void OnHide()
	{
		if(list_game.instance != null)
		{
			list_game.instance.addListener();

			userRequest userRQ = new userRequest();
			userRQ.userId = Global._G.user.id;
			TemplateWarpRequestBuilder.getUserInfo(userRQ);

		}
	}
	
	/// <summary>
	/// Tab 1 is stats, tab 2 is achievements and tab 3 is daily missions. Index 0 sends nothing.
	/// Stats use the displayed user's id, while the other two requests carry no user id.
	/// </summary>
	public void tabhandle(int _index)
	{
		if(_index == 1 && !isGetUserStat)
		{
			userRequest userRQ = new userRequest();
			userRQ.userId = userInfo.user.id;
			TemplateWarpRequestBuilder.getUserStat(userRQ);
		}
		
		if(_index == 2 && !isGetUserAchi)
		{
			TemplateWarpRequestBuilder.getUserAchievement();
		}
		
		if(_index == 3 && !isGetUserQuest)
		{
			TemplateWarpRequestBuilder.getDailyMission();
		}
	}

	//Display
	public void displayInfo(RootUserInfo data)
	{
		// Stores the profile that later calls read.
		userInfo = data;
		avatar.SetData(userInfo.user, false);
		displayName.text = data.user.displayName;
		Debug.Log(Ultility.CoinToStringNoMark(data.user.gold) + "golddddddddddddddddddddd");
		Debug.Log(Ultility.CoinToStringNoMark(data.user.koin) + "koinnnnnnnnnnnnnnnnnnnnnnnnnnnn");
        // In a room with chipType 1, the popup shows gold with the win sprite; in any other room
        // it shows koin with the chip sprite. Outside a room it shows gold and leaves iconGold's
        // sprite unchanged.
        if(Global._G.currentRoom != null) {
            if (Global._G.currentRoom.room.chipType == 1) {
                asserts.text = Ultility.CoinToStringNoMark(data.user.gold);
                iconGold.sprite = win;
            } else {
                asserts.text = Ultility.CoinToStringNoMark(data.user.koin);
                iconGold.sprite = chip;
            }
        } else {
            asserts.text = Ultility.CoinToStringNoMark(data.user.gold);
        }
		// The second balance (koin) is shown only for the player's own profile while not in a
		// room.
		if(Global._G.user.id == data.user.id && Global._G.currentRoom == null)
		{
			asserts1.text = Ultility.CoinToStringNoMark(data.user.koin);
		}
		else{
			asserts1.gameObject.SetActive(false);
		}
		// In the "List_game_Portable" scene, the own profile always shows gold with the win sprite
		// plus koin, overriding the choices above.
		if(Global._G.user.id == data.user.id && !userInRoom){
			asserts1.gameObject.SetActive(true);
			iconGold.sprite = win;
			asserts.text = Ultility.CoinToStringNoMark(data.user.gold);
			asserts1.text = Ultility.CoinToStringNoMark(data.user.koin);
		}
	}
	
	/// <summary>
	/// Must follow displayInfo. Update and change-password are hidden first. btnChangeOwner is
	/// hidden unless both in game and owner, and in that case it keeps its current state.
	/// </summary>
	public void displayType(bool isIngame, bool isOwner)
	{
		isInGame = isIngame;
		btnUpdate.gameObject.SetActive(false);
		btnChangePass.gameObject.SetActive(false);
		
		if(!isIngame || !isOwner)
		{
			btnChangeOwner.gameObject.SetActive(false);
		}
		
		if(userInfo.user.id == Global._G.user.id)
		{
			btnAddFriend.gameObject.SetActive(false);
			btnDeleteFriend.gameObject.SetActive(false);
			btnUpdate.gameObject.SetActive(isInGame ? false : true);
			btnChangePass.gameObject.SetActive(isInGame ? false : true);

			// The own profile shows tabs 2 and 3 only in game. SetCellSize receives the number of
			// visible tabs, 4 or 2.
			popupTab.tabs[0].gameObject.SetActive(true);
			popupTab.tabs[1].gameObject.SetActive(true);
			popupTab.tabs[2].gameObject.SetActive(isInGame ? true : false);
			popupTab.tabs[3].gameObject.SetActive(isInGame ? true : false);
			
			popupTab.SetCellSize(isInGame ? 4 : 2);
		}
		else
		{
			popupTab.tabs[0].gameObject.SetActive(true);
			popupTab.tabs[1].gameObject.SetActive(true);
			popupTab.tabs[2].gameObject.SetActive(false);
			popupTab.tabs[3].gameObject.SetActive(false);

			popupTab.SetCellSize(2);

			// Friends see delete and others see add. A new click listener is added on every call.
			if(userInfo.isFriend)
			{
				btnAddFriend.gameObject.SetActive(false);
				btnDeleteFriend.gameObject.SetActive(true);
				btnDeleteFriend.onClick.AddListener(()=>{DeleteFriend(userInfo.user.id);});
			}
			else
			{
				btnAddFriend.gameObject.SetActive(true);
				btnDeleteFriend.gameObject.SetActive(false);
				btnAddFriend.onClick.AddListener(()=>{AddFriend(userInfo.user.id);});
			}


		}
	}
	
	public void OnShow(int index = 0)
	{
		popupTab.Show(index);
	}
	
	public void AddFriend(int userId)
	{
		friendRequest frRQ = new friendRequest();
		frRQ.friendId = userId;
		TemplateWarpRequestBuilder.addFriends(frRQ);
	}
	
	public void DeleteFriend(int userId)
	{
		friendRequest frRQ = new friendRequest();
		frRQ.friendId = userId;
		TemplateWarpRequestBuilder.deleteFriend(frRQ);
	}
	
	/// <summary>
	/// Status 1 sends a claim and saves the cell's amounts for the fallback in
	/// onGetAchievementBonusDone. Otherwise, when not in game, the lobby is taken from zoneId and
	/// its name and gameId are looked up. If no lobby matches, for example zoneId -1, one is picked
	/// at random by ordering on Guid.NewGuid(). getSubGame then starts the chain that ends in
	/// onSubscribeLobbyDone.
	/// </summary>
	public void OnAchieveClick(Achievement data)
	{
        if (data.status == 1) {
            idRequest idRQ = new idRequest();
            idRQ.id = data.id;
            TemplateWarpRequestBuilder.claimAchievementBonus(idRQ);
            rewardChip = data.koin;
            rewardGold = data.gold;
        } else if(!isInGame) {
            Global._G.lobbyId = data.zoneId;
            int j;
            for (j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                if (Global._G.listLobby.lobbies[j].id == Global._G.lobbyId) {
                    Global._G.lobbyName = Global._G.listLobby.lobbies[j].name;
                    Global._G.gameId = Global._G.listLobby.lobbies[j].gameId;
                }
            }
            if (!Global._G.listLobby.lobbies.Exists(l => l.id == Global._G.lobbyId)) {
                Lobby firstRandom = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
                Global._G.lobbyId = firstRandom.id;
                Global._G.gameId = firstRandom.gameId;
                Global._G.lobbyName = firstRandom.name;
            }
            gameRequest gameRQ = new gameRequest();
            gameRQ.gameId = Global._G.gameId;
            TemplateWarpRequestBuilder.getSubGame(gameRQ);
        }
	}
	
	/// <summary>
	/// Same flow as OnAchieveClick, but the claim goes through claimDailyQuestBonus, whose reply is
	/// handled by onGetDailyBonusDone.
	/// </summary>
	public void OnQuestClick(Achievement data)
	{
        if(data.status == 1) {
            idRequest idRQ = new idRequest();
            idRQ.id = data.id;
            TemplateWarpRequestBuilder.claimDailyQuestBonus(idRQ);
            rewardChip = data.koin;
            rewardGold = data.gold;
        }else if(!isInGame){
            Global._G.lobbyId = data.zoneId;
            int j;
            for (j = 0; j < Global._G.listLobby.lobbies.Count; j++) {
                if (Global._G.listLobby.lobbies[j].id == Global._G.lobbyId) {
                    Global._G.lobbyName = Global._G.listLobby.lobbies[j].name;
                    Global._G.gameId = Global._G.listLobby.lobbies[j].gameId;
                }
            }
            if (!Global._G.listLobby.lobbies.Exists(l => l.id == Global._G.lobbyId)) {
                Lobby firstRandom = Global._G.listLobby.lobbies.OrderBy(x => Guid.NewGuid()).FirstOrDefault();
                Global._G.lobbyId = firstRandom.id;
                Global._G.gameId = firstRandom.gameId;
                Global._G.lobbyName = firstRandom.name;
            }
            gameRequest gameRQ = new gameRequest();
            gameRQ.gameId = Global._G.gameId;
            TemplateWarpRequestBuilder.getSubGame(gameRQ);
        }
	}
	
	/// <summary>
	/// Asks the server to make the displayed user the room owner. The reply only produces a toast.
	/// </summary>
	public void OnChangeOwner()
	{
		userRequest userRQ = new userRequest();
		userRQ.userId = userInfo.user.id;
		TemplateWarpRequestBuilder.changeOwner(userRQ);
	}
	
	/// <summary>
	/// Opens the update sub-popup with its title, then fills its form.
	/// </summary>
	private void OnUpdate()
	{
		updateGroup.pm.Show("Cập nhật thông tin", "","",null,"",null,true);
		updateGroup.displayInfo();
	}
	
	/// <summary>
	/// Opens the change-password sub-popup and clears its fields.
	/// </summary>
	private void OnChangePass()
	{
		changepassGroup.pm.Show("Thay đổi mật khẩu", "","",null,"",null,true);
		changepassGroup.OnClear();
	}
}
