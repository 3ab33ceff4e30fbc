/*
 * Runs the feedback popup. Show attaches a network reply handler and opens the popup. Submit
 * validates the text and sends a typed request. The reply is passed to the main thread through a
 * static queue that Update drains. The handler is removed on close or on success, after which this
 * popup no longer receives replies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class melderia_feedback : MonoBehaviour
{

	public Button ButtonClose;
	public Text TextSubmit;
	public Button ButtonSubmit;
	public ToggleGroup ToggleS;
	public _PopupMessage PopUp;

	/// <summary>
	/// This queue is static, so it is shared by every instance of this class, and any live
	/// instance's Update drains it.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

	void Awake()
	{
		ButtonClose.onClick.AddListener(() =>
		{
			removeListener();
			PopUp.Hide(null, false);
		});
		ButtonSubmit.onClick.AddListener(() =>
		{
			SubmitFeedback();
		});

	}

	void Update()
	{

		// Runs every queued action each frame on Unity's main thread. The concurrent queue lets
		// the reply handler enqueue work from any thread while UI objects are touched only here.
		while (ExecuteOnMainThread.TryDequeue(out Action action))
		{
			action.Invoke();
		}
	}

	void addListener()
	{
		// Assigning replaces, rather than adds to, any onFeedbackDone handler set before.
		TemplateWarpClient._wc.onFeedbackDone = (status) =>
		{

			ExecuteOnMainThread.Enqueue(() =>
			{
				onFeedbackDone(status);
			});
		};
	}

	void removeListener()
	{
		TemplateWarpClient._wc.onFeedbackDone = null;
	}

	public void onFeedbackDone(int resultCode)
	{
		string status = string.Empty;
		// On success the text is cleared, the handler removed and the popup hidden. On failure the
		// popup stays open for another try. Both paths show a toast.
		if (resultCode == ResultCode.Result.Ok)
		{
			status = "Gửi phản hồi thành công!";
			TextSubmit.text = string.Empty;
			removeListener();
			PopUp.Hide(null, false);
		}
		else
		{
			status = "Gửi phản hồi thất bại, vui lòng thử lại!";
		}

		UIHelper.Toast(status, 0, null);
	}

	public void Show()
	{
		addListener();
		PopUp.Show("Góp ý", string.Empty, string.Empty, null, string.Empty, null, true);
	}

	private void SubmitFeedback()
	{
		// Empty text is rejected, and so is text under 24 characters. For example, 23 characters
		// gets the "more detail" toast.
		if (string.IsNullOrEmpty(TextSubmit.text))
		{
			UIHelper.Toast("Bạn cần nhập đầy đủ thông tin", 0, null);
		}
		else if (TextSubmit.text.Length < 24)
		{
			UIHelper.Toast("Vui lòng mô tả chi tiết hơn thông tin", 0, null);
		}
		else
		{
			feedbackRequest request = new feedbackRequest();

			request.userId = Global._G.user.id;
			request.clientVersion = Global._G.clientVersion;
			request.platform = Global._G.platform;
			request.model = Global._G.model;
			request.content = TextSubmit.text;

			// Toggles map by child order to user interface, game, account and other. If none is
			// on, type keeps its default value.
			Toggle[] toggleList = ToggleS.GetComponentsInChildren<Toggle>();


			if (toggleList[0].isOn)
			{
				request.type = (int)FeedbackType.USER_INTERFACE;
			}
			else if (toggleList[1].isOn)
			{
				request.type = (int)FeedbackType.GAME;
			}
			else if (toggleList[2].isOn)
			{
				request.type = (int)FeedbackType.ACCOUNT;
			}
			else if (toggleList[3].isOn)
			{
				request.type = (int)FeedbackType.OTHER;
			}

			TemplateWarpRequestBuilder.feedback(request);
		}

	}

}
