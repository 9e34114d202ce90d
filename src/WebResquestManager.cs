/*
 * Sends a form to a URL in a coroutine and hands the finished request to a callback. A failed
 * request is logged with its URL and error, and the callback is not called for it.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Legend.Game
{
    public class WebResquestManager : MonoBehaviour
    {
        public void SendWebRequest(string url, WWWForm form, Action<WWW> callback)
        {
            StartCoroutine(Send(url, form, callback));
        }

        private IEnumerator Send(string url, WWWForm form, Action<WWW> callback)
        {
            WWW www = new WWW(url, form);
            // Yields until the request completes. The coroutine stops if this object is
            // deactivated or destroyed first.
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(url + " " + www.error);
                yield break;
            }
            callback(www);
        }
    }
}
