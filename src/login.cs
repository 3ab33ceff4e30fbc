/*
 * Runs the login screen of a Unity game. On start it asks the server for a version configuration
 * and reads the provider code, hotline, download link and version lists from it. From these it
 * decides whether an upgrade is forced, then tries to log in again with values saved in
 * PlayerPrefs. The buttons start the user/password, quick-play, Facebook, register and
 * forgot-password flows, and each flow stops while a forced upgrade is pending. Results come back
 * through delegates on the shared TemplateWarpClient._wc, which only enqueue work; Update runs
 * that work on the main thread. After a successful login the chosen credentials are saved and the
 * scene changes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;
using Facebook.Unity;
using DG.Tweening;
using System.Security.Cryptography;
using System.Text;

public class login : MonoBehaviour
{
	/// <summary>
	/// Network result delegates put closures here instead of touching the UI themselves. Update
	/// dequeues and runs them, so all UI, PlayerPrefs and scene calls happen on Unity's main
	/// thread. The concurrent queue lets a producer on another thread enqueue while Update drains.
	/// </summary>
	public static readonly System.Collections.Concurrent.ConcurrentQueue<Action> ExecuteOnMainThread = new System.Collections.Concurrent.ConcurrentQueue<Action>();

    public GameObject Canvas;

    /// <summary>
    /// Records which flow sent the latest login request. onLoginDone reads it to decide which
    /// credentials to save, and it is written to PlayerPrefs under "loginType" so AutoLogin can
    /// repeat the same flow on the next launch.
    /// </summary>
    private int loginType = (int)LoginType.USER_PASS;

    // Login UI Variables
    public _PopupMessage loginGroup;
    public GameObject commonGroup;
    public _PopupMessage registerGroup;
    public _PopupMessage forgotPassword;
    public Toggle saveLogin;
	public Text hotline;
    public Text version;
    public Button btn_login;
    public Button btn_register;
    public Button btn_quickplay;
    public Button btn_facebook;
    public Button btn_forgotPassword;
    public Button btn_cancel_forgotpass;
    public Button btnClose;
    public Button btnSend;
    public InputField textAccount;
    public InputField textMobile;


    // Register UI Variables
    public Button btn_back;
    public Button btn_registerM;
    public InputField textLoginUsername;
    public InputField textLoginPassword;
    public InputField textRegUsername;
    public InputField textRegPassword;
    public InputField textRegRepassword;
    public InputField textRegMobile;
    string LastResponse;
    private InputField currentSelect;

    private List<InputField> listInput;

    /// <summary>
    /// Facebook id and token from the latest Facebook attempt, kept here so that a successful
    /// onLoginDone can write them to PlayerPrefs.
    /// </summary>
    private string userFBId;
    private string fbAccessToken;

    /// <summary>
    /// These three lists are filled from the version-config response in Start and are read only
    /// inside that callback to work out underReview and forceDownload.
    /// </summary>
    JSONObject under_review_versions;
    JSONObject supported_versions;
    JSONObject is_require_upgrade;

    /// <summary>
    /// Reports an app activation to the Facebook SDK. If the SDK is not initialized yet, the
    /// activation is deferred to the FB.Init completion callback.
    /// </summary>
    void FBActivateApp()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            //Handle FB.Init
            FB.Init(delegate { FB.ActivateApp(); });
        }
    }

    void InitAppsFlyer()
    {
	}

    /// <summary>
    /// The order matters: the client version and device id are set before any request is made, and
    /// addListener wires the login, register and forgot-password delegates before the client is
    /// initialized and the location check starts.
    /// </summary>
    void Start()
    {
        FBActivateApp();

        Global._G.clientVersion = Application.version;

        InitAppsFlyer();

        Global._G.packagename = Application.bundleIdentifier;
        Global._G.GetDeviceId();

        getProviderCode();


        addListener();
        
        TemplateWarpClient._wc.initialize(InitializeAPI.api_key, InitializeAPI.api_secret, null);
        StartCoroutine(TemplateWarpClient._wc.checkLocation());

        // Handles the version-config answer. Status 100 means the config could not be fetched. Any
        // other status shows the login panel, and only status 0 is parsed. After parsing, an API
        // token is requested and the forced-update prompt is shown if it applies.
        TemplateWarpClient._wc.onGetVersionConfigureDone = delegate (int status, JSONObject data)
        {
            if (status == 100)
            {
                UIHelper.Log("Cannot get version config", false);
                // The popup's single button starts checkLocation again, so the user can retry the
                // fetch without restarting the game.
                UIHelper.ShowPopup("Thông báo", "Kết nối internet của bạn gặp sự cố. Vui lòng kiểm tra và thử lại", "Đồng ý", delegate (){
                    StartCoroutine(TemplateWarpClient._wc.checkLocation());
                }, "", null);
            }
            else
            {
                if (loginGroup != null)
                    loginGroup.Show("Start", "", "", null, "", null, false);

                // Calling ToString() on a JSON string node keeps its double quotes. Each value is
                // trimmed with this array before it is compared or stored.
                char[] charArray = { '"' };
                if (status == 0)
                {
                    // provider_by_package maps bundle identifiers to provider codes. Entries are
                    // walked by index until the indexer returns null. The value whose key equals
                    // this app's bundle id becomes Global._G.providerCode, and if several keys
                    // match, the last one wins.
                    JSONObject providerCodeOject = data["provider_by_package"];
                    if (providerCodeOject != null)
                    {
                        int provider_by_package_length = 0;
                        while (providerCodeOject[provider_by_package_length] != null)
                        {
                            if (Application.bundleIdentifier == providerCodeOject.keys[provider_by_package_length])
                            {
                                Global._G.providerCode = providerCodeOject[provider_by_package_length].ToString().Trim(charArray);
                            }
                            ++provider_by_package_length;
                        }
                    }


                     // Kept in a field so the force-upgrade check below can use it together with
                     // is_require_upgrade.
                     supported_versions = data["supported_versions"];

                    if (data["hotline"] != null)
                    {
                        // Only the first element of the hotline array is used. It is shown at once
                        // and shown again after AutoLogin.
                        if (data["hotline"][0] != null)
                        {
                            string hotlineValue = data["hotline"][0].ToString();
                            Global._G.hotline = hotlineValue.Trim(charArray);
                            hotline.text = "Hotline: " + Global._G.hotline;
                            

                        }
                    }

                    // The number of entries is counted first by indexing until null. The matching
                    // entry is the one whose provider_code equals the provider code chosen above;
                    // if several match, the last one's link, latest version, fanpage and version
                    // lists are kept.
                    JSONObject download_urls = data["download_urls"];
                    if (download_urls != null)
                    {
                        int download_url_length = 0;
                        while (download_urls[download_url_length] != null)
                        {
                            ++download_url_length;
                        }
                        for (int i = 0; i < download_url_length; i++)
                        {
                            if (Global._G.providerCode == download_urls[i]["provider_code"].ToString().Trim(charArray))
                            {
                                Global._G.downloadURL = download_urls[i]["link"].ToString().Trim(charArray);
                                Global._G.latest_version = download_urls[i]["latest_version"].ToString().Trim(charArray);
                                Global._G.fanpage = download_urls[i]["fanpage"].ToString().Trim(charArray);

                                under_review_versions = download_urls[i]["current_versions"];
                                is_require_upgrade = download_urls[i]["under_review_versions"];
                            }
                        }
                    }

                    if (under_review_versions)
                    {
                        int under_review_versions_length = 0;
                        while (under_review_versions[under_review_versions_length] != null)
                        {
                            ++under_review_versions_length;
                        }

                        // underReview is only ever cleared here, never set. If the client version
                        // string exactly matches one entry of the list, the flag keeps whatever
                        // value it had before.
                        bool checkInReview = false;

                        for (int c = 0; c < under_review_versions_length; c++)
                        {
                            if (Global._G.clientVersion == under_review_versions[c].ToString().Trim(charArray))
                            {
                                checkInReview = true;
                            }
                        }

                        if(!checkInReview)
                        {
                            Global._G.underReview = false;
                        }
                        // The optional mobile field on the register panel is hidden whenever this
                        // list is present, whatever the review result.
                        textRegMobile.gameObject.SetActive(false);
                    }

                    // forceDownload starts true and is cleared as soon as the client version is at
                    // least one listed version. Example: list ["1.2", "1.4"] and client "1.3": 1.3
                    // >= 1.2 clears it. With a list of only ["1.4"], the flag stays true and every
                    // login path shows the update prompt.
                    if (supported_versions && is_require_upgrade)
                    {
                        Global._G.forceDownload = true;

                        int is_require_upgrade_length = 0;
                        while (is_require_upgrade[is_require_upgrade_length] != null)
                        {
                            ++is_require_upgrade_length;
                        }
                        for(int z = 0; z < is_require_upgrade_length; z++)
                        {
                            // System.Version needs two to four numeric parts. A version string
                            // such as "1" or "1.0-beta" makes the constructor throw, and the rest
                            // of this callback does not run.
                            Version clientVersion = new Version(Global._G.clientVersion);
                            Version requireUpdateVersion = new Version(is_require_upgrade[z].ToString().Trim(charArray));
                            if(clientVersion >= requireUpdateVersion)
                            {
                                Global._G.forceDownload = false;
                            }
                        }
                    }

                    UIHelper.Log("Global._G.underReview: "+ Global._G.underReview, true);
                    UIHelper.Log("Global._G.forceDownload: " + Global._G.forceDownload, true);


                    AutoLogin();
                    // AutoLogin runs before these labels are set, so a login request can already
                    // be in flight when the hotline and version text appear.
                    hotline.text = "Hotline: "+ Global._G.hotline;
					version.text = Global._G.gameName + Global._G.clientVersion;
                }
            }

            // An empty callback, so the token fetch below only fills
            // TemplateWarpClient._wc.apiToken for later register and forgot-password requests. The
            // fetch runs for every status, including 100.
            System.Action<int> cb = delegate (int tokenStatus)
            {

            };
            StartCoroutine(TemplateWarpClient._wc.getAPIToken(cb));

            //Update FORCE
            if (Global._G.forceDownload == true)
            {
                string title = "CẬP NHẬT";
                string content = "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
                string btn1 = "Từ chối";
                string btn2 = "Đồng ý";
                UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                    Application.OpenURL(Global._G.downloadURL);
                }, "", null);
            }
        };

        // Each button forwards to one handler. The handlers that send a request first check
        // Global._G.forceDownload themselves.
        btn_login.onClick.AddListener(() =>
        {
            OnLogin();
        });
        btn_register.onClick.AddListener(() =>
        {
            OnRegister();
        });
        btn_quickplay.onClick.AddListener(() =>
        {
            QuickPlay();
        });
        btn_facebook.onClick.AddListener(() =>
        {
            LoginFacebook();
        });
        btn_forgotPassword.onClick.AddListener(() =>
        {
            ForgotPassword();
        });
        btn_cancel_forgotpass.onClick.AddListener(() =>
        {
            HideForgotPassword();
        });
        btn_back.onClick.AddListener(() =>
        {
            OnBack();
        });
        btn_registerM.onClick.AddListener(() =>
        {
            OnRegisterM();
        });
        btnClose.onClick.AddListener(() =>
        {
            OnClose();
        });
        btnSend.onClick.AddListener(() =>
        {
            OnSend();
        });



        Log.Show(PlayerPrefs.GetString("username", ""));
        // The key's default is the field's current text. When nothing was saved, the field keeps
        // what the scene set.
        textLoginUsername.text = PlayerPrefs.GetString("username", textLoginUsername.text);
        // The saved value is decrypted with UnprotectPassword. When no password was saved, the
        // field's own text goes through the same call and comes back unchanged if it does not
        // decrypt.
        textLoginPassword.text = UnprotectPassword(PlayerPrefs.GetString("password", textLoginPassword.text));


        UIHelper.Init(Canvas);

        listInput = new List<InputField>();
        listInput.Add(textLoginUsername);
        listInput.Add(textLoginPassword);
        listInput.Add(textRegUsername);
        listInput.Add(textRegPassword);
        listInput.Add(textRegRepassword);
        listInput.Add(textRegMobile);
        listInput.Add(textMobile);
        listInput.Add(textAccount);

		btn_quickplay.gameObject.SetActive (true);
    }

    /// <summary>
    /// Repeats the last successful login type from PlayerPrefs, but only while Global._G.firstLogin
    /// is true. A pending forced upgrade shows the update popup and stops here.
    /// </summary>
    void AutoLogin()
    {
        if (Global._G.forceDownload == true)
        {
            string title = "CẬP NHẬT";
            string content = "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
            string btn1 = "Từ chối";
            string btn2 = "Đồng ý";
            UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                Application.OpenURL(Global._G.downloadURL);
            }, "", null);
            return;
        }

        // A missing "saveLogin" key counts as 1, so the remember toggle starts on until the user
        // turns it off.
        saveLogin.isOn = PlayerPrefs.GetInt("saveLogin", 1) == 1 ? true : false;
        loginType = PlayerPrefs.GetInt("loginType", 0);

        // A stored value of 0, which is also the default when no type was ever saved, skips
        // auto-login entirely.
        if (loginType != 0)
        {
            if (Global._G.firstLogin == true)
            {
                if (loginType == (int)LoginType.USER_PASS)
                {
                    UIHelper.Loading(true);
                    loginRequest loginRequest = new loginRequest();

                    loginRequest.username = PlayerPrefs.GetString("username");
                    loginRequest.password = UnprotectPassword(PlayerPrefs.GetString("password"));

                    TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.USER_PASS);
                }
                else if (loginType == (int)LoginType.FACEBOOK)
                {
                    // LoginFacebook checks forceDownload again, then reuses an existing SDK token
                    // or shows the Facebook login dialog.
                    LoginFacebook();
                }
                else if (loginType == (int)LoginType.QUICK_LOGIN)
                {
                    UIHelper.Loading(true);
                    loginRequest loginRequest = new loginRequest();
                    // The quick-login request carries no username, password or Facebook fields.
                    TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.QUICK_LOGIN);
                }
                UIHelper.Toast("Đang tự động đăng nhập", -130);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Drains every queued action each frame. An action that enqueues another is also run in
        // the same frame, because the loop keeps going until the queue is empty.
        while (ExecuteOnMainThread.TryDequeue(out Action action))
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// Each delegate only wraps the real handler in a closure on the queue. The handler therefore
    /// runs in a later Update, after whatever code sent the request has finished, including the
    /// line that sets loginType.
    /// </summary>
    void addListener()
    {
        TemplateWarpClient._wc.onLoginDone = delegate (int status, RootUserData data)
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onLoginDone(status, data);
            });
        };

        TemplateWarpClient._wc.onRegisterDone = delegate (int status, JSONObject data)
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onRegisterDone(status, data);
            });
        };

        TemplateWarpClient._wc.onForgotPasswordDone = delegate (int status)
        {
            ExecuteOnMainThread.Enqueue(() =>
            {
                onForgotPasswordDone(status);
            });
        };
    }

    /// <summary>
    /// Clears the delegates on the shared client so that responses arriving after the scene changes
    /// are no longer routed to this object. OnGotoScene calls it before every scene load.
    /// </summary>
    void removeListener()
    {
        TemplateWarpClient._wc.onLoginDone = null;
        TemplateWarpClient._wc.onRegisterDone = null;
        TemplateWarpClient._wc.onForgotPasswordDone = null;
    }




#region Login Functions
    /// <summary>
    /// Result code 0 stores the user and moves to the game list. Any other code shows a message
    /// chosen by the code, with the numeric code appended for authentication failures and unknown
    /// codes, and clears the saved username and password.
    /// </summary>
    public void onLoginDone(int resultCode, RootUserData rootUser)
    {
        string alert = "";
        if (resultCode == 0)
        {
            Global._G.user = rootUser.desc;            
        }
        else if (resultCode == (int)WarpResponseResultCode.AUTH_FAILED)
        {
            alert = "Đăng nhập thất bại, kiểm tra lại thông tin và thử lại (" + resultCode + ")";
        }
        else if (resultCode == (int)WarpResponseResultCode.NOT_CONNECTED)
        {
            alert = "Kết nối thất bại, Vui lòng thử lại";
        }
        else if (resultCode == (int)WarpResponseResultCode.USER_LOCKED)
        {
            alert = "Tài khoản của bạn đang bị khóa. Vui lòng liên hệ số hotline để biết thêm chi tiết";
        }
        else if (resultCode == (int)WarpResponseResultCode.LOGGED_IN_ELSEWHERE)
        {
            alert = "Tài khoản đang được đăng nhập ở thiết bị khác. Vui lòng liên hệ số hotline để biết thêm chi tiết";
        }
        else
        {
            alert = "Kết nối thất bại, Vui lòng thử lại (" + resultCode + ")";
        }


        if (resultCode != 0)
        {
            UIHelper.ShowPopup("Thông báo", alert, "Đồng ý", delegate ()
            {
                textLoginUsername.Select();
            }, "", null);

            // The saved username and password are deleted on every failed login, whatever the
            // login type, so the next AutoLogin cannot retry them. The saved Facebook keys and
            // loginType are left in place.
            PlayerPrefs.DeleteKey("username");
            PlayerPrefs.DeleteKey("password");
            PlayerPrefs.Save();
        }
          
        else
        {
            // SceneManager.LoadScene completes on a later frame, so the PlayerPrefs writes below
            // still run on this object.
            OnGotoScene(Global._G.LIST_GAME);

            PlayerPrefs.SetInt("saveLogin", saveLogin.isOn ? 1 : 0);
            PlayerPrefs.Save();

            // With the toggle off, only the toggle state is saved. Credentials and loginType from
            // an earlier session stay in PlayerPrefs.
            if(saveLogin.isOn)
            {
                // Saving one login type deletes the other type's keys, so PlayerPrefs holds
                // credentials for one method at a time. Quick login saves only its type.
                if (loginType == (int)LoginType.USER_PASS)
                {
                    PlayerPrefs.SetString("username", textLoginUsername.text);
                    PlayerPrefs.SetString("password", ProtectPassword(textLoginPassword.text));
                    PlayerPrefs.DeleteKey("userFBId");
                    PlayerPrefs.DeleteKey("fbAccessToken");
                }
                else if (loginType == (int)LoginType.FACEBOOK)
                {
                    PlayerPrefs.SetString("userFBId", userFBId);
                    PlayerPrefs.SetString("fbAccessToken", fbAccessToken);

                    PlayerPrefs.DeleteKey("username");
                    PlayerPrefs.DeleteKey("password");
                }

                PlayerPrefs.SetInt("loginType", loginType);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Turns a register result code into a message. On success (0), a popup's confirm button logs
    /// in at once with the name and password OnRegisterM stored in Global._G.user. Codes 1, 5, 7,
    /// 9, 25 and 28 have their own messages, and any other code is shown with its number.
    /// </summary>
    void onRegisterDone(int resultCode, JSONObject data)
    {
        string alert = "";

        if (resultCode == 0)
        {
            alert = "Bạn đã đăng ký thành công tài khoản " + Global._G.user.userName;

            // data["data"] holds the count of accounts registered on this device. "1" means the
            // first account and gets the first-account note; any other value is put into the text,
            // for example "3" for the third.
            if(data["data"].ToString() == "1")
            {
                alert += ". Bạn đã đăng ký tài khoản đầu tiên trên thiết bị này. Đây sẽ là tài khoản duy nhất bạn nhận được các chính sách khuyến mãi của "+ Global._G.gameName + " như thưởng đăng nhập hàng ngày.";
            }
            else
            {
                alert += ". Bạn đã đăng ký tài khoản thứ " + data["data"].ToString() + " trên thiết bị này. Tài khoản này sẽ không được nhận các chính sách khuyến mãi hàng ngày của "+ Global._G.gameName + ".";
            }
        }
        else if (resultCode == 1)
        {
            alert = "Đăng ký thất bại. Vui lòng kiểm tra thông tin và thử lại";
        }
        else if (resultCode == 5)
        {
            alert = "Tài khoản đã tồn tại, hãy đăng ký tài khoản khác";
        }
        else if (resultCode == 7)
        {
            alert = "Mật khẩu phải từ 4 đến 12 kí tự";
        }
        else if (resultCode == 9)
        {
            alert = "Mật khẩu không được trùng với tên đăng nhập";
        }
        else if (resultCode == 25)
        {
            alert = "Vượt quá số tài khoản được đăng ký trên một thiết bị";
        }
        else if (resultCode == 28)
        {
            alert = "Tên đăng nhập chỉ bao gồm 4 đến 25 kí tự chữ và số, không có kí tự đặc biệt";
        }
        else
        {
            alert = "Kết nối thất bại, Vui lòng thử lại (" + resultCode + ")";
        }

        if (resultCode == 0)
        {
            UIHelper.ShowPopup("Đăng ký", alert, "Đồng ý", delegate ()
            {
                loginRequest loginRequest = new loginRequest();
                // The chained assignments also fill the login fields. onLoginDone reads those
                // fields when it saves credentials for USER_PASS.
                loginRequest.username = textLoginUsername.text = Global._G.user.userName;
                loginRequest.password = textLoginPassword.text = Global._G.user.password;

                TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.USER_PASS);
                loginType = (int)LoginType.USER_PASS;
            }, "", null);
        }
        else
        {
            UIHelper.Toast(alert, -130);
        }
    }

    /// <summary>
    /// Shows a message for the forgot-password result code (0 success, 100 connection, 11, 20, 21,
    /// or any other code with its number) and then hides the forgot-password panel through OnClose.
    /// </summary>
    void onForgotPasswordDone(int status)
    {
        string mess = "";
        if (status == 0)
        {
            mess = "Gửi yêu cầu thành công, mật khẩu sẽ được gửi về sdt của bạn sau giây lát";
        }
        else if (status == 100)
        {
            mess = "Kết nối thất bại, vui lòng thử lại";
        }
        else if (status == 11)
        {
            mess = "Không tồn tại người sử dụng, Vui lòng thử lại";
        }
        else if (status == 20)
        {
            mess = "Không có số điện thoại, yêu cầu bị từ chối";
        }
        else if (status == 21)
        {
            mess = "Số điện thoại không đúng, vui lòng thử lại";
        }
        else
        {
            mess = "Đã có lỗi xảy ra, vui lòng thử lại (" + status + ")";
        }

        UIHelper.Toast(mess, -130);
        OnClose();
    }

    /// <summary>
    /// Both overloads detach the client delegates before loading, so that no queued network result
    /// is routed to this screen after it leaves.
    /// </summary>
    void OnGotoScene(int sceneIndex)
    {
        removeListener();
        SceneManager.LoadScene(sceneIndex);
    }
    void OnGotoScene(string _sceneName)
    {
        removeListener();
        SceneManager.LoadScene(_sceneName);
    }

#endregion Login Functions

    /// <summary>
    /// Moves the register panel down off screen over 1 s. When that move ends, the login panel is
    /// shown again with a one-second delay that ignores time scale, and its intro animation
    /// restarts at once.
    /// </summary>
    void OnBack()
    {
        iTween.MoveTo(registerGroup.gameObject, new Vector3(3, -11, 0), 1f);
        DOVirtual.DelayedCall(1f, () =>
        {
            loginGroup.Show("Start", "", "", null, "", null, true);
        }, true);

        loginGroup.gameObject.GetComponent<Animator>().Play("LoginAnimation");
    }

    /// <summary>
    /// Sends a user/password login from the panel fields after the forced-upgrade check. A null or
    /// empty username or password only shows a toast.
    /// </summary>
    public void OnLogin()
    {
        // NGưng khởi động game khi có phiên bản mới
        if (Global._G.forceDownload == true)
        {
            string title = "CẬP NHẬT";
            string content = "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
            string btn1 = "Từ chối";
            string btn2 = "Đồng ý";
            UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                Application.OpenURL(Global._G.downloadURL);
            }, "", null);
            return;
        }
        if (string.IsNullOrEmpty(textLoginUsername.text) || string.IsNullOrEmpty(textLoginPassword.text))
        {
			UIHelper.Toast("Bạn cần nhập tên đăng nhập, mật khẩu", -130);
        }
        else
        {
            loginRequest loginRequest = new loginRequest();
            loginRequest.username = textLoginUsername.text;
            loginRequest.password = textLoginPassword.text;

            TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.USER_PASS);
            // Set after the request is sent. This still comes before onLoginDone runs, because the
            // result is only handled from the queue in a later Update.
            loginType = (int)LoginType.USER_PASS;

            UIHelper.Loading(true);
            UIHelper.Toast("Đang đăng nhập", -130);
        }
    }

    /// <summary>
    /// Hides the login panel, slides the register panel to y = 0 over 1 s, and shows it at once: a
    /// zero-delay DOTween call that ignores time scale.
    /// </summary>
    void OnRegister()
    {
        loginGroup.gameObject.GetComponent<Animator>().Play("HideLogin");
        iTween.MoveTo(registerGroup.gameObject, new Vector3(3, 0, 0), 1f);
        DOVirtual.DelayedCall(0f, () =>
        {
            registerGroup.Show("Đăng ký", "", "", null, "", null, true);
        }, true);
    }

    void OnClose()
    {
        forgotPassword.Hide(null, false);
    }

    /// <summary>
    /// Checks the register form and sends it. Empty fields or passwords that do not match end in a
    /// toast. Otherwise the request is sent, after first fetching an API token if none is held yet.
    /// </summary>
    void OnRegisterM()
    {
        // NGưng khởi động game khi có phiên bản mới
        if (Global._G.forceDownload == true)
        {
            string title = "CẬP NHẬT";
            string content = "Đã có phiên bản mới của" + Global._G.gameName + ", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
            string btn1 = "Từ chối";
            string btn2 = "Đồng ý";
            UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                Application.OpenURL(Global._G.downloadURL);
            }, "", null);
            return;
        }
        
        string alert = "";
        // These are exact comparisons with empty text, so a field holding only spaces passes this
        // check and is left to the server.
        if (textRegUsername.text == "" || textRegPassword.text == "" || textRegRepassword.text == "")
        {
            alert = "Bạn cần nhập tên đăng nhập, mật khẩu và nhập lại mật khẩu";
        }
        else if (textRegPassword.text != textRegRepassword.text)
        {
            alert = "Mật khẩu và nhập lại mật khẩu phải giống nhau";
        }
        else
        {
            // The request parameters are captured by the token callback below, so the same table
            // is sent whether the token is already present or fetched first.
            System.Collections.Hashtable _params = new System.Collections.Hashtable();
            _params.Add("username", textRegUsername.text);
            _params.Add("password", textRegPassword.text);

            // The name and password are stored before the server answers. onRegisterDone later
            // reads them to log in automatically.
            Global._G.user.userName = textRegUsername.text;
            Global._G.user.password = textRegPassword.text;

            // The mobile number is optional and is sent only when the field is not empty.
            if (textRegMobile.text != "")
            {
                _params.Add("mobile", textRegMobile.text);
            }

            if (TemplateWarpClient._wc.apiToken == null)
            {
                System.Action<int> cb = delegate (int status)
                {
                    if (status == 0)
                    {
                        StartCoroutine(TemplateWarpClient._wc.register(_params));
                    }
                    else
                    {
                        UIHelper.Toast("Kết nối thất bại, vui lòng thử lại", -130);
                    }
                };

                StartCoroutine(TemplateWarpClient._wc.getAPIToken(cb));
            }
            else
            {
                StartCoroutine(TemplateWarpClient._wc.register(_params));
            }
        }

        // Only the local form checks set alert. Server results are reported separately by
        // onRegisterDone.
        if (alert != "")
        {
            UIHelper.Toast(alert, -130);
        }
    }

    /// <summary>
    /// Starts a quick login after the forced-upgrade check. It sets loginType so that a successful
    /// result saves QUICK_LOGIN as the type for AutoLogin.
    /// </summary>
    void QuickPlay()
    {
        // NGưng khởi động game khi có phiên bản mới
        if (Global._G.forceDownload == true)
        {
            string title = "CẬP NHẬT";
            string content = "Đã có phiên bản mới của" + Global._G.gameName+", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
            string btn1 = "Từ chối";
            string btn2 = "Đồng ý";
            UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                Application.OpenURL(Global._G.downloadURL);
            }, "", null);
            return;
        }

        loginRequest loginRequest = new loginRequest();
        
        TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.QUICK_LOGIN);
        loginType = (int)LoginType.QUICK_LOGIN;

        UIHelper.Loading(true);
        UIHelper.Toast("Đang đăng nhập", -130);
    }

    /// <summary>
    /// Hides the login panel, slides the forgot-password panel to y = 0 over 1 s, and shows it
    /// through a zero-delay call that ignores time scale.
    /// </summary>
    public void ForgotPassword()
    {
        loginGroup.gameObject.GetComponent<Animator>().Play("HideLogin");

        iTween.MoveTo(forgotPassword.gameObject, new Vector3(3, 0, 0), 1f);
        DOVirtual.DelayedCall(0f, () =>
        {
            forgotPassword.Show("Tìm lại mật khẩu", "", "", null, "", null, true);
        }, true);
    }

    /// <summary>
    /// Slides the panel up to y = 11 over 1.5 s. The login panel is shown after 1 s, so the two
    /// moves overlap for the last half second.
    /// </summary>
    public void HideForgotPassword()
    {
        iTween.MoveTo(forgotPassword.gameObject, new Vector3(3, 11, 0), 1.5f);
        DOVirtual.DelayedCall(1f, () =>
        {
            loginGroup.Show("Start", "", "", null, "", null, true);
        }, true);

        loginGroup.gameObject.GetComponent<Animator>().Play("LoginAnimation");
    }

    /// <summary>
    /// Blocks login while a forced upgrade is pending. Otherwise it initializes the Facebook SDK,
    /// with OnInitComplete continuing the flow, or goes straight to the permission dialog if the
    /// SDK is ready.
    /// </summary>
    void LoginFacebook()
    {
        // NGưng khởi động game khi có phiên bản mới
        if (Global._G.forceDownload == true)
        {
            string title = "CẬP NHẬT";
            string content = "Đã có phiên bản mới của" + Global._G.gameName+", bạn cần phải cập nhật phiên bản mới nhất để có thể tiếp tục chơi!";
            string btn1 = "Từ chối";
            string btn2 = "Đồng ý";
            UIHelper.ShowPopup(title, content, btn1, null, btn2, delegate () {
                Application.OpenURL(Global._G.downloadURL);
            }, "", null);
            return;
        }

        if (!FB.IsInitialized)
        {
            // Initialize the Facebook SDK
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            CallFBLogin();
        }
    }

    /// <summary>
    /// Runs after FB.Init. If the SDK already holds an access token, its user id and token string
    /// are sent to the server without showing a dialog. Otherwise the read-permission dialog is
    /// opened.
    /// </summary>
    void OnInitComplete()
    {
        LastResponse = "Success Response: OnInitComplete Called\n";
        string logMessage = string.Format("OnInitCompleteCalled IsLoggedIn='{0}' IsInitialized='{1}'",FB.IsLoggedIn,FB.IsInitialized);
        if (AccessToken.CurrentAccessToken != null)
        {
            UIHelper.Log(AccessToken.CurrentAccessToken.ToString(), false);

            UIHelper.Log("Send login with facebook to Server", false);
            UIHelper.Log(AccessToken.CurrentAccessToken.UserId, false);

            loginRequest loginRequest = new loginRequest();
            loginRequest.fbId = AccessToken.CurrentAccessToken.UserId;
            loginRequest.fbToken = AccessToken.CurrentAccessToken.TokenString;

            // Kept in fields so that onLoginDone can save them when the server accepts the login.
            userFBId = loginRequest.fbId;
            fbAccessToken = loginRequest.fbToken;

            TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.FACEBOOK);
            loginType = (int)LoginType.FACEBOOK;

            UIHelper.Loading(true);
            UIHelper.Toast("Đang đăng nhập", -130);
        }
        else
        {
            CallFBLogin();
        }

    }

    /// <summary>
    /// Handles the facebook log in result.
    /// </summary>
    /// <param name="result">Result.</param>
    protected void HandleResult(IResult result)
    {
        if (result == null)
        {
            LastResponse = "Null Response\n";
            return;
        }

        // If the dialog fails but an id and token were saved earlier, those are sent instead and
        // the method returns. That path shows no loading indicator. If nothing was saved, control
        // falls through to the IsLoggedIn check below.
        if (!string.IsNullOrEmpty(result.Error))
        {
            LastResponse = "Error Response:\n" + result.Error;
            loginRequest loginRequest = new loginRequest();
            loginRequest.fbId = PlayerPrefs.GetString("userFBId", "");
            loginRequest.fbToken = PlayerPrefs.GetString("fbAccessToken", "");

            if(loginRequest.fbId != "" && loginRequest.fbToken != "")
            {
                Debug.Log(loginRequest.fbId);
                userFBId = loginRequest.fbId;
                fbAccessToken = loginRequest.fbToken;

                
                TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.FACEBOOK);
                loginType = (int)LoginType.FACEBOOK;
                return;
            }
        }
        else if (result.Cancelled)
        {
            LastResponse = "Cancelled Response:\n" + result.RawResult;
        }
        else if (!string.IsNullOrEmpty(result.RawResult))
        {
            LastResponse = "Success Response:\n" + result.RawResult;
        }
        else
        {
            LastResponse = "Empty Response\n";
        }

        // Cancelled, empty and successful responses all end here. The server login is sent only if
        // the SDK reports a logged-in user; otherwise a retry toast is shown.
        if (FB.IsLoggedIn)
        {
            UIHelper.Log("Send login with facebook to Server", false);
            UIHelper.Log(AccessToken.CurrentAccessToken.UserId, false);

            loginRequest loginRequest = new loginRequest();
            loginRequest.fbId = AccessToken.CurrentAccessToken.UserId;
            loginRequest.fbToken = AccessToken.CurrentAccessToken.TokenString;

            userFBId = loginRequest.fbId;
            fbAccessToken = loginRequest.fbToken;

            TemplateWarpRequestBuilder.login(loginRequest, (int)LoginType.FACEBOOK);

            loginType = (int)LoginType.FACEBOOK;

            UIHelper.Loading(true);
            UIHelper.Toast("Đang đăng nhập", -130);
        }
        else
        {
            UIHelper.Toast("Không thể đăng nhập vào facebook, vui lòng thử lại!", -130);
        }
    }

    /// <summary>
    /// Asks for public_profile, email and user_friends read permissions. HandleResult receives the
    /// outcome.
    /// </summary>
    void CallFBLogin()
    {
        List<string> perms = new List<string>();
        perms.Add("public_profile");
        perms.Add("email");
        perms.Add("user_friends");
        FB.LogInWithReadPermissions(perms, HandleResult);
    }

    void OnHideUnity(bool isGameShown)
    {
        LastResponse = string.Format("Success Response: OnHideUnity Called {0}\n", isGameShown);
    }

    /// <summary>
    /// Checks the forgot-password form and sends it, fetching an API token first if none is held.
    /// The panel closes as soon as the request is started, before any answer arrives.
    /// </summary>
    void OnSend()
    {
        string alert = "";

        if (textAccount.text == "" || textMobile.text == "")
        {
            alert = "Bạn cần nhập số điện thoại và tên đăng nhập để lấy lại tài khoản";
        }
        else if(textMobile.text.Length < 9 || textMobile.text.Length > 12)
        {
            // Only the length of the mobile text is checked: 9 to 12 characters pass, so
            // "0912345678" (10) is accepted and an 8-character entry is rejected. Non-digit
            // characters are not checked here.
            alert = "Số điện thoại không hợp lệ";
        }
        else
        {
            System.Collections.Hashtable _params = new System.Collections.Hashtable();
            _params.Add("username", textAccount.text);
            _params.Add("mobile", textMobile.text);

            if (TemplateWarpClient._wc.apiToken == null)
            {
                System.Action<int> cb = delegate (int status)
                {
                    if (status == 0)
                    {
                        StartCoroutine(TemplateWarpClient._wc.forgotPassword(_params));
                    }
                    else
                    {
                        // This alert is assigned inside the token callback, after the method has
                        // returned. It is shown by the toast in the next line, not by the check at
                        // the end of the method.
                        alert = "Kết nối thất bại, vui lòng thử lại";
                        UIHelper.Toast(alert, -130);
                    }
                   
                };

                StartCoroutine(TemplateWarpClient._wc.getAPIToken(cb));
            }
            else
            {
                StartCoroutine(TemplateWarpClient._wc.forgotPassword(_params));
            }
            HideForgotPassword();
        }

        if (alert != "")
        {
            UIHelper.Toast(alert, -130);
        }
    }

    void getProviderCode()
    {
        string queryString = "";

        if (!string.IsNullOrEmpty(queryString))
        {
            string[] parameters = queryString.Split('&');

            foreach (string s in parameters)
            {
                string[] pair = s.Split('=');
                if (pair[0] == "pc")
                {
                    Global._G.providerCode = pair[1];
                }

                if (pair[0] == "ch")
                {
                    Global._G.refCode = pair[1];
                }

                if (pair[0] == "lt" && !string.IsNullOrEmpty(pair[1]))
                {
                    PlayerPrefs.SetInt("loginType", int.Parse(pair[1]));
                    PlayerPrefs.Save();
                }

                if (pair[0] == "un")
                {
                    int savedLoginType = PlayerPrefs.GetInt("loginType", 0);

                    if(savedLoginType == (int)LoginType.USER_PASS)
                    {
                        PlayerPrefs.SetString("username", pair[1]);
                    }else if(savedLoginType == (int)LoginType.FACEBOOK)
                    {
                        PlayerPrefs.SetString("userFBId", pair[1]);
                    }
                    PlayerPrefs.Save();
                }

                if (pair[0] == "pw")
                {

                    int savedLoginType = PlayerPrefs.GetInt("loginType", 0);

                    if (savedLoginType == (int)LoginType.USER_PASS)
                    {
                        PlayerPrefs.SetString("password", ProtectPassword(pair[1]));
                    }
                    else if (savedLoginType == (int)LoginType.FACEBOOK)
                    {
                        PlayerPrefs.SetString("fbAccessToken", pair[1]);
                    }
                    PlayerPrefs.Save();
                }

                if(pair[0] == "aufb" && pair[1] == "true")
                {
                    LoginFacebook();
                }
            }
        }
    }

    // The saved password is kept AES-encrypted under a key drawn from this device's id, never as plain text.
    static string ProtectPassword(string password)
    {
        using (Aes aes = Aes.Create())
        {
            // SHA-256 gives a 32-byte key, so this is AES-256. Aes.Create generates a new random
            // IV for each call, so the same password produces different stored text each time.
            aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
            byte[] plain = Encoding.UTF8.GetBytes(password);
            // The stored form is the base64 IV followed by the base64 ciphertext. A 16-byte IV
            // always encodes to 24 characters, which is the split point UnprotectPassword uses.
            // Example: "abcd" is 4 bytes, pads to one 16-byte block under the default padding, and
            // gives 24 more characters, 48 in total.
            return Convert.ToBase64String(aes.IV) + Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    // A password an earlier version saved as plain text does not decrypt and is read as it is.
    static string UnprotectPassword(string saved)
    {
        try
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(SystemInfo.deviceUniqueIdentifier));
                // The first 24 characters are decoded as the IV and the remainder as the
                // ciphertext, matching the layout ProtectPassword writes. The key is derived the
                // same way, so it only matches on the same device.
                aes.IV = Convert.FromBase64String(saved.Substring(0, 24));
                byte[] cipher = Convert.FromBase64String(saved.Substring(24));
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
            }
        }
        catch (Exception)
        {
            // Any failure returns the input unchanged. This includes a string shorter than 24
            // characters (for example an empty one), invalid base64, or padding that does not
            // check out.
            return saved;
        }
    }
}
