// Stand-in for the VK plug-in's helpers (QueueWorker<T>, Downloader, DownloadRequest,
// GlobalErrorHandler): a real one-at-a-time queue; downloads fetch nothing and answer with WWW's
// placeholder result; API errors are logged and kept.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.calroRix.VkUnityPlugin
{
    // Handles queued elements one at a time: StartProcessing shows _current, and the subclass calls
    // ProccessNext when it is done with it.
    public abstract class QueueWorker<T> : MonoBehaviour
    {
        protected class QueueElement
        {
            public T Element;
            public QueueElement NextElement;
        }

        protected QueueElement _current;
        QueueElement _last;

        public void AddToQueue(T element)
        {
            QueueElement added = new QueueElement { Element = element };
            if (_current == null)
            {
                _current = added;
                _last = added;
                StartProcessing();
            }
            else
            {
                _last.NextElement = added;
                _last = added;
            }
        }

        protected void ProccessNext()
        {
            _current = _current == null ? null : _current.NextElement;
            if (_current == null)
                _last = null;
            else
                StartProcessing();
        }

        protected abstract void StartProcessing();
    }

    public class DownloadRequest
    {
        public string url;
        public Action<DownloadRequest> onFinished;
        public object[] CustomData;
        public WWW DownloadResult;
    }

    public class Downloader : MonoBehaviour
    {
        public void download(DownloadRequest request)
        {
            request.DownloadResult = new WWW(request.url);
            if (request.onFinished != null)
                request.onFinished(request);
        }
    }

    public class GlobalErrorHandler : MonoBehaviour
    {
        public ErrorNotification Notification = new ErrorNotification();
    }

    // Not a Unity window here: each notified error is written to the log and kept in Shown.
    [Serializable]
    public class ErrorNotification
    {
        public List<Error> Shown = new List<Error>();

        public void Notify(VKRequest request)
        {
            Shown.Add(request.error);
            Debug.Log("VK error " + request.error.error_code + ": " + request.error.error_msg + " (" + request.url + ")");
        }
    }
}
