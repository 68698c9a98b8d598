// Stand-in for the PlayFab SDK's PlayFabClientAPI: the calls the game makes, answered from the
// in-memory title (PlayFabTitle). The title's state changes at the call; the result or error
// callback runs on a later frame (see PlayFab.Internal.PlayFabHttp). Every call but the logins and
// RegisterPlayFabUser needs a logged-in account (the one of the last login).
using System;
using System.Collections.Generic;

namespace PlayFab
{
    // Inside the namespace, so that PlayFab's FriendInfo wins over Photon's global one.
    using PlayFab.ClientModels;
    using PlayFab.Internal;
    using Account = PlayFab.PlayFabTitle.Account;

    public static class PlayFabClientAPI
    {
        class Refused : Exception
        {
            public readonly PlayFabErrorCode Code;

            public Refused(PlayFabErrorCode code, string message) : base(message)
            {
                Code = code;
            }
        }

        static void Call<T>(string api, Action<T> resultCallback, Action<PlayFabError> errorCallback, object customData, Func<T> work)
        {
            T result = default(T);
            PlayFabError error = null;
            try
            {
                result = work();
            }
            catch (Refused r)
            {
                error = new PlayFabError { ApiEndpoint = "/Client/" + api, HttpCode = 400, HttpStatus = "BadRequest", Error = r.Code, ErrorMessage = r.Message, CustomData = customData };
            }
            PlayFabHttp.Post(() =>
            {
                if (error == null)
                {
                    if (resultCallback != null)
                    {
                        resultCallback(result);
                    }
                }
                else if (errorCallback != null)
                {
                    errorCallback(error);
                }
            });
        }

        /// <summary>
        /// Without a login, this stub reports NotAuthenticated through the error callback on a
        /// later frame. The PlayFab SDK instead throws a PlayFabException from the API call itself
        /// before any request is sent.
        /// </summary>
        static Account Me()
        {
            if (PlayFabTitle.Current == null)
            {
                throw new Refused(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
            }
            return PlayFabTitle.Current;
        }

        static void Require(bool condition, string message)
        {
            if (!condition)
            {
                throw new Refused(PlayFabErrorCode.InvalidParams, message);
            }
        }

        // ---- logins ----

        static LoginResult LogIn(Account a, bool created, GetPlayerCombinedInfoRequestParams info)
        {
            LoginResult result = new LoginResult { PlayFabId = a.PlayFabId, SessionTicket = a.PlayFabId + "-" + PlayFabTitle.NewId(), NewlyCreated = created, LastLoginTime = a.LastLogin };
            a.LastLogin = DateTime.UtcNow;
            PlayFabTitle.Current = a;
            if (info != null)
            {
                GetPlayerCombinedInfoResultPayload p = new GetPlayerCombinedInfoResultPayload();
                if (info.GetUserAccountInfo)
                {
                    p.AccountInfo = new UserAccountInfo { PlayFabId = a.PlayFabId, Username = a.Username, Created = a.Created, TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName } };
                }
                if (info.GetUserData)
                {
                    p.UserData = CopyData(a, null);
                }
                if (info.GetUserInventory)
                {
                    p.UserInventory = a.Inventory.ConvertAll(i => i.Clone());
                }
                if (info.GetUserVirtualCurrency)
                {
                    p.UserVirtualCurrency = new Dictionary<string, int>(a.Currencies);
                }
                if (info.GetTitleData)
                {
                    p.TitleData = new Dictionary<string, string>(PlayFabTitle.TitleData);
                }
                result.InfoResultPayload = p;
            }
            return result;
        }

        /// <summary>Finds the account whose id of one kind is <paramref name="id"/>, creating it when
        /// allowed.</summary>
        static LoginResult LogInWithId(string id, bool? create, Func<Account, string> get, Action<Account, string> set, GetPlayerCombinedInfoRequestParams info)
        {
            Require(!string.IsNullOrEmpty(id), "The login id is missing");
            Account a = PlayFabTitle.Accounts.Find(x => get(x) == id);
            if (a != null)
            {
                return LogIn(a, false, info);
            }
            if (create != true)
            {
                throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
            }
            a = PlayFabTitle.NewAccount();
            set(a, id);
            return LogIn(a, true, info);
        }

