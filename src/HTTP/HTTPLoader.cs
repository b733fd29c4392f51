/*
 * Makes HTTP GET requests for the component's owner. A request runs in the background, and a
 * coroutine looks each frame whether it is done (each such frame lasting at least its real time), so the callback always comes during a frame with
 * the body and true, or, when the server cannot be reached or answers with an error status, with
 * the error text and false.
 */
using System;
using System.Collections;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;
using Unity.Components.Logs;

namespace HTTP
{
    public class HTTPLoader : MonoBehaviour, IHTTP
    {
        private static readonly HttpClient _client = new HttpClient();

        /// <summary>Adds a loader to host.</summary>
        public static HTTPLoader Create(GameObject host)
        {
            return host.AddComponent<HTTPLoader>();
        }

        public void Get(string url, Action<string, bool> callback)
        {
            StartCoroutine(Request(url, callback));
        }

        private IEnumerator Request(string url, Action<string, bool> callback)
        {
            var task = Fetch(url);
            while (!task.IsCompleted)
            {
                // a frame lasts its real time while the request is in flight, as on a device
                task.Wait(TimeSpan.FromSeconds(Time.unscaledDeltaTime));
                yield return null;
            }

            var result = task.Result;
            if (!result.Item2)
            {
                // the query may hold a key: it stays out of the log
                Log.Warning("http get '{0}' failed: {1}", url.Split('?')[0], result.Item1);
            }

            if (callback != null)
            {
                callback(result.Item1, result.Item2);
            }
        }

        private static async Task<Tuple<string, bool>> Fetch(string url)
        {
            try
            {
                using (var response = await _client.GetAsync(url))
                {
                    string body = await response.Content.ReadAsStringAsync();
                    if (response.IsSuccessStatusCode)
                    {
                        return Tuple.Create(body, true);
                    }
                    return Tuple.Create((int)response.StatusCode + " " + response.ReasonPhrase, false);
                }
            }
            catch (Exception e)
            {
                return Tuple.Create(e.Message, false);
            }
        }
    }
}
