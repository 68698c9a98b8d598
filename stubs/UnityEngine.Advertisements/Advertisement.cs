// Stand-in for Unity Ads (UnityEngine.Advertisements): ready after Initialize; a shown ad finishes at
// once and reports ShowResult.Finished. Nothing is shown.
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

        public static bool isInitialized { get; private set; }
        public static bool isShowing { get; private set; }

        static Advertisement()
        {
            EngineHost.Resetting += () =>
            {
                isInitialized = false;
                isShowing = false;
                Shown.Clear();
            };
        }

        public static void Initialize(string gameId)
        {
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized && !isShowing;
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
            isShowing = true;
            Shown.Add(placementId);
            isShowing = false;
            if (showOptions != null && showOptions.resultCallback != null)
                showOptions.resultCallback(ShowResult.Finished);
        }
    }
}