        public static void LoginWithPlayFab(LoginWithPlayFabRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("LoginWithPlayFab", resultCallback, errorCallback, customData, () =>
            {
                // The request's TitleId is ignored here and in every other login. The PlayFab SDK
                // fills a missing TitleId from its settings and throws when neither the request
                // nor the settings set one.
                Require(!string.IsNullOrEmpty(request.Username) && !string.IsNullOrEmpty(request.Password), "Username and Password are required");
                Account a = PlayFabTitle.FindByUsername(request.Username);
                if (a == null)
                {
                    throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                if (a.Password != request.Password)
                {
                    throw new Refused(PlayFabErrorCode.InvalidUsernameOrPassword, "Invalid username or password");
                }
                return LogIn(a, false, request.InfoRequestParameters);
            });
        }

        /// <summary>The server auth code stands for the Google account.</summary>
        public static void LoginWithGoogleAccount(LoginWithGoogleAccountRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            // The auth code itself is used as the account key, so the same code always reaches the
            // same account and a new code reaches a new one. PlayFab instead exchanges the server
            // auth code with Google to find the Google account.
            Call("LoginWithGoogleAccount", resultCallback, errorCallback, customData,
                () => LogInWithId(request.ServerAuthCode, request.CreateAccount, a => a.GoogleId, (a, id) => a.GoogleId = id, request.InfoRequestParameters));
        }

        /// <summary>Creates a username/password account and logs it in. The e-mail is required
        /// unless RequireBothUsernameAndEmail is false.</summary>
        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("RegisterPlayFabUser", resultCallback, errorCallback, customData, () =>
            {
                Require(request.Username != null && request.Username.Length >= 3 && request.Username.Length <= 20, "Username must be between 3 and 20 characters");
                Require(request.Password != null && request.Password.Length >= 6 && request.Password.Length <= 100, "Password must be between 6 and 100 characters");
                Require(request.RequireBothUsernameAndEmail == false || !string.IsNullOrEmpty(request.Email), "Email address is required");
                if (PlayFabTitle.FindByUsername(request.Username) != null)
                {
                    throw new Refused(PlayFabErrorCode.UsernameNotAvailable, "Username not available");
                }
                if (request.DisplayName != null)
                {
                    CheckDisplayName(request.DisplayName, null);
                }
                Account a = PlayFabTitle.CreateAccount(request.Username, request.Password);
                a.Email = request.Email;
                a.DisplayName = request.DisplayName;
                LoginResult login = LogIn(a, true, null);
                return new RegisterPlayFabUserResult { PlayFabId = a.PlayFabId, SessionTicket = login.SessionTicket, Username = a.Username };
            });
        }

        // ---- user data ----

        static Dictionary<string, UserDataRecord> CopyData(Account a, List<string> keys)
        {
            Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, UserDataRecord> kv in a.Data)
            {
                if (keys == null || keys.Contains(kv.Key))
                {
                    data[kv.Key] = new UserDataRecord { Value = kv.Value.Value, LastUpdated = kv.Value.LastUpdated };
                }
            }
            return data;
        }

