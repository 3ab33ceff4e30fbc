// Stand-in for the Facebook SDK for Unity (Facebook.Unity), used by login.cs for Facebook sign-in.
// There is no Facebook here: Init succeeds at once, and LogInWithReadPermissions logs in as the identity
// named by the environment variables FB_USER_ID and FB_TOKEN, or answers "cancelled" when they are not set.
// Callbacks run synchronously, inside the call that asked for them.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }
        public string TokenString { get; private set; }
        public DateTime ExpirationTime { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            ExpirationTime = expirationTime;
            Permissions = permissions;
        }

        public override string ToString()
        {
            return "AccessToken(UserId=" + UserId + ", ExpirationTime=" + ExpirationTime.ToString("u") + ", Permissions="
                + string.Join(",", Permissions ?? new string[0]) + ")";
        }
    }

    class LoginResult : ILoginResult
    {
        public string Error { get; set; }
        public bool Cancelled { get; set; }
        public string RawResult { get; set; }
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// onHideUnity and authResponse are ignored in this stub; in the Facebook SDK, onHideUnity
        /// is called when Facebook's UI hides or shows the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// This stub does nothing here; in the Facebook SDK, ActivateApp logs an app activation
        /// event for Facebook's analytics.
        /// </summary>
        public static void ActivateApp()
        {
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string userId = Environment.GetEnvironmentVariable("FB_USER_ID");
            string token = Environment.GetEnvironmentVariable("FB_TOKEN");
            LoginResult result = new LoginResult();
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(token))
            {
                AccessToken.CurrentAccessToken = null;
                result.Cancelled = true;
                result.RawResult = "{\"cancelled\":true}";
            }
            else
            {
                // Every requested permission is granted in this stub; in the Facebook SDK, the
                // user may decline some.
                List<string> granted = permissions == null ? new List<string>() : new List<string>(permissions);
                AccessToken token1 = new AccessToken(token, userId, DateTime.UtcNow.AddDays(60), granted);
                AccessToken.CurrentAccessToken = token1;
                JSONObject raw = new JSONObject(JSONObject.Type.OBJECT);
                raw.AddField("user_id", userId);
                raw.AddField("access_token", token);
                raw.AddField("granted_permissions", string.Join(",", granted));
                result.RawResult = raw.Print();
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}
