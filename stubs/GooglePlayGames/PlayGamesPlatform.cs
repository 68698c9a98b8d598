// Stand-in for Google Play Games for Unity (GooglePlayGames, GooglePlayGames.BasicApi): the platform
// works on Social.localUser, the one local user; server auth codes are made locally.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        static PlayGamesPlatform s_Instance;
        static PlayGamesClientConfiguration s_Configuration;

        public static bool DebugLogEnabled { get; set; }

        static PlayGamesPlatform()
        {
            EngineHost.Resetting += () =>
            {
                s_Instance = null;
                s_Configuration = null;
                DebugLogEnabled = false;
            };
        }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = new PlayGamesPlatform();
                return s_Instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            s_Configuration = configuration;
        }

        /// <summary>
        /// The real Activate makes this platform Social.Active; this stub leaves Social.Active as
        /// it is and only logs and returns the instance.
        /// </summary>
        public static PlayGamesPlatform Activate()
        {
            if (DebugLogEnabled)
                Debug.Log("Activating PlayGamesPlatform, scopes: "
                    + (s_Configuration == null ? "none" : string.Join(",", s_Configuration.Scopes)));
            return Instance;
        }

        // Success with a code while the local user is signed in, SignInRequired otherwise.
        public void GetServerAuthCode(Action<CommonStatusCodes, string> callback)
        {
            // The code is built from the local user's id rather than issued by Google's servers,
            // so a backend cannot exchange it for tokens.
            ILocalUser user = Social.localUser;
            if (user.authenticated)
                callback(CommonStatusCodes.Success, "local-auth-code-" + user.id);
            else
                callback(CommonStatusCodes.SignInRequired, null);
        }

        public void SignOut()
        {
            ((LocalUser)Social.localUser).SetAuthenticated(false);
        }
    }

    public class PlayGamesUserProfile : IUserProfile
    {
        readonly string m_DisplayName;
        readonly string m_PlayerId;
        readonly string m_AvatarUrl;

        internal PlayGamesUserProfile(string displayName, string playerId, string avatarUrl)
        {
            m_DisplayName = displayName;
            m_PlayerId = playerId;
            m_AvatarUrl = avatarUrl;
        }

        public string userName { get { return m_DisplayName; } }
        public string id { get { return m_PlayerId; } }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
    }

    public class PlayGamesClientConfiguration
    {
        readonly List<string> m_Scopes;

        PlayGamesClientConfiguration(List<string> scopes)
        {
            m_Scopes = scopes;
        }

        public string[] Scopes { get { return m_Scopes.ToArray(); } }

        public class Builder
        {
            readonly List<string> m_Scopes = new List<string>();

            public Builder AddOauthScope(string scope)
            {
                m_Scopes.Add(scope);
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(new List<string>(m_Scopes));
            }
        }
    }
}
