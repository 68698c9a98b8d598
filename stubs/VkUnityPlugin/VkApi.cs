// Stand-in for the VK plug-in's API object (com.calroRix.VkUnityPlugin.VkApi, VKUser, Error): one
// local user who logs in when asked; API methods answer from that user's data, in VK's JSON shape.
using System;
using System.Collections.Generic;
using System.Linq;
using com.calroRix.VkUnityPlugin.MiniJSON;
using UnityEngine;

namespace com.calroRix.VkUnityPlugin
{
    public class VkApi : MonoBehaviour
    {
        static VkApi s_Instance;

        // Host/test hooks (not in the real plug-in): the local user, their friends, and which of
        // those friends already play the game.
        public static VKUser LocalUser;
        public static List<VKUser> LocalFriends = new List<VKUser>();
        public static List<long> FriendsInGame = new List<long>();

        public event Action LoggedIn;
        public bool IsUserLoggedIn { get; private set; }

        static VkApi()
        {
            Clear();
            EngineHost.Resetting += Clear;
        }

        static void Clear()
        {
            s_Instance = null;
            LocalUser = new VKUser { id = 1, first_name = "Local", last_name = "Player", photo_200 = "https://vk.com/images/camera_200.png" };
            LocalFriends = new List<VKUser>();
            FriendsInGame = new List<long>();
        }

        // The plug-in's object: made on first use when the scene holds none, and kept across scenes.
        public static VkApi VkApiInstance
        {
            get
            {
                if (s_Instance == null)
                    new GameObject("VkApi").AddComponent<VkApi>();
                return s_Instance;
            }
        }

        void Awake()
        {
            s_Instance = this;
            DontDestroyOnLoad(gameObject);
            if (GetComponent<Downloader>() == null)
                gameObject.AddComponent<Downloader>();
            if (GetComponent<GlobalErrorHandler>() == null)
                gameObject.AddComponent<GlobalErrorHandler>();
        }

        public void Login()
        {
            IsUserLoggedIn = true;
            if (LoggedIn != null)
                LoggedIn();
        }

        public void Logout()
        {
            IsUserLoggedIn = false;
        }

        // Answers at once through request.CallBackFunction, with response or error filled.
        public void Call(VKRequest request)
        {
            request.attempt++;
            request.response = null;
            request.error = null;
            if (!IsUserLoggedIn)
                request.error = new Error { error_code = 5, error_msg = "User authorization failed: no access_token passed." };
            else
                Answer(request);
            if (request.CallBackFunction != null)
                request.CallBackFunction(request);
        }

        static void Answer(VKRequest request)
        {
            string url = request.url ?? string.Empty;
            int q = url.IndexOf('?');
            string method = q < 0 ? url : url.Substring(0, q);
            Dictionary<string, string> args = new Dictionary<string, string>();
            if (q >= 0)
            {
                foreach (string pair in url.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    if (eq > 0)
                        args[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
                }
            }
            object response;
            if (method == "users.get")
            {
                string ids;
                List<VKUser> users = new List<VKUser>();
                if (args.TryGetValue("user_ids", out ids))
                {
                    // Only the local user and their friends can be found, so other ids are
                    // dropped, whereas VK answers for any existing user.
                    List<VKUser> known = LocalFriends.Concat(new[] { LocalUser }).ToList();
                    foreach (string id in ids.Split(','))
                        users.AddRange(known.Where(u => u.id.ToString() == id.Trim()).Take(1));
                }
                else
                {
                    users.Add(LocalUser);
                }
                // Each user object here always carries photo_200, whereas VK adds it only when the
                // fields argument asks for it.
                response = users.Select(u => (object)u.ToDictionary()).ToList();
            }
            else if (method == "apps.getFriendsList" || method == "friends.get")
            {
                string type;
                bool playing = args.TryGetValue("type", out type) && type == "request";
                IEnumerable<VKUser> friends = method == "friends.get" ? LocalFriends
                    : LocalFriends.Where(f => FriendsInGame.Contains(f.id) == playing);
                string count;
                int limit;
                if (args.TryGetValue("count", out count) && int.TryParse(count, out limit))
                    friends = friends.Take(limit);
                string extended;
                bool full = args.TryGetValue("extended", out extended) && extended == "1" || args.ContainsKey("fields");
                List<object> items = friends.Select(f => full ? (object)f.ToDictionary() : f.id).ToList();
                // count here is the number of items returned after the count limit, whereas VK's
                // count is the total number of friends.
                response = new Dictionary<string, object> { { "count", (long)items.Count }, { "items", items } };
            }
            else
            {
                // Any method besides these three gets error 3 here, though VK itself serves many
                // more.
                request.error = new Error { error_code = 3, error_msg = "Unknown method passed" };
                return;
            }
            request.response = Json.Serialize(new Dictionary<string, object> { { "response", response } });
        }
    }

    [Serializable]
    public class VKUser
    {
        public long id;
        public string first_name;
        public string last_name;
        public string photo_200;

        // Reads a user object of an API answer (as given by MiniJSON.Json.Deserialize).
        public static VKUser Deserialize(object user)
        {
            Dictionary<string, object> d = (Dictionary<string, object>)user;
            object value;
            VKUser result = new VKUser();
            if (d.TryGetValue("id", out value))
                result.id = Convert.ToInt64(value);
            if (d.TryGetValue("first_name", out value))
                result.first_name = (string)value;
            if (d.TryGetValue("last_name", out value))
                result.last_name = (string)value;
            if (d.TryGetValue("photo_200", out value))
                result.photo_200 = (string)value;
            return result;
        }

        internal Dictionary<string, object> ToDictionary()
        {
            return new Dictionary<string, object>
            {
                { "id", id },
                { "first_name", first_name },
                { "last_name", last_name },
                { "photo_200", photo_200 },
            };
        }
    }

    [Serializable]
    public class Error
    {
        public int error_code;
        public string error_msg;
    }
}
