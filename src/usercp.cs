/*
 * Drives the player profile scene. Start wires the buttons, builds the avatar grid, and requests
 * user info and per-game stats. The handlers set in addListener only queue server replies; Update
 * runs them, copying the data into Global._G.user and filling the header, the stats list and the
 * avatar frame. A click in the avatar tab sends updateAvatar, and the selection frame moves only
 * after the server accepts the change. The update and change-password popups open from here, and
 * each is refreshed from current data as it shows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class usercp : MonoBehaviour
{
	/// <summary>
	/// Static queue that Update drains; the network handlers only add work to it.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	//Display
	public GameObject Canvas;
	public GameObject hudGroup;
	public GameObject tabInfo;
	public GameObject tabAva;
	public GameObject avaContent;
	public GameObject Rect;
	//Stat
	public GameObject cellStat;
	public GameObject contentStat;
	//Update
	public _PopupMessage updateGroup;
	public update updateIns;
	//Changepass
	public _PopupMessage changepassGroup;
	public changepass changepassIns;
	//Info,Avatar
	public _PlayerScript avaGroup;
	public Image star;
	public Image InfoPress;
	public Image AvaPress;
	//Button
	public Button btnBack;
	public Button btnUpdate;
	public Button btnChangePass;
	public Button titleInfo;
	public Button titleAva;
	public Button avaCell;
	//Text
	public Text displayName;
	public Text gold;
	public Text chip;
	public Text userId;

	//Avatar
	private string[] avaImage = new string[] { "1", "f1", "f2", "f3", "f4", "f5", "m1", "m2", "m3", "m4"};
	/// <summary>
	/// A single frame object, moved under whichever avatar cell is current.
	/// </summary>
	private GameObject rectChose;
	/// <summary>
	/// The avatar clicked last, kept until the server confirms the change.
	/// </summary>
	private string selectedAva;
	private Button[] avaChose;

	//Stat
	private GameObject[] listStat;

    //Star
    private Image[] starCell;

    void Start()
    {
		addListener();
		UIHelper.Init (Canvas);

		btnBack.onClick.AddListener(() => OnBack());
		btnUpdate.onClick.AddListener(() => OnUpdate());
		btnChangePass.onClick.AddListener(() => OnChangePass());

		titleInfo.onClick.AddListener(() => TabHandle("info"));
		titleAva.onClick.AddListener(() => TabHandle("ava"));

		initAvatar();

		userRequest request = new userRequest();
		request.userId = Global._G.user.id;
        TemplateWarpRequestBuilder.getUserInfo(request);

		// The same request object is used for both the info request and the stats request.
		TemplateWarpRequestBuilder.getUserStat(request);

    }

	void Update() {
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action.Invoke();
		}
	}


	private void addListener()
	{
		// Plain assignments replace handlers set by other screens; removeListener clears these
		// three again.
		TemplateWarpClient._wc.onGetUserInfoDone = (status, data) => ExecuteOnMainThread.Enqueue (() => this.onGetUserInfoDone(status, data));
		TemplateWarpClient._wc.onGetUserStatDone = (status, data) => ExecuteOnMainThread.Enqueue (() => this.onGetUserStatDone(status, data));

		TemplateWarpClient._wc.onUpdateAvatarDone = (status) => ExecuteOnMainThread.Enqueue (() => this.onUpdateAvatarDone(status));
	}

	private void removeListener()
	{
		TemplateWarpClient._wc.onGetUserInfoDone = null;
		TemplateWarpClient._wc.onGetUserStatDone = null;
		TemplateWarpClient._wc.onUpdateAvatarDone = null;
	}

	private void onGetUserInfoDone(int resultCode, RootUserInfo data)
	{
		// A non-zero result leaves Global._G.user and the header unchanged.
		if (resultCode == 0)
		{
			Global._G.user.displayName = data.user.displayName;
			Global._G.user.gold = data.user.gold;
			Global._G.user.koin = data.user.koin;
			Global._G.user.avatar = data.user.avatar;
            // passport and mobile are read from the root of the reply; the other fields come from
            // data.user.
            Global._G.user.passport = data.passport;
            Global._G.user.mobile = data.mobile;
            Global._G.user.gender = data.user.gender;

			//Update UI
			displayName.text = Global._G.user.displayName;
			userId.text = "ID:" + Global._G.user.id;
			gold.text = Ultility.FormatNumber(Global._G.user.gold);
			chip.text = Ultility.FormatNumber(Global._G.user.koin);
            avaGroup.SetData(Global._G.user, false);
        }
    }

    private void onGetUserStatDone(int resultCode, RootStat _data)
	{
		List<Stat> stats = _data.data;
		if (resultCode == 0)
		{
			tabInfo.SetActive (true);
			// On a rebuild, rows from an earlier reply are destroyed before the new ones are
			// created.
			if (listStat != null && listStat.Length >0) {
				RectTransform rt = (RectTransform)contentStat.GetComponent(typeof(RectTransform));
				rt.sizeDelta = new Vector2(903f, 100f); 
				foreach (Transform child in contentStat.transform) {
					Destroy(child.gameObject);
				}
				listStat = null;
			}

			RectTransform rTransform = (RectTransform)contentStat.GetComponent(typeof(RectTransform));
			// Each row is 100 units tall, so for example 4 games give a 903 by 400 content area.
			rTransform.sizeDelta = new Vector2(903f, 100f * stats.Count); 

			listStat = new GameObject[stats.Count];
			// Badge thresholds, one row for each of the three icon slots. A slot's tier is one
			// more than the index of the last threshold its value reaches.
			int[][] tierThresholds = new int[][] {
				new int[]{0, 5, 50, 500, 5000, 10000},
				new int[]{0, 5, 25, 250, 2500, 5000},
				new int[]{0, 1, 5, 10, 100, 500}
			};

			// Sorts highest level first, and rows are created in this order.
			stats.Sort ((x, y) => y.level.CompareTo (x.level));

			for (int i = 0; i < stats.Count; i++) {
				listStat [i] = Instantiate (cellStat);


				string icon = "TLMNDL";
				// Scans every lobby; a lobby whose id equals the stat's zoneId sets the icon key
				// to that id as text.
				for (int j = 0; j < Global._G.listLobby.lobbies.Count; j++)
				{
					if (Global._G.listLobby.lobbies[j].id == stats[i].zoneId)
					{
                        icon = Global._G.listLobby.lobbies[j].id.ToString();
					}
				}
                listStat[i].GetComponent<melderia_stat>().gameIcon.sprite = ImageSheet.instance.gameDics["icon_lobby_" + icon];

				listStat[i].GetComponent<melderia_stat>().gameName.text = stats[i].zoneDesc;

				listStat[i].GetComponent<melderia_stat>().level = stats[i].level;
				listStat[i].GetComponent<melderia_stat>().levelCount.text = stats[i].level.ToString();
                listStat[i].GetComponent<melderia_stat>().winCount.text = stats[i].win.ToString();
                listStat[i].GetComponent<melderia_stat>().loseCount.text = stats[i].loss.ToString();

				if (stats[i].archs != null && stats[i].archs.Count > 1) {

					List<Arch> archs = stats[i].archs;
					int tier = 1;
					for (int j = 0; j < 3 && j < archs.Count; j++) {
						// The tier resets for each slot and starts at 1.
						tier = 1;
						for (int k = 0; k < tierThresholds[j].Length; k++) {
							// Thresholds rise, so the last match wins. For example, actual 60 in
							// row 0 passes 0, 5 and 50, giving tier 3 and sprite key 1_3.
							if (archs[j].actual >= tierThresholds[j][k]){ 
								tier = k + 1;
							}
						}

						if (j == 0) {
							listStat[i].GetComponent<melderia_stat>().statIcon1.sprite = ImageSheet.instance.otherDics[(j+1).ToString()+"_"+tier];
						} else if (j==1) {
							listStat[i].GetComponent<melderia_stat>().statIcon2.sprite = ImageSheet.instance.otherDics[(j+1).ToString()+"_"+tier];
						} else if (j==2) {
							listStat[i].GetComponent<melderia_stat>().statIcon3.sprite = ImageSheet.instance.otherDics[(j+1).ToString()+"_"+tier];
						}
					}
				}

				// Passing false keeps the row's local position, rotation and scale when it joins
				// contentStat.
				listStat[i].transform.SetParent(contentStat.transform, false);
			}
		}
	}

    private void onUpdateAvatarDone(int resultCode)
    {
		if (resultCode == 0)
        {
			// The clicked avatar is committed only on success; a failure keeps the previous avatar
			// highlighted.
			Global._G.user.avatar = selectedAva;

			selectAva ();
        }
    }

    private void OnGotoScene(string _sceneName)
    {
        SceneManager.LoadScene(_sceneName);
        removeListener();
    }

    private void OnBack()
    {
        // The hide animation gets 0.5 seconds in OnGoBack before list_game loads.
        hudGroup.GetComponent<Animator>().SetBool("isHidden", true);
        StartCoroutine(OnGoBack());
    }

    private IEnumerator OnGoBack()
    {
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(Global._G.list_game);
        removeListener();
    }

    private void TabHandle(string _tabname)
    {
		Sprite tabOn = ImageSheet.instance.buttonDics["bg_on"];
        Sprite tabOff = ImageSheet.instance.buttonDics["bg_off"];

        // Any tab name other than info selects the avatar tab.
        if (_tabname == "info")
        {
            tabInfo.SetActive(true);
            tabAva.SetActive(false);

            InfoPress.sprite = tabOn;
            AvaPress.sprite = tabOff;

            //Load user_info
            userRequest request = new userRequest();
            request.userId = Global._G.user.id;
            TemplateWarpRequestBuilder.getUserInfo(request);

        }
        else
        {
            tabInfo.SetActive(false);
			tabAva.SetActive(true);

            InfoPress.sprite = tabOff;
            AvaPress.sprite = tabOn;
        }
    }

    private void initAvatar()
    {
		avaChose = new Button[avaImage.Length];
		rectChose = Instantiate(Rect);

		for (int i = 0; i < avaImage.Length; i++)
		{
			avaChose[i] = Instantiate(avaCell);
			avaChose[i].GetComponent<melderia_avatar>().ChangeImage(avaImage[i]);

			// Copies of the loop values, so each button's listener keeps its own index and name
			// rather than the loop's final value.
			int index = i;
			string avaName = avaImage[i];
			avaChose[i].onClick.AddListener(() => avaClick(index, avaName));
			avaChose[i].transform.SetParent(avaContent.transform, false);
		}

		selectAva();
    }

    private void avaClick(int index, string avaName)
    {
		this.selectedAva = avaName;

        avaRequest request = new avaRequest();
        request.avatar = avaName;
        TemplateWarpRequestBuilder.updateAvatar(request);
    }

	private void selectAva()
	{
		// There is nothing to mark until initAvatar has built the buttons.
		if (avaChose != null) {

			for (int i = 0; i < avaImage.Length; i++) {
				if (avaImage[i] == Global._G.user.avatar) {

					// Reparents the frame and moves it to the cell's world position. If no name
					// matches, the frame stays where it was.
					rectChose.transform.SetParent (avaChose [i].transform);
					rectChose.transform.position = avaChose [i].transform.position;
				}
			}
		}
	}

    private void OnUpdate()
    {
		updateGroup.Show ("Cập nhật thông tin", string.Empty, string.Empty, null, string.Empty, null, true);
        // Refills the popup from Global._G.user each time it opens.
        updateIns.GetComponent<update>().displayInfo();
    }

    private void OnChangePass()
    {
		changepassGroup.Show ("Thay đổi mật khẩu", string.Empty, string.Empty, null, string.Empty, null, true);
        // Empties all three password fields each time the popup opens.
        changepassIns.OnClear();
    }

}
