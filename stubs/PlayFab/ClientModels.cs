// Stand-in for the PlayFab SDK's PlayFab.ClientModels: the request and result classes of the
// client API that the game uses, as plain data (public fields, as in the Unity SDK).
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetUserData;
        public bool GetUserInventory;
        public bool GetUserVirtualCurrency;
        public bool GetTitleData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public Dictionary<string, UserDataRecord> UserData;
        public List<ItemInstance> UserInventory;
        public Dictionary<string, int> UserVirtualCurrency;
        public Dictionary<string, string> TitleData;
    }

    public class UserAccountInfo
    {
        public string PlayFabId;
        public string Username;
        public DateTime Created;
        public UserTitleInfo TitleInfo;
    }

    public class UserTitleInfo
    {
        public string DisplayName;
    }

    public class LoginWithPlayFabRequest
    {
        public string TitleId;
        public string Username;
        public string Password;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithGoogleAccountRequest
    {
        public string TitleId;
        public string ServerAuthCode;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    /// <summary>
    /// This login result has no EntityToken or SettingsForUser, unlike the PlayFab SDK's
    /// LoginResult and RegisterPlayFabUserResult, which carry both. Here the request and result
    /// classes are plain classes with no common base type, whereas the SDK derives them from
    /// PlayFabRequestCommon and PlayFabResultCommon.
    /// </summary>
    public class LoginResult
    {
        public string PlayFabId;
        public string SessionTicket;
        public bool NewlyCreated;
        public DateTime? LastLoginTime;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class RegisterPlayFabUserRequest
    {
        public string TitleId;
        public string Username;
        public string Password;
        public string Email;
        public string DisplayName;
        public bool? RequireBothUsernameAndEmail;
    }

    public class RegisterPlayFabUserResult
    {
        public string PlayFabId;
        public string SessionTicket;
        public string Username;
    }

    [Serializable]
    public class UserDataRecord
    {
        public string Value;
        public DateTime LastUpdated;
    }

    public class GetUserDataRequest
    {
        public string PlayFabId;
        public List<string> Keys;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public List<string> KeysToRemove;
    }

    public class UpdateUserDataResult
    {
    }

    [Serializable]
    public class ItemInstance
    {
        public string ItemId;
        public string ItemInstanceId;
        public string ItemClass;
        public string DisplayName;
        public string CatalogVersion;
        public DateTime? PurchaseDate;
        public uint UnitPrice;
        public string UnitCurrency;

        internal ItemInstance Clone()
        {
            return (ItemInstance)MemberwiseClone();
        }
    }

    [Serializable]
    public class CatalogItem
    {
        public string ItemId;
        public string ItemClass;
        public string CatalogVersion;
        public string DisplayName;
        public string Description;
        public Dictionary<string, uint> VirtualCurrencyPrices;
        public string CustomData;

        internal CatalogItem Clone()
        {
            CatalogItem copy = (CatalogItem)MemberwiseClone();
            if (VirtualCurrencyPrices != null)
            {
                copy.VirtualCurrencyPrices = new Dictionary<string, uint>(VirtualCurrencyPrices);
            }
            return copy;
        }
    }

    public class AddUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class SubtractUserVirtualCurrencyRequest
    {
        public string VirtualCurrency;
        public int Amount;
    }

    public class ModifyUserVirtualCurrencyResult
    {
        public string PlayFabId;
        public string VirtualCurrency;
        public int BalanceChange;
        public int Balance;
    }

    public class PurchaseItemRequest
    {
        public string ItemId;
        public string VirtualCurrency;
        public int Price;
        public string CatalogVersion;
    }

    public class PurchaseItemResult
    {
        public List<ItemInstance> Items;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class FriendInfo
    {
        public string FriendPlayFabId;
        public string Username;
        public string TitleDisplayName;
    }

    public class GetFriendsListRequest
    {
    }

    public class GetFriendsListResult
    {
        public List<FriendInfo> Friends;
    }

    public class AddFriendRequest
    {
        public string FriendPlayFabId;
        public string FriendUsername;
        public string FriendTitleDisplayName;
    }

    public class AddFriendResult
    {
        public bool Created;
    }

    public class LinkFacebookAccountRequest
    {
        public string AccessToken;
        public bool? ForceLink;
    }

    public class LinkFacebookAccountResult
    {
    }

    public class UnlinkFacebookAccountRequest
    {
    }

    public class UnlinkFacebookAccountResult
    {
    }

    public class GetPlayFabIDsFromFacebookIDsRequest
    {
        public List<string> FacebookIDs;
    }

    public class FacebookPlayFabIdPair
    {
        public string FacebookId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromFacebookIDsResult
    {
        public List<FacebookPlayFabIdPair> Data;
    }

    public class GenericServiceId
    {
        public string ServiceName;
        public string UserId;
    }

    public class AddGenericIDRequest
    {
        public GenericServiceId GenericId;
    }

    public class AddGenericIDResult
    {
    }

    public class GetPlayFabIDsFromGenericIDsRequest
    {
        public List<GenericServiceId> GenericIDs;
    }

    public class GenericPlayFabIdPair
    {
        public GenericServiceId GenericId;
        public string PlayFabId;
    }

    public class GetPlayFabIDsFromGenericIDsResult
    {
        public List<GenericPlayFabIdPair> Data;
    }

    public class RedeemCouponRequest
    {
        public string CatalogVersion;
        public string CouponCode;
    }

    public class RedeemCouponResult
    {
        public List<ItemInstance> GrantedItems;
    }
}
