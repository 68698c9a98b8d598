// Stand-in for Unity Ads (UnityEngine.Advertisements): ready after Initialize; a shown ad ends at
// once and reports Result (ShowResult.Finished unless the host part sets another). Nothing is shown.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished,
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        // Host/test hook: the placement of every ad shown, in order ("" for the default one).
        public static readonly List<string> Shown = new List<string>();
        // Host/test hook: how the next shown ads end, as a viewer who watches or skips them.
        public static ShowResult Result = ShowResult.Finished;

        public static bool isInitialized { get; private set; }

        static Advertisement()
        {
            EngineHost.Resetting += () =>
            {
                isInitialized = false;
                Shown.Clear();
                Result = ShowResult.Finished;
            };
        }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        public static bool IsReady(string placementId)
        {
            return IsReady();
        }

        public static void Show()
        {
            Show(string.Empty, null);
        }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            if (!IsReady(placementId))
            {
                if (showOptions != null && showOptions.resultCallback != null)
                    showOptions.resultCallback(ShowResult.Failed);
                return;
            }
            Shown.Add(placementId);
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(Result);
        }
    }
}
