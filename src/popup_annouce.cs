/*
 * Shows system announcements in three tabs and caches each tab's list after its first successful
 * load. Replies arrive through a client callback that is queued and run in Update. Each tab switch
 * either replays the cached list through the same handler or requests it from the server.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class popup_annouce : MonoBehaviour {
	public PopUpBehaviourScript pm;
	public GameObject contentAnnouce;
	public GameObject cellButton;

	Button[] listTabTitle;
	GameObject[] listTabGroup;
	GameObject[] listAnnouce;
	int currentType;
	List<SystemMessage>[] cacheData;
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();
	private int[] listTypeId;
	bool isLoadingData = false;

	void Awake () {
		// One cache slot per tab, so tabHandle only accepts indices 0 to 2.
		cacheData = new List<SystemMessage>[3];
		// Maps a tab index to the type sent in the request.
		listTypeId = new int[] {
			0,
			1,
			2
		};
		addListener ();
		configRequest _params = new configRequest ();
		_params.type = 0;
		currentType = 0;
		TemplateWarpRequestBuilder.getSystemMessage(_params);
		// Set while a request is pending. tabHandle refuses to switch tabs until the reply
		// arrives.
		isLoadingData = true;
	}
	
	void Update () {
		while (ExecuteOnMainThread.TryDequeue(out Action action))
		{
			action();
		}
	}

	private void addListener(){
		TemplateWarpClient._wc.onGetSystemMessageDone = (int status, RootSystemMessage data) => {ExecuteOnMainThread.Enqueue(() => onGetSystemMessageDone(status, data)); };
	}

	private void removeListener(){
		TemplateWarpClient._wc.onGetSystemMessageDone = null;
	}
	
	void onGetSystemMessageDone(int resultCode, RootSystemMessage _data){
		// Dividing by the old row count restores one row's height before the rows are destroyed.
		// Example: 300 with 3 rows goes back to 100.
		if(listAnnouce != null && listAnnouce.Length > 0){
			RectTransform rt = (RectTransform)contentAnnouce.GetComponent(typeof(RectTransform));
			rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y / ((float)listAnnouce.Length));
			foreach (Transform _child in contentAnnouce.transform)
				GameObject.Destroy (_child.gameObject);
			listAnnouce = null;
		}

		// Cleared for any result code. A failed tab keeps a null cache, so selecting it again
		// sends a new request.
		isLoadingData = false;
		if(resultCode == ResultCode.Result.Ok){
			List<SystemMessage> systemMess = _data.messages;
			// currentType was set before the request, so the reply is cached under the tab that
			// asked for it.
			cacheData[currentType] = systemMess;
			if(systemMess.Count >= 1){
				RectTransform rt = (RectTransform)contentAnnouce.GetComponent(typeof(RectTransform));
				rt.sizeDelta = new Vector2(rt.sizeDelta.x, rt.sizeDelta.y * systemMess.Count);
			}

			listAnnouce = new GameObject[systemMess.Count];
			for (int i = 0; i < systemMess.Count; i++) {
				listAnnouce[i] = Instantiate(cellButton);
				listAnnouce[i].transform.SetParent(contentAnnouce.transform, false);

				// Uses the cell's first two Text components: the first for the title and the
				// second for the date.
				Text[] text_list = listAnnouce[i].GetComponentsInChildren<Text> ();
				text_list [0].text = systemMess[i].title;
				text_list[1].text = systemMess[i].createdDate;
				Button button = listAnnouce[i].GetComponentInChildren<Button> ();
				int _index = i;

				// URL announcements pass their link to the button's web component. Others open a
				// popup with the full content.
				if (systemMess [_index].contentDisplayType == SystemMessage.SystemMessageContentDisplayType.URL) {
					button.GetComponent<melderia_button_web>().url = systemMess[_index].contentData;
				} else {
					button.onClick.AddListener(delegate {
						detailHandle(systemMess[_index]);
					});
				}
			}
		}
	}

	/// <summary>
	/// A cached list is replayed as an Ok reply without a request. Otherwise the tab's type is
	/// requested and the loading flag is set.
	/// </summary>
	public void tabHandle(int index){
		
		if (!isLoadingData) {
			if (cacheData[index] != null) {
				currentType = index;
				onGetSystemMessageDone (ResultCode.Result.Ok, new RootSystemMessage () {
					messages = cacheData [index]
				});
			} else {
				isLoadingData = true;
				configRequest _params = new configRequest ();
				_params.type = listTypeId[index];
				currentType = index;
				TemplateWarpRequestBuilder.getSystemMessage(_params);
			}
		} else
			UIHelper.Toast ("Đang xử lý dữ liệu, vui lòng không chuyển tab", -130, null);
	}

	public void click(){

	}

	public void detailHandle(SystemMessage data){
		UIHelper.ShowPopup(data.title,  data.content, string.Empty, null, string.Empty, null, string.Empty, null);
	}
		//event
	public void OnShow() {
		pm.Show(0);
		pm.SetCellSize (3);
	}
}
