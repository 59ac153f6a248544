/*
 * Sends the game's requests to its server. A request names its address, method, headers and a
 * body object (sent as JSON) or a ready body string. The answer text, or the answer parsed into the
 * asked type, reaches the success callback on the game's main loop. A request that gets no answer
 * offers the retry popup, or is only reported when retrying is turned off.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public class CSRequestHelper
    {
        public string Uri;
        public string Method = "GET";
        public Dictionary<string, string> Headers;
        public object Body;
        public string BodyString;
    }

    public static class ClientServerManager
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public static void SendServerCall(CSRequestHelper request, Action<string> onSuccess, bool isSilent = false, bool retryOnError = true)
        {
            SendServerCall<string>(request, onSuccess, isSilent, retryOnError);
        }

        public static void SendServerCall<T>(CSRequestHelper request, Action<T> onSuccess, bool isSilent = false, bool retryOnError = true)
        {
            if (!isSilent) LoadingPanel.instance.EnableDisableObject(true);

            var message = new HttpRequestMessage(new HttpMethod(request.Method), request.Uri);
            if (request.Headers != null)
                foreach (var header in request.Headers) message.Headers.TryAddWithoutValidation(header.Key, header.Value);
            string body = request.Body != null ? JsonUtility.ToJson(request.Body) : request.BodyString;
            if (!string.IsNullOrEmpty(body)) message.Content = new StringContent(body, Encoding.UTF8, "application/json");

            Engine.Track(client.SendAsync(message).ContinueWith(task =>
            {
                string text = null;
                Exception error = task.Exception;
                if (error == null) { try { text = task.Result.Content.ReadAsStringAsync().Result; } catch (Exception e) { error = e; } }
                Engine.Post(() =>
                {
                    if (!isSilent) LoadingPanel.instance.EnableDisableObject(false);
                    if (error != null)
                    {
                        ErrorReporting.Send(request, error.GetBaseException().Message);
                        if (retryOnError) GameManager.instance.Response_ErrorRetry(0, () => SendServerCall(request, onSuccess, isSilent, retryOnError));
                        return;
                    }
                    onSuccess(typeof(T) == typeof(string) ? (T)(object)text : JsonUtility.FromJson<T>(text));
                });
            }));
        }
    }

    /// <summary>Reports a request that failed or whose answer could not be handled.</summary>
    public static class ErrorReporting
    {
        public static void Send(CSRequestHelper request, string response, string error = "")
        {
            Debug.LogError("Error on " + request.Method + " " + request.Uri + ": " + error + "\n" + response);
        }
    }
}
