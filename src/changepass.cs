/*
 * Runs the change-password popup. It checks the three fields, sends the old and new password
 * through TemplateWarpRequestBuilder.changePassword, and answers the server's result with a toast.
 * addListener only queues the result callback, and Update runs it, so the UI is touched on Unity's
 * main thread before the popup is hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using MsgPack;
using DG.Tweening;

public class changepass : MonoBehaviour
{
	/// <summary>
	/// Static, so every instance shares this queue; Update empties it each frame.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	public Button btnClose;
	public Button btnUpdate;

	public InputField textOldPass;
	public InputField textNewPass;
	public InputField textRePass;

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

		//List Input
		listInput = new List<InputField>();
		listInput.Add(textOldPass);
		listInput.Add(textNewPass);
		listInput.Add(textRePass);
		
	}

	void Update() {
		while (ExecuteOnMainThread.TryDequeue(out Action action)) {
			action.Invoke();
		}
	}


	private void addListener()
	{
		// This is a plain assignment, so it replaces any handler set on this callback before.
		TemplateWarpClient._wc.onChangePasswordDone = (status) => 
		{
			ExecuteOnMainThread.Enqueue (() => this.onChangePasswordDone(status));
		};

	}

	private void removeListener()
	{
		TemplateWarpClient._wc.onChangePasswordDone = null;
	}



	/// <summary>
	/// Every result, success or not, shows exactly one toast and then closes the popup. Codes 10, 7
	/// and 8 each get their own message, and any other non-zero code gets the generic failure text.
	/// </summary>
	private void onChangePasswordDone(int resultCode)
	{
		string mess = string.Empty;
		if (resultCode == 0)
		{
			mess = "Đổi mật khẩu thành công";
		}
		else if (resultCode == 10)
		{
			mess = "Mật khẩu cũ không đúng, vui lòng nhập lại";
		}
		else if (resultCode == 7)
		{
			mess = "Mật khẩu phải từ 4 đến 12 kí tự";
		}
		else if (resultCode == 8)
		{
			mess = "Mật khẩu mới không được trùng với mật khẩu cũ";
		}
		else
		{
			mess = "Đổi mật khẩu thất bại, vui lòng thử lại";
		}

		UIHelper.Toast (mess);
		OnClose ();
	}

	private void OnClose()
	{
		pm.Hide (null, false);
	}


	private void OnSend()
	{
		// The retyped password is only compared here and is never sent; the request carries just
		// the old and new password.
		if (textOldPass.text == string.Empty || textNewPass.text == string.Empty || textRePass.text == string.Empty)
		{
			UIHelper.Toast("Bạn cần nhập đầy đủ thông tin");
		}
		else if (textNewPass.text != textRePass.text)
		{
			UIHelper.Toast("Mật khẩu mới và mật khẩu nhập lại khác nhau, vui lòng nhập lại");
		}
		else {
			changepassRequest request = new changepassRequest ();
			request.oldPassword = textOldPass.text;
			request.newPassword = textNewPass.text;
			TemplateWarpRequestBuilder.changePassword(request);
		}
	}

	public void OnClear()
	{
		textOldPass.text = string.Empty;
		textNewPass.text = string.Empty;
		textRePass.text = string.Empty;
	}

}
