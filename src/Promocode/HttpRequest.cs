/*
 * Sends one HTTP request through Unity's WWW inside a coroutine. The coroutine runs on a hidden
 * helper MonoBehaviour that is created lazily and shared by all requests, because a plain class
 * cannot start coroutines. GET uses the URL alone, while any other method posts Data as form
 * fields. When the request finishes, the callback gets the caller's userIds back, a success flag,
 * and either the error text or the response body.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Cynora.Promocode
{
    /// <summary>
    /// Generic Http request.
    /// </summary>
    public class HttpRequest
    {
        /// <summary>
        /// Static, so every request shares one helper object.
        /// </summary>
        private static HttpRequestHelper helper;

        public HttpRequest(string url, HttpMethod method, NameValueCollection data)
        {
            Url = url;
            Data = data;
            Method = method;
        }

        private string Url { get; set; }
        private NameValueCollection Data { get; set; }
        private HttpMethod Method { get; set; }

        public void Send(List<string> userIds, Action<List<string>, bool, string> callback)
        {
            Helper.StartCoroutine(Connect(userIds, callback));
        }

        private IEnumerator Connect(List<string> userIds, Action<List<string>, bool, string> callback)
        {
            Debug.Log(Url);
            WWW wwwData;
            // Data is ignored for GET; every other HttpMethod is sent through WWW with a form,
            // which makes it a POST.
            if (Method == HttpMethod.GET)
            {
                wwwData = new WWW(Url);
            }
            else
            {
                WWWForm wwwForm = new WWWForm();
                // Data must be non-null on this path, or enumerating its keys throws.
                foreach (string key in Data.Keys)
                {
                    wwwForm.AddField(key, Data[key]);
                }
                wwwData = new WWW(Url, wwwForm);
            }

            // Yielding a WWW suspends the coroutine until the download finishes.
            yield return wwwData;

            // A null or empty error counts as success, and the body is passed as the message.
            if (!string.IsNullOrEmpty(wwwData.error))
            {
                callback(userIds, false, wwwData.error);
            }
            else
            {
                Debug.Log(wwwData.text);
                callback(userIds, true, wwwData.text);
            }
        }

        private static HttpRequestHelper Helper
        {
            get
            {
                if (helper == null)
                {
                    GameObject gameObject = new GameObject();
                    // HideAndDontSave keeps the object out of the hierarchy and unsaved, and Unity
                    // does not clean it up on its own.
                    gameObject.hideFlags = HideFlags.HideAndDontSave;
                    helper = gameObject.AddComponent<HttpRequestHelper>();
                }
                return helper;
            }
        }

        private class HttpRequestHelper : MonoBehaviour
        {
            private void OnApplicationQuit()
            {
                // Destroys the hidden helper on quit, since its hide flags keep Unity from
                // cleaning it up.
                DestroyImmediate(gameObject);
            }
        }
    }
}
