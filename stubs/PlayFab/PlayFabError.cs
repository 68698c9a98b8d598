// Stand-in for the PlayFab SDK's PlayFabError, PlayFabErrorCode, PlayFabSettings and the
// PlayFabHttp object that delivers answers: the client API answers on a later frame, as the real
// SDK does, from the Update of a "PlayFabHttp" object kept across scenes.
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Unknown,
        Success,
        InvalidParams,
        AccountNotFound,
        InvalidUsernameOrPassword,
        UsernameNotAvailable,
        NameNotAvailable,
        NotAuthenticated,
        InvalidVirtualCurrency,
        InsufficientFunds,
        ItemNotFound,
        CouponCodeNotFound,
        CouponAlreadyRedeemed,
        UsersAlreadyFriends,
        AccountAlreadyLinked,
        AccountNotLinked,
        LinkedAccountAlreadyClaimed,
        LinkedIdentifierAlreadyClaimed,
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public object CustomData;

        public string GenerateErrorReport()
        {
            return ApiEndpoint + ": " + ErrorMessage + " (" + Error + ")";
        }
    }

    public static class PlayFabSettings
    {
        public static string TitleId
        {
            get { return PlayFabTitle.TitleId; }
            set { PlayFabTitle.TitleId = value; }
        }
    }
}

namespace PlayFab.Internal
{
    public class PlayFabHttp : MonoBehaviour
    {
        static PlayFabHttp instance;
        static readonly List<Action> pending = new List<Action>();

        static PlayFabHttp()
        {
            EngineHost.Resetting += Clear;
        }

        internal static void Post(Action answer)
        {
            pending.Add(answer);
            if (instance == null)
            {
                GameObject go = new GameObject("PlayFabHttp");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayFabHttp>();
            }
        }

        internal static void Clear()
        {
            pending.Clear();
            instance = null;
        }

        // Answers posted before this frame are delivered; calls made inside a callback answer on
        // the next frame. A callback that throws does not stop the others; the first exception is
        // rethrown afterwards.
        void Update()
        {
            if (this != instance)
            {
                return;
            }
            Action[] now = pending.ToArray();
            pending.Clear();
            ExceptionDispatchInfo first = null;
            foreach (Action answer in now)
            {
                try
                {
                    answer();
                }
                catch (Exception e)
                {
                    if (first == null)
                    {
                        first = ExceptionDispatchInfo.Capture(e);
                    }
                }
            }
            if (first != null)
            {
                first.Throw();
            }
        }
    }
}

namespace PlayFab.Json
{
}
