// Stand-in for UnityEngine.WWW: a real HTTP GET with System.Net.Http, run on a background task; a
// coroutine that yields it waits until the answer (or the failure) is in. Written from the game's calls.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        readonly Task fetch;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) { fetch = Task.Run(() => Fetch(url)); }

        async Task Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    body = await response.Content.ReadAsByteArrayAsync();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
        }

        public override bool keepWaiting { get { return !fetch.IsCompleted; } }

        /// <summary>Null while loading and when the request succeeded.</summary>
        public string error { get { return fetch.IsCompleted ? failure : null; } }

        public string text { get { return fetch.IsCompleted ? Encoding.UTF8.GetString(body).TrimStart('\uFEFF') : ""; } }
    }
}
