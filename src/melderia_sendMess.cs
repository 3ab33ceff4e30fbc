/*
 * The send-message popup. Awake wires the buttons and sets the network reply handler, which queues
 * the result onto a static queue drained each Update on the main thread. OnSend builds a request
 * for recipient id from the title and content fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class melderia_sendMess : MonoBehaviour {

	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();
	public _PopupMessage pm;
	public GameObject popupSendMess;
	public InputField title, content;
	public Button btnClose, btnSend;
	public int id;

	void Awake () {

		btnClose.onClick.AddListener(() => {
			OnClose();
		});
		btnSend.onClick.AddListener(() => {
			OnSend();
		});

		// Assignment replaces any earlier onSentMessageDone handler. Here it is set once in Awake
		// and never cleared.
		TemplateWarpClient._wc.onSentMessageDone = (status)=>{

			ExecuteOnMainThread.Enqueue(()=>{
				onSentMessageDone(status);
			});
		};
	}

	void Update()
	{

		while (ExecuteOnMainThread.TryDequeue(out Action action))
		{
			action.Invoke();
		}

	}

	public void OnClose(){

		pm.Hide (null, false);

	}

	void OnSend(){
		// Both fields must be non-empty. Only exact empty strings are rejected, so whitespace
		// passes.
		if(title.text == string.Empty || content.text == string.Empty){
			UIHelper.Toast("Tiêu đề và nội dung không được trống", 0, null);
		}else{
			sendMessageRequest request = new sendMessageRequest();
			request.userId = id;
			request.title = title.text;
			request.message = content.text;
			TemplateWarpRequestBuilder.sendMessage(request);
		}
	}

	/// <summary>
	/// Either outcome shows a toast and then closes the popup, so a failure closes it too.
	/// </summary>
	void onSentMessageDone(int result){
		string mess;
		if(result == ResultCode.Result.Ok){
			mess = "Gửi tin nhắn thành công";

		}else{
			mess = "Gửi tin nhắn thất bại, vui lòng thử lại";

		}
		UIHelper.Toast(mess, 0, null);
		OnClose ();
	}

	public void OnClear(){
		title.text = string.Empty;
		content.text = string.Empty;
	}
}
