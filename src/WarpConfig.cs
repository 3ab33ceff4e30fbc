/*
 * Holds static connection settings, the HTTP endpoint paths and fixed lookup tables for game
 * titles and achievement labels. HttpURL builds its full addresses by joining
 * WarpConfig.httpRequest with a path. The other classes are read-only maps keyed by game code or
 * by number, used to show labels.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarpConfig
{
    /// <summary>
    /// Static fields initialize in the order they are written, so httpRequestServer, prod_server
    /// and prod_port have to stay above the fields copied from them. If they were moved below,
    /// those fields would take null or 0.
    /// </summary>
    static WarpConfig _warpConfig;
    static string httpRequestServer = "https://game.example/api/game/";
    static string prod_server = "game.example";
    static int prod_port = 8888;

    // Server dùng để kết nối chính 
    public static string warp_host = prod_server;

        // Server dùng xử lý http: validate, map game, etc...
    public static string warp_client = "http://game.example:8081";
    public static int warp_port = prod_port;

    // Server dùng để lookup nhà phát hành
    public static string lookup_host = "game.example";
    public static int lookup_port = prod_port;

    public static string WarpClient;

    /// <summary>
    /// Changing httpRequest at runtime does not affect HttpURL once it has been initialized,
    /// because its strings were joined from the value read at that time.
    /// </summary>
    public static string httpRequest = httpRequestServer;

    // variable warp attribute

    public static int session_id = 0;
    public static int keepAliveInterval = 6;  // seconds
    public static bool trace = false;
    public static int pendingKeepAliveIntervalsLimit = 2;  // how many keepaliveintervals can be exceeded
    public static int recoveryInterval = 15;  // The amount of time in seconds a player has to recover the connection to the warp server until they are disconnected.
	
}

public class InitializeAPI
{
    public static string api_key = "YOUR_API_KEY";
    public static string api_secret = "YOUR_API_SECRET";
}

public class HttpURL
{
    /// <summary>
    /// Each address is the shared base plus a path, so if the base did not end in a slash the path
    /// would be joined to its last segment.
    /// </summary>
    public static string API_INITIALIZE = WarpConfig.httpRequest + "initialize";
    public static string FORGOT_PASSWORD = WarpConfig.httpRequest + "auth/forgot_password";
    public static string REGISTER = WarpConfig.httpRequest + "auth/register";
    public static string VERSION_CONFIGURE = WarpConfig.httpRequest + "version_cfg";
    public static string INIT_TRANSACTION = WarpConfig.httpRequest + "payment/initialize";
    public static string COMPLETE_TRANSACTION = WarpConfig.httpRequest + "payment/complete";
    public static string PROVIDER_BY_PACKAGE = WarpConfig.httpRequest + "cfg_by_key";
    public static string DEALER_CONFIG = WarpConfig.httpRequest + "dealer_cfg";
}

public class HttpRequestTypes
{
    public static string FORGOT_PASSWORD_TOKEN = "YOUR_FORGOT_PASSWORD_TOKEN";
    public static string REGISTER_TOKEN = "YOUR_REGISTER_TOKEN";
}

public class GameName
{
    /// <summary>
    /// Maps internal game codes to the titles shown to players; a code that is not listed makes the
    /// indexer throw KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string> gameDictionary = new Dictionary<string, string>
    {
        {"TLMNDL", "TIẾN LÊN"},
        {"TLMNDL_SOLO", "TIẾN LÊN SOLO"},
        {"SAM", "SÂM"},
        {"SAM_SOLO", "SÂM SOLO"},
        {"PHOM", "PHỎM"},
        {"PHOM_SOLO", "PHỎM SOLO"},
        {"BACAY", "BA CÂY"},
        {"BACAY_GA", "BA CÂY GÀ"},
        {"LIENG", "LIÊNG"},
        {"MAUBINH", "MẬU BINH"},
        {"XOCDIA", "XÓC ĐĨA"},
        {"BAUCUA", "BẦU CUA"},
        {"SLOT", "SLOT"}
    };
}

public class listAchievementType
{
    /// <summary>
    /// Indexed by rank number from 0 to 5; an index outside that range throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static string[] typeDic = new string[] { "Chưa xếp hạng", "Lính mới", "Nghiệp dư", "Chuyên nghiệp", "Cao thủ", "Đại cao thủ" };
}

public class listAchievementName
{
    /// <summary>
    /// Keys run from 0 to 16 with no gaps and label the achievement counters by their number.
    /// </summary>
    public static Dictionary<int, string> achiDic = new Dictionary<int, string> {
        {0,"số trận thắng"},
        {1,"số trận thua"},
        {2,"số trận hòa"},
        {3,"số trận tham gia"},
        {4,"Chặt 2"},
        {5,"Ăn gà"},
        {6,"Số thắng liêng"},
        {7,"Sập làng"},
        {8,"Ù K"},
        {9,"Thắng báo sâm"},
        {10,"Cướp chương"},
        {11,"Tới trắng"},
        {12,"Đút 3 bích"},
        {13,"Thắng 10 Át cụ"},
        {14,"Thắng sáp" },
        {15,"Sám chi cuối"},
        {16,"Ù tròn"}

    };
}
