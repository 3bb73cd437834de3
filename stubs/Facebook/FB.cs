// Stand-in for the Facebook SDK for Unity (Facebook.Unity), as this game calls it: signs in the machine's user.
using System;
using System.Collections.Generic;
using System.Text;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, POST, DELETE }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }

    public sealed class FacebookResult : ILoginResult, IGraphResult
    {
        public FacebookResult(string error, IDictionary<string, object> values) { Error = error; ResultDictionary = values ?? new Dictionary<string, object>(); }
        public string Error { get; }
        public IDictionary<string, object> ResultDictionary { get; }
    }

    public static class FB
    {
        static readonly object gate = new object();
        static bool loggedIn;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { lock (gate) return loggedIn; } }

        // The machine's user as a Facebook account: name from Environment.UserName, numeric id derived from it.
        public static string UserName { get { string n = Environment.UserName; return string.IsNullOrEmpty(n) ? "player" : n; } }
        public static string UserId
        {
            get
            {
                ulong h = 14695981039346656037UL;
                foreach (byte b in Encoding.UTF8.GetBytes(UserName)) { h ^= b; h *= 1099511628211UL; }
                return (100000000000000UL + h % 900000000000000UL).ToString();
            }
        }

        /// <summary>
        /// Marks the SDK ready and calls onInitComplete at once, ignoring the other arguments; the
        /// real SDK initializes asynchronously.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Signs in at once with no dialog and ignores permissions; the result holds only user_id
        /// and no access token, unlike the SDK's login result.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            lock (gate) loggedIn = true;
            callback?.Invoke(new FacebookResult(null, new Dictionary<string, object> { ["user_id"] = UserId }));
        }

        public static void LogOut() { lock (gate) loggedIn = false; }

        // Answers the one graph query the game makes (/me with fields) for the signed-in user; an error when signed out.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            if (callback == null) return;
            string path = (query ?? string.Empty).Split('?')[0].Trim('/');
            if (path != "me") { callback(new FacebookResult("Stand-in answers only the /me query", null)); return; }
            if (!IsLoggedIn) { callback(new FacebookResult("Not logged in: no access token", null)); return; }
            callback(new FacebookResult(null, new Dictionary<string, object>
            {
                ["id"] = UserId, ["name"] = UserName, ["first_name"] = UserName, ["last_name"] = string.Empty
            }));
        }
    }
}
