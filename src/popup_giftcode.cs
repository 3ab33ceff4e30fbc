/*
 * Collects a gift code from an input field, sends it to the server, reports the result and then
 * closes. The server reply arrives through a client callback that only queues the handling, and
 * Update runs it on the main thread.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class popup_giftcode : MonoBehaviour
{
    public _PopupMessage pm;
    public InputField giftCode;
	
	public Button btnClose;
	public Button btnSend;

    private void Awake ()
	{
		btnClose.onClick.AddListener (() => {
			this.OnClose ();
		});

		btnSend.onClick.AddListener (() => {
			this.OnSend ();
		});

        // Replaces whatever gift-code handler the client held before.
        TemplateWarpClient._wc.onGiftCodeDone = (int status) => {
            ExecuteOnMainThread.Enqueue (() => {
                this.onGiftCodeDone(status);
            });
        };
	}

    private void Update ()
    {
        while (ExecuteOnMainThread.TryDequeue(out System.Action action)) {
            action.Invoke ();
        }
    }
    public static readonly System.Collections.Concurrent.ConcurrentQueue<System.Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<System.Action> ();

	public void OnClose ()
	{
		pm.Hide (null, false);
	}

	public void OnShow ()
	{
		pm.Show ("GIFTCODE");
	}

	private void OnSend ()
	{
		// Only an exactly empty field is rejected; a code made of spaces is sent as it is.
		if (giftCode.text == "") {
			UIHelper.Toast ("Giftcode không được trống");
		} else {
            giftCodeRequest req = new giftCodeRequest ();
            req.code = giftCode.text;
            TemplateWarpRequestBuilder.enterGiftCode (req);
        }
    }

    private void onGiftCodeDone (int resultCode)
    {
        // Success shows nothing here. Errors 43 and 44 get specific messages, and any other code
        // is shown with its number. The popup closes in every case.
        if (resultCode == ResultCode.Result.Ok) {

        } else {
            string msg = "";
            if (resultCode == 43) {
                msg = "Xin lỗi hệ thống không nhận diện được giftcode";
            } else if (resultCode == 44) {
                msg = "Giftcode đã được sử dụng";
            } else {
                msg = "Đã có lỗi xảy ra. Mã lỗi (" + resultCode + ")";
            }
            UIHelper.Toast (msg);
        }
        OnClose ();
    }

    public void OnClear ()
    {
        giftCode.text = "";
    }
}
