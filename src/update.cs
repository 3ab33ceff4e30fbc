/*
 * Runs the edit-profile popup. displayInfo fills the name, mobile, passport and gender controls
 * from Global._G.user, and OnSend checks the fields and sends updateUserInfo. The result is queued
 * and handled from Update on Unity's main thread. On success the edited values are copied into
 * Global._G.user and user info is requested again, and usercp's onGetUserInfoDone uses that reply
 * to refresh the profile header.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using DG.Tweening;

public class update : MonoBehaviour
{
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	public Button btnClose;
	public Button btnUpdate;

	public InputField textAccount;
	public InputField textMobile;
	public InputField textPassport;
    public ToggleGroup gender;

	public GameObject EmptyGO = null;

	public _PopupMessage pm;

	private InputField currentSelect = null;
	private List<InputField> listInput = null;
	
	// Use this for initialization
	void Awake()
	{
		addListener ();

		btnClose.onClick.AddListener (() => OnClose ());
		btnUpdate.onClick.AddListener (() => OnSend ());

		displayInfo ();

		//List Input
		listInput = new List<InputField>();
		listInput.Add(textAccount);
		listInput.Add(textMobile);
		listInput.Add(textPassport);
		
	}

	void Update() {
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action.Invoke();
		}
	}


	private void addListener()
	{
		// Plain assignment replaces any earlier handler; the result is only queued here, not
		// handled.
		TemplateWarpClient._wc.onUpdateUserInfoDone = (status) => ExecuteOnMainThread.Enqueue (() => this.onUpdateUserInfoDone(status));
	}

	private void removeListener()
	{
		TemplateWarpClient._wc.onUpdateUserInfoDone = null;
	}



	private void onUpdateUserInfoDone(int resultCode)
	{
		string mess = string.Empty;
		if (resultCode == 0)
		{
			mess = "Thay đổi thông tin cá nhân thành công";
            // These values come from the input fields, not from the server, so the global user
            // shows the edits before the fresh info request answers.
            Global._G.user.displayName = textAccount.text;
            Global._G.user.passport = textPassport.text;
            Global._G.user.mobile = textMobile.text;

            userRequest request = new userRequest();
            request.userId = Global._G.user.id;
            TemplateWarpRequestBuilder.getUserInfo(request);

        }
		else
		{
			mess = "Thay đổi thông tin cá nhân thất bại, vui lòng thử lại";
		}

		UIHelper.Toast (mess);
		OnClose ();
	}

	private void OnClose()
	{
		pm.Hide (null, false);
	}

    public void displayInfo() {
        textAccount.text = Global._G.user.displayName;
        textMobile.text = Global._G.user.mobile;
        textPassport.text = Global._G.user.passport.ToString();

        // Needs at least two Toggle children, taken in hierarchy order: the first stands for
        // gender 1 and the second for any other value.
        Toggle[] toggles = gender.GetComponentsInChildren<Toggle>();
        if(Global._G.user.gender == 1)
        {
            toggles[0].isOn = true;
        }
        else
        {
            toggles[1].isOn = true;
        }
    }


	private void OnSend()
	{
		if (textAccount.text == string.Empty || textMobile.text == string.Empty || textPassport.text == string.Empty)
        {
			UIHelper.Toast("Bạn cần nhập đầy đủ thông tin");
		}
		else if (textAccount.text.Length < 4 || textAccount.text.Length > 25)
		{
			UIHelper.Toast("Tên hiển thị phải từ 4 đến 25 ký tự");
		}
		else
		{
            updateinfoRequest request = new updateinfoRequest();
			request.name = textAccount.text;
			request.email = "player@mail.example";
			request.address = "Unknown";
			request.mobile = textMobile.text;
			request.passport = textPassport.text;
			Toggle[] toggles = gender.GetComponentsInChildren<Toggle>();
			// Mirrors displayInfo: the first toggle sends gender 1 and anything else sends 2, so a
			// stored gender other than 1 comes back as 2.
			if (toggles[0].isOn)
			{
				request.gender = 1;
			}
			else
			{
				request.gender = 2;
			}
            TemplateWarpRequestBuilder.updateUserInfo(request);
        }
	}

}
