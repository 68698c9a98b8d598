/*
 * Shows queued yes/no prompts one at a time. StartProcessing, overriding QueueWorker, shows the
 * box with the current message; each button runs the matching action, hides the box if no element
 * follows, then moves on.
 */
using UnityEngine;
using UnityEngine.UI;
using com.calroRix.VkUnityPlugin;

namespace com.calroRix.VkUnityPlugin
{
    public class VKYesNoMessageBox : QueueWorker<YesNoTaskData>
    {
        public Text Message;
		
        void Start()
        {
            Message = GetComponentInChildren<Text>();
        }

        protected override void StartProcessing()
        {
            this.gameObject.SetActive(true);

            Message.text = _current.Element.Message;
        }

        public void OkButtonClicked()
        {
            _current.Element.OnYesButton();
            // The box stays visible while more prompts are queued, so the next message replaces
            // this one.
            if (_current.NextElement == null)
            {
                this.gameObject.SetActive(false);
            }
            ProccessNext();
        }

        public void CancelButtonClicked()
        {
            _current.Element.OnNoButton();
            if (_current.NextElement == null)
            {
                this.gameObject.SetActive(false);
            }
            ProccessNext();
        }
    }
}
