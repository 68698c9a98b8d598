// Stand-in for the PlayFab title on the server (not a PlayFab SDK type): the one in-memory title
// that PlayFabClientAPI answers from, with the hooks through which the start and the tests set it
// up (catalogue, coupons, balances, accounts) and read it back. All of it is cleared on
// UnityEngine.EngineHost.Resetting.
using System;
using System.Collections.Generic;
using PlayFab.ClientModels;

namespace PlayFab
{
    public static class PlayFabTitle
    {
        public class Account
        {
            public string PlayFabId;
            public string Username;
            public string Password;
            public string Email;
            public string DisplayName;
            public string GoogleId;
            public string FacebookId;
            public DateTime Created;
            public DateTime? LastLogin;
            public readonly Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
            public readonly Dictionary<string, int> Currencies = new Dictionary<string, int> { { "GC", 0 }, { "SC", 0 } };
            public readonly List<ItemInstance> Inventory = new List<ItemInstance>();
            public readonly List<string> Friends = new List<string>();
            public readonly Dictionary<string, string> GenericIds = new Dictionary<string, string>();
        }

        public static string TitleId;
        public static readonly List<Account> Accounts = new List<Account>();
        public static readonly List<CatalogItem> Catalog = new List<CatalogItem>();
        public static readonly Dictionary<string, string> TitleData = new Dictionary<string, string>();
        // Coupon code -> item ids it grants; a redeemed code moves to usedCoupons.
        static readonly Dictionary<string, string[]> coupons = new Dictionary<string, string[]>();
        static readonly HashSet<string> usedCoupons = new HashSet<string>();
        static readonly Dictionary<string, string> facebookTokens = new Dictionary<string, string>();
        static long nextId;

        /// <summary>The account of the last successful login (or registration); null before.</summary>
        public static Account Current { get; internal set; }

        static PlayFabTitle()
        {
            UnityEngine.EngineHost.Resetting += Reset;
        }

        public static void Reset()
        {
            TitleId = null;
            Accounts.Clear();
            Catalog.Clear();
            TitleData.Clear();
            coupons.Clear();
            usedCoupons.Clear();
            facebookTokens.Clear();
            nextId = 0;
            Current = null;
            Internal.PlayFabHttp.Clear();
        }

        /// <summary>Creates a username/password account, as RegisterPlayFabUser does (no login).</summary>
        public static Account CreateAccount(string username, string password)
        {
            Account a = NewAccount();
            a.Username = username;
            a.Password = password;
            return a;
        }

        public static Account Find(string playFabId)
        {
            return Accounts.Find(a => a.PlayFabId == playFabId);
        }

        public static Account FindByUsername(string username)
        {
            return Accounts.Find(a => a.Username != null && string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        public static Account FindByDisplayName(string displayName)
        {
            return Accounts.Find(a => a.DisplayName != null && string.Equals(a.DisplayName, displayName, StringComparison.OrdinalIgnoreCase));
        }

        public static void AddCatalogItem(CatalogItem item)
        {
            Catalog.Add(item);
        }

        public static void AddCoupon(string code, params string[] itemIds)
        {
            coupons[code] = itemIds;
            usedCoupons.Remove(code);
        }

        public static bool IsCouponUsed(string code)
        {
            return usedCoupons.Contains(code);
        }

        public static void SetBalance(string playFabId, string currency, int amount)
        {
            Find(playFabId).Currencies[currency] = amount;
        }

        public static int GetBalance(string playFabId, string currency)
        {
            return Find(playFabId).Currencies[currency];
        }

        /// <summary>Maps a Facebook access token to the Facebook user id it stands for; a token
        /// not mapped here stands for itself.</summary>
        public static void SetFacebookToken(string accessToken, string facebookId)
        {
            facebookTokens[accessToken] = facebookId;
        }

        internal static string FacebookIdOf(string accessToken)
        {
            string id;
            return facebookTokens.TryGetValue(accessToken, out id) ? id : accessToken;
        }

        internal static Account NewAccount()
        {
            Account a = new Account();
            a.PlayFabId = NewId();
            a.Created = DateTime.UtcNow;
            Accounts.Add(a);
            return a;
        }

        internal static string NewId()
        {
            nextId++;
            return (0x5E1A000000000000L + nextId).ToString("X16");
        }

        internal static CatalogItem FindCatalogItem(string itemId, string catalogVersion)
        {
            return Catalog.Find(c => c.ItemId == itemId && (catalogVersion == null || c.CatalogVersion == catalogVersion));
        }

        /// <summary>Takes the coupon if it is known and unused; returns its item ids, or null.</summary>
        internal static string[] TakeCoupon(string code, out PlayFabErrorCode error)
        {
            string[] items;
            error = PlayFabErrorCode.Success;
            if (code == null || !coupons.TryGetValue(code, out items))
            {
                error = PlayFabErrorCode.CouponCodeNotFound;
                return null;
            }
            if (!usedCoupons.Add(code))
            {
                error = PlayFabErrorCode.CouponAlreadyRedeemed;
                return null;
            }
            return items;
        }
    }
}
