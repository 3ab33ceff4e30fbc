/*
 * Holds client-wide session state in one shared instance reached through the lazily created _G
 * property: device and platform details, app and version flags, UI colours and font sizes, the
 * signed-in user, the current room and lobby, login-reward data and headline lists. Other code
 * reads and writes these public fields directly, so any value set here is visible everywhere.
 * deviceId stays empty until GetDeviceId is called.
 */
using System.Collections.Generic;
using System.Security.Cryptography;

using UnityEngine;


public class Global
{
    public int osType = 2; // iphone, android, mobile
    public int GAME_MODE;
    public bool IS_ACHIEVEMENT = false;
    static Global _global;
    public string packagename;
    public string deviceId = string.Empty;
    public string model = SystemInfo.deviceModel;
    public string platform = "Android";
    public string osVersion = SystemInfo.operatingSystem;
    public string refCode = string.Empty;
    public string hotline = "N/A";
    public string clientVersion = "1.0.8";
    public bool forceDownload = false;
    public bool underReview = true;
    public string providerCode = "YOUR_PROVIDER_CODE";
    public string APPFBID = "YOUR_FACEBOOK_APP_ID";
    public string fanpage = "https://www.facebook.com/ExampleFanpage";
    public string downloadURL = string.Empty;
    public string latest_version = string.Empty;
    public string location = "US";
    /// <summary>
    /// Colours are RGB triples of channel values from 0 to 1, so a value out of 255 is divided by
    /// 255.0, as mainTextColor does for its three channels.
    /// </summary>
    public double[] backgroundColor = new double[] { 1, 1, 1 };
    public double[] accentColor = new double[] { 1, 1, 1 };
    public double[] warningColor = new double[] { 1, 1, 1 };
    public double[] accentHighlightColor = new double[] { 1, 1, 1 };
    public double[] menuColor = new double[] { 1, 1, 1 };
    public double[] mainTextColor = new double[] { 236.0 / 255.0, 215.0 / 255.0, 142.0 / 255.0 };
    public double[] labelColor = new double[] { 0, 0, 0 };
    public double[] textFieldLabelColor = new double[] { 0, 0, 0 };

    public int normalTextFieldFontSize = 26;
    public int smallFontSize = 23;
    public int normalFontSize = 26;
    public int largeFontSize = 28;
    public string gameName = " King 69 ";
    /// <summary>
    /// Instance field initializers, including these two reads of textContent and the SystemInfo
    /// reads above, run when the first access to _G constructs the instance, not when the program
    /// starts.
    /// </summary>
    public string goldName = textContent.winName;
    public string chipName = textContent.chipName;

    public UserData user = new UserData();

    public Room currentRoom;
    public bool goChosser = false;


    /// <summary>
    /// Static, so unlike the other settings it is shared without going through _G and is set before
    /// any instance exists.
    /// </summary>
    public static bool DEVELOPMENT_MODE = true;

    public bool isDisplayOnce = false; // hien thi mot lan cho top event dang chay

    public RootGame rootGame;
    public RootRoom rootRoom;
    public RootLobby listLobby { get; set; }

    public int gameId = 0;

    public int lobbyId = 0;
    public string lobbyName = "";

    public ConsecutiveDaysLogin consecutive_days_login;

    public DaysLogin days_login;

    /// <summary>
    /// Starts as an empty list, unlike systemHeadline and piorityHeadline, which stay null until
    /// something assigns them.
    /// </summary>
    public List<Lobby> subListLobby = new List<Lobby>();

    public int currentSystemMessage = 0;
    public List<SystemMessage> systemHeadline;
    public List<SystemMessage> piorityHeadline;
    public bool firstLogin = true;
    public string AppsFlyerKey;

    public string lobbiesOrder = null;

    public string list_game = "List_game_Portable";
    public string login = "Main_2";

    public int LIST_GAME = 1;

    public int timeLogin;

    /// <summary>
    /// Creates the instance on first read and returns the same one afterwards. The null check has
    /// no locking, so it relies on being first reached from a single thread.
    /// </summary>
    public static Global _G
    {
        get
        {
            if (_global == null)
            {
                _global = new Global();
            }

            return _global;
        }
    }

    /// <summary>
    /// Copies Unity's device identifier into deviceId; until this runs, deviceId is the empty
    /// string.
    /// </summary>
    public void GetDeviceId()
    {
        deviceId = SystemInfo.deviceUniqueIdentifier;
    }
}