        /// <summary>Reads the logged-in account's data, or another player's when PlayFabId is set;
        /// Keys null reads every key.</summary>
        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("GetUserData", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                // Another player's data is returned here with every key, whatever its permission.
                // PlayFab returns only the records marked Public when PlayFabId names someone
                // other than the caller.
                if (!string.IsNullOrEmpty(request.PlayFabId))
                {
                    a = PlayFabTitle.Find(request.PlayFabId);
                    if (a == null)
                    {
                        throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
                    }
                }
                return new GetUserDataResult { Data = CopyData(a, request.Keys) };
            });
        }

        /// <summary>Writes each key of Data (a null value removes the key) and removes KeysToRemove.</summary>
        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("UpdateUserData", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                if (request.Data != null)
                {
                    foreach (KeyValuePair<string, string> kv in request.Data)
                    {
                        if (kv.Value == null)
                        {
                            a.Data.Remove(kv.Key);
                        }
                        else
                        {
                            a.Data[kv.Key] = new UserDataRecord { Value = kv.Value, LastUpdated = DateTime.UtcNow };
                        }
                    }
                }
                if (request.KeysToRemove != null)
                {
                    foreach (string key in request.KeysToRemove)
                    {
                        a.Data.Remove(key);
                    }
                }
                return new UpdateUserDataResult();
            });
        }

        // ---- currencies, inventory, catalogue ----

        static void CheckCurrency(Account a, string currency)
        {
            if (currency == null || !a.Currencies.ContainsKey(currency))
            {
                throw new Refused(PlayFabErrorCode.InvalidVirtualCurrency, "Invalid virtual currency " + currency);
            }
        }

        static ModifyUserVirtualCurrencyResult Modify(string currency, int change)
        {
            Account a = Me();
            CheckCurrency(a, currency);
            long balance = a.Currencies[currency] + (long)change;
            if (balance < 0)
            {
                throw new Refused(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
            }
            Require(balance <= int.MaxValue, "Balance would exceed the limit");
            a.Currencies[currency] = (int)balance;
            return new ModifyUserVirtualCurrencyResult { PlayFabId = a.PlayFabId, VirtualCurrency = currency, BalanceChange = change, Balance = a.Currencies[currency] };
        }

        public static void AddUserVirtualCurrency(AddUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("AddUserVirtualCurrency", resultCallback, errorCallback, customData, () =>
            {
                Require(request.Amount >= 0, "Amount must not be negative");
                return Modify(request.VirtualCurrency, request.Amount);
            });
        }

        /// <summary>Refused with InsufficientFunds when the balance is short; a balance never goes
        /// below zero.</summary>
        public static void SubtractUserVirtualCurrency(SubtractUserVirtualCurrencyRequest request, Action<ModifyUserVirtualCurrencyResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("SubtractUserVirtualCurrency", resultCallback, errorCallback, customData, () =>
            {
                Require(request.Amount >= 0, "Amount must not be negative");
                return Modify(request.VirtualCurrency, -request.Amount);
            });
        }

        static ItemInstance Grant(Account a, string itemId, string catalogVersion, string currency, uint price)
        {
            CatalogItem c = PlayFabTitle.FindCatalogItem(itemId, catalogVersion);
            ItemInstance item = new ItemInstance
            {
                ItemId = itemId,
                ItemInstanceId = PlayFabTitle.NewId(),
                ItemClass = c != null ? c.ItemClass : null,
                DisplayName = c != null ? c.DisplayName : null,
                CatalogVersion = c != null ? c.CatalogVersion : catalogVersion,
                PurchaseDate = DateTime.UtcNow,
                UnitPrice = price,
                UnitCurrency = currency
            };
            a.Inventory.Add(item);
            return item.Clone();
        }

        /// <summary>The price is the catalogue's for that currency when the item is registered with
        /// one, else the request's Price. Refused when the balance is short.</summary>
        public static void PurchaseItem(PurchaseItemRequest request, Action<PurchaseItemResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("PurchaseItem", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                Require(!string.IsNullOrEmpty(request.ItemId), "ItemId is required");
                CheckCurrency(a, request.VirtualCurrency);
                CatalogItem c = PlayFabTitle.FindCatalogItem(request.ItemId, request.CatalogVersion);
                uint catalogPrice;
                long price = request.Price;
                // When the catalogue lists a price for this currency, that price silently replaces
                // the request's Price. Items that are not in the catalogue are sold at the
                // request's Price. PlayFab instead refuses a Price or currency that does not match
                // the catalogue, and refuses items missing from it.
                if (c != null && c.VirtualCurrencyPrices != null && c.VirtualCurrencyPrices.TryGetValue(request.VirtualCurrency, out catalogPrice))
                {
                    price = catalogPrice;
                }
                Require(price >= 0, "Price must not be negative");
                if (a.Currencies[request.VirtualCurrency] < price)
                {
                    throw new Refused(PlayFabErrorCode.InsufficientFunds, "Insufficient funds");
                }
                a.Currencies[request.VirtualCurrency] -= (int)price;
                ItemInstance item = Grant(a, request.ItemId, request.CatalogVersion, request.VirtualCurrency, (uint)price);
                return new PurchaseItemResult { Items = new List<ItemInstance> { item } };
            });
        }

        /// <summary>An unknown or already redeemed code is refused; a good one grants its items.</summary>
        public static void RedeemCoupon(RedeemCouponRequest request, Action<RedeemCouponResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("RedeemCoupon", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                PlayFabErrorCode code;
                string[] itemIds = PlayFabTitle.TakeCoupon(request.CouponCode, out code);
                if (itemIds == null)
                {
                    throw new Refused(code, code == PlayFabErrorCode.CouponAlreadyRedeemed ? "Coupon already redeemed" : "Coupon code not found");
                }
                List<ItemInstance> granted = new List<ItemInstance>();
                foreach (string id in itemIds)
                {
                    granted.Add(Grant(a, id, request.CatalogVersion, null, 0));
                }
                return new RedeemCouponResult { GrantedItems = granted };
            });
        }

        // ---- profile, statistics ----

        static void CheckDisplayName(string name, Account owner)
        {
            Require(name != null && name.Length >= 3 && name.Length <= 25, "DisplayName must be between 3 and 25 characters");
            Account other = PlayFabTitle.FindByDisplayName(name);
            if (other != null && other != owner)
            {
                throw new Refused(PlayFabErrorCode.NameNotAvailable, "Name not available");
            }
        }

        /// <summary>3 to 25 characters, not used by another account of the title.</summary>
        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("UpdateUserTitleDisplayName", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                CheckDisplayName(request.DisplayName, a);
                a.DisplayName = request.DisplayName;
                return new UpdateUserTitleDisplayNameResult { DisplayName = a.DisplayName };
            });
        }

        // ---- friends ----

        public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("GetFriendsList", resultCallback, errorCallback, customData, () =>
            {
                List<FriendInfo> friends = new List<FriendInfo>();
                foreach (string id in Me().Friends)
                {
                    Account f = PlayFabTitle.Find(id);
                    friends.Add(new FriendInfo { FriendPlayFabId = f.PlayFabId, Username = f.Username, TitleDisplayName = f.DisplayName });
                }
                return new GetFriendsListResult { Friends = friends };
            });
        }

        /// <summary>The friend is named by PlayFabId, username or title display name and must exist;
        /// friendship is one-way, as in PlayFab.</summary>
        public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("AddFriend", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                Account f;
                if (!string.IsNullOrEmpty(request.FriendPlayFabId))
                {
                    f = PlayFabTitle.Find(request.FriendPlayFabId);
                }
                else if (!string.IsNullOrEmpty(request.FriendUsername))
                {
                    f = PlayFabTitle.FindByUsername(request.FriendUsername);
                }
                else
                {
                    Require(!string.IsNullOrEmpty(request.FriendTitleDisplayName), "A friend id, username or display name is required");
                    f = PlayFabTitle.FindByDisplayName(request.FriendTitleDisplayName);
                }
                if (f == null)
                {
                    throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
                }
                Require(f != a, "Cannot add yourself as a friend");
                if (a.Friends.Contains(f.PlayFabId))
                {
                    throw new Refused(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
                }
                a.Friends.Add(f.PlayFabId);
                return new AddFriendResult { Created = true };
            });
        }

        // ---- linked ids ----

        /// <summary>ForceLink moves a Facebook id already linked to another account.</summary>
        public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("LinkFacebookAccount", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                Require(!string.IsNullOrEmpty(request.AccessToken), "AccessToken is required");
                string fbId = PlayFabTitle.FacebookIdOf(request.AccessToken);
                if (a.FacebookId != null && a.FacebookId != fbId)
                {
                    throw new Refused(PlayFabErrorCode.AccountAlreadyLinked, "This account is already linked to a Facebook account");
                }
                Account other = PlayFabTitle.Accounts.Find(x => x != a && x.FacebookId == fbId);
                if (other != null)
                {
                    if (request.ForceLink != true)
                    {
                        throw new Refused(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "This Facebook account is linked to another player");
                    }
                    other.FacebookId = null;
                }
                a.FacebookId = fbId;
                return new LinkFacebookAccountResult();
            });
        }

        public static void UnlinkFacebookAccount(UnlinkFacebookAccountRequest request, Action<UnlinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("UnlinkFacebookAccount", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                if (a.FacebookId == null)
                {
                    throw new Refused(PlayFabErrorCode.AccountNotLinked, "No Facebook account is linked");
                }
                a.FacebookId = null;
                return new UnlinkFacebookAccountResult();
            });
        }

        /// <summary>Answers a pair for each Facebook id linked to an account; unknown ids are left out.</summary>
        public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("GetPlayFabIDsFromFacebookIDs", resultCallback, errorCallback, customData, () =>
            {
                Me();
                Require(request.FacebookIDs != null, "FacebookIDs is required");
                List<FacebookPlayFabIdPair> pairs = new List<FacebookPlayFabIdPair>();
                foreach (string id in request.FacebookIDs)
                {
                    Account f = PlayFabTitle.Accounts.Find(x => x.FacebookId == id);
                    if (f != null)
                    {
                        pairs.Add(new FacebookPlayFabIdPair { FacebookId = id, PlayFabId = f.PlayFabId });
                    }
                }
                return new GetPlayFabIDsFromFacebookIDsResult { Data = pairs };
            });
        }

        /// <summary>One id per service name on an account; an id claimed by another account is refused.</summary>
        public static void AddGenericID(AddGenericIDRequest request, Action<AddGenericIDResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("AddGenericID", resultCallback, errorCallback, customData, () =>
            {
                Account a = Me();
                GenericServiceId g = request.GenericId;
                Require(g != null && !string.IsNullOrEmpty(g.ServiceName) && !string.IsNullOrEmpty(g.UserId), "GenericId needs ServiceName and UserId");
                if (FindGeneric(g) != null && FindGeneric(g) != a)
                {
                    throw new Refused(PlayFabErrorCode.LinkedIdentifierAlreadyClaimed, "This id is linked to another player");
                }
                string mine;
                if (a.GenericIds.TryGetValue(g.ServiceName, out mine) && mine != g.UserId)
                {
                    throw new Refused(PlayFabErrorCode.AccountAlreadyLinked, "This account already has an id for " + g.ServiceName);
                }
                a.GenericIds[g.ServiceName] = g.UserId;
                return new AddGenericIDResult();
            });
        }

        static Account FindGeneric(GenericServiceId g)
        {
            string id;
            return PlayFabTitle.Accounts.Find(x => x.GenericIds.TryGetValue(g.ServiceName ?? "", out id) && id == g.UserId);
        }

        /// <summary>Answers a pair for each generic id linked to an account; unknown ids are left out.</summary>
        public static void GetPlayFabIDsFromGenericIDs(GetPlayFabIDsFromGenericIDsRequest request, Action<GetPlayFabIDsFromGenericIDsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null)
        {
            Call("GetPlayFabIDsFromGenericIDs", resultCallback, errorCallback, customData, () =>
            {
                Me();
                Require(request.GenericIDs != null, "GenericIDs is required");
                List<GenericPlayFabIdPair> pairs = new List<GenericPlayFabIdPair>();
                foreach (GenericServiceId g in request.GenericIDs)
                {
                    Account f = FindGeneric(g);
                    if (f != null)
                    {
                        pairs.Add(new GenericPlayFabIdPair { GenericId = new GenericServiceId { ServiceName = g.ServiceName, UserId = g.UserId }, PlayFabId = f.PlayFabId });
                    }
                }
                return new GetPlayFabIDsFromGenericIDsResult { Data = pairs };
            });
        }
    }
}
