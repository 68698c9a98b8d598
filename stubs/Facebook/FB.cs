// Stand-in for the Facebook Unity SDK (Facebook.Unity): one local user who logs in when asked;
// Graph calls answer from that user's data; nothing goes over the network.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE,
    }

    // Not in the real SDK: the one Facebook user of this stand-in, filled by the host or a test.
    public class FBLocalUser
    {
        public string Id;
        public string Name;
        public string PictureUrl;
        public List<FBLocalUser> Friends = new List<FBLocalUser>();

        public FBLocalUser(string id, string name)
        {
            Id = id;
            Name = name;
            PictureUrl = "https://graph.facebook.com/" + id + "/picture";
        }
    }

    public static class FB
    {
        // Host/test hook: whose account logs in.
        public static FBLocalUser LocalUser;
        // Host/test hook: every Graph query asked, in order.
        public static readonly List<string> Queries = new List<string>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        static FB()
        {
            Clear();
            EngineHost.Resetting += Clear;
        }

        static void Clear()
        {
            LocalUser = new FBLocalUser("100000000000001", "Local Player");
            Queries.Clear();
            IsInitialized = false;
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Unlike the real SDK, which loads its platform layer before calling back, this stub marks
        /// itself initialised and calls onInitComplete at once; onHideUnity and authResponse are
        /// ignored.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        /// <summary>
        /// The real call logs an app-activation event to Facebook; this stub only writes a line to
        /// the Unity console.
        /// </summary>
        public static void ActivateApp()
        {
            Debug.Log("FB.ActivateApp");
        }

        /// <summary>
        /// Once Init has run, no login dialog shows, so the user can never cancel or decline: every
        /// permission asked for is granted, whereas the real SDK grants only what the user accepts.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Dictionary<string, object> answer = new Dictionary<string, object>();
            string error = null;
            if (!IsInitialized)
            {
                error = "FB.Init() has not been called";
            }
            else
            {
                List<string> granted = permissions == null ? new List<string>() : permissions.ToList();
                AccessToken.CurrentAccessToken = new AccessToken("local-token-" + LocalUser.Id, LocalUser.Id, granted);
                answer["user_id"] = LocalUser.Id;
                answer["access_token"] = AccessToken.CurrentAccessToken.TokenString;
                answer["granted_permissions"] = string.Join(",", granted);
            }
            if (callback != null)
                callback(new Result(answer, error));
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// The real call sends an HTTP request to the Graph API; here method and formData are
        /// ignored, so a POST or DELETE is answered as a read of the local data.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Queries.Add(query);
            Dictionary<string, object> answer = null;
            string error;
            if (!IsLoggedIn)
                error = "An active access token must be used to query information about the current user.";
            else
                answer = Graph(query, out error);
            if (callback != null)
                callback(new Result(answer, error));
        }

        // Answers a Graph path ("me", "me/friends", "me/picture", "<id>") with fields from the local user's data.
        static Dictionary<string, object> Graph(string query, out string error)
        {
            error = null;
            string path = query.Trim('/');
            string fieldList = "id,name";
            int q = path.IndexOf('?');
            if (q >= 0)
            {
                foreach (string pair in path.Substring(q + 1).Split('&'))
                {
                    if (pair.StartsWith("fields="))
                        fieldList = Uri.UnescapeDataString(pair.Substring(7));
                }
                path = path.Substring(0, q).Trim('/');
            }
            string[] parts = path.Split('/');
            FBLocalUser user = parts[0] == "me" ? LocalUser : LocalUser.Friends.FirstOrDefault(f => f.Id == parts[0]);
            if (user == null || parts.Length > 2)
            {
                error = "Unsupported get request: " + query;
                return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error }, { "code", 100L } } } };
            }
            if (parts.Length == 1)
                return Fields(user, fieldList);
            if (parts[1] == "picture")
                return new Dictionary<string, object> { { "data", Picture(user) } };
            if (parts[1] == "friends")
            {
                List<object> data = user.Friends.Select(f => (object)Fields(f, fieldList)).ToList();
                return new Dictionary<string, object>
                {
                    { "data", data },
                    { "summary", new Dictionary<string, object> { { "total_count", (long)data.Count } } },
                };
            }
            error = "Unsupported get request: " + query;
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", error }, { "code", 100L } } } };
        }

        static Dictionary<string, object> Fields(FBLocalUser user, string fieldList)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            foreach (string raw in fieldList.Split(','))
            {
                string field = raw.Trim();
                int dot = field.IndexOf('.');
                // Field modifiers after the dot, such as a picture size, are dropped and unknown
                // fields are silently left out, whereas the Graph API honours modifiers and
                // answers an unknown field with an error.
                if (dot >= 0)
                    field = field.Substring(0, dot);
                if (field == "id")
                    result["id"] = user.Id;
                else if (field == "name")
                    result["name"] = user.Name;
                else if (field == "picture")
                    result["picture"] = new Dictionary<string, object> { { "data", Picture(user) } };
            }
            return result;
        }

        static Dictionary<string, object> Picture(FBLocalUser user)
        {
            return new Dictionary<string, object> { { "url", user.PictureUrl }, { "is_silhouette", false } };
        }

        public static class Mobile
        {
            // Host/test hook: every invite link sent.
            public static readonly List<Uri> Invites = new List<Uri>();

            static Mobile()
            {
                EngineHost.Resetting += Invites.Clear;
            }

            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                Invites.Add(appLinkUrl);
                Dictionary<string, object> answer = new Dictionary<string, object> { { "didComplete", true } };
                if (callback != null)
                    callback(new AppInviteResult(answer, IsLoggedIn ? null : "Not logged in"));
            }
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions;
        }
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppInviteResult : IResult
    {
    }

    internal class Result : ILoginResult, IGraphResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public AccessToken AccessToken { get; private set; }

        public Result(Dictionary<string, object> answer, string error)
        {
            Error = error;
            ResultDictionary = answer;
            RawResult = answer == null ? null : System.Text.Json.JsonSerializer.Serialize(answer);
            AccessToken = AccessToken.CurrentAccessToken;
        }
    }

    public class AppInviteResult : IAppInviteResult
    {
        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }

        internal AppInviteResult(Dictionary<string, object> answer, string error)
        {
            Error = error;
            ResultDictionary = answer;
            RawResult = System.Text.Json.JsonSerializer.Serialize(answer);
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
        {
            object found;
            if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
            {
                value = (T)found;
                return true;
            }
            value = default(T);
            return false;
        }
    }
}
