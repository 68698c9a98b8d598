/*
 * Holds one request's state: its response or error, attempt count, callback, extra data, a
 * confirmation flag and its URL.
 */
using System;

namespace com.calroRix.VkUnityPlugin
{
    [Serializable]
    public class VKRequest
    {
        public string response;
        public Error error;
        public int attempt;
        public Action<VKRequest> CallBackFunction;
        public object[] data;
        public bool needsToBeeConfirmed;

        private string _url = string.Empty;
        public string fullurl = string.Empty;
        public string url
        {
            get
            {
                return _url;
            }
            // Setting url clears fullurl, so a full URL built from an earlier url is discarded.
            set
            {
                _url = value;
                this.fullurl = string.Empty;
            }
        }
    }
}
