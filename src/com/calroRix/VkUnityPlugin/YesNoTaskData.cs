/*
 * Carries one prompt's message, its yes and no actions, and optional custom data.
 */
using System;

namespace com.calroRix.VkUnityPlugin
{
    public class YesNoTaskData
    {
        public Action OnYesButton { get; set; }

        public Action OnNoButton { get; set; }

        public String Message { get; set; }

        public object[] CustomData { get; set; }
    }
}
