// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): one local user
// who signs in when asked; no platform service is contacted.
using System;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.Impl;

namespace UnityEngine
{
    public static class Social
    {
        static LocalUser s_LocalUser = new LocalUser();

        static Social()
        {
            // The local user is replaced on each EngineHost.Reset, so authentication and any name
            // or ID set on it never carry over from one run to the next.
            EngineHost.Resetting += () => s_LocalUser = new LocalUser();
        }

        public static ILocalUser localUser { get { return s_LocalUser; } }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile : IUserProfile
    {
        protected string m_UserName = "Local Player";
        protected string m_ID = "local-player";

        public string userName { get { return m_UserName; } }
        public string id { get { return m_ID; } }

        public void SetUserName(string name)
        {
            m_UserName = name;
        }

        public void SetUserID(string id)
        {
            m_ID = id;
        }
    }

    // Unity's implementation class, also the test hook: SetUserName / SetUserID / SetAuthenticated.
    public class LocalUser : UserProfile, ILocalUser
    {
        bool m_Authenticated;

        public bool authenticated { get { return m_Authenticated; } }

        public void Authenticate(Action<bool> callback)
        {
            m_Authenticated = true;
            if (callback != null)
                callback(true);
        }

        public void SetAuthenticated(bool value)
        {
            m_Authenticated = value;
        }
    }
}
