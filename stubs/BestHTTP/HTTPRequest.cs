// Stand-in for the BestHTTP library's HTTPRequest: a GET through System.Net.Http.HttpClient on a
// worker thread, with the callback delivered on the main thread (UnityEngine.Engine.Post).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient();

        readonly Uri uri;
        readonly OnRequestFinishedDelegate callback;

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.callback = callback;
        }

        /// <summary>Starts the download; the callback gets a null response when the request fails.</summary>
        public HTTPRequest Send()
        {
            Task.Run(async () =>
            {
                HTTPResponse resp = null;
                try
                {
                    using (var answer = await client.GetAsync(uri))
                        resp = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
                }
                catch (Exception) { }
                UnityEngine.Engine.Post(() => callback(this, resp));
            });
            return this;
        }
    }
}
