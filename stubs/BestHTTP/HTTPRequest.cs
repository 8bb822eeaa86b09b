// Stand-in for the BestHTTP library's HTTPRequest: a GET, or a POST of form fields, through
// System.Net.Http.HttpClient, with the callback delivered on the main thread (UnityEngine.Engine.Post).
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods { Get, Post }

    public class HTTPRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            this.method = method;
            this.callback = callback;
        }

        /// <summary>A form field of a POST.</summary>
        public void AddField(string name, string value)
        {
            fields.Add(new KeyValuePair<string, string>(name, value));
        }

        /// <summary>
        /// Runs the request to its end before returning, since the stand-in's frames do not keep real
        /// time; the callback comes on the next frame, with a null response when the request fails.
        /// </summary>
        public HTTPRequest Send()
        {
            HTTPResponse resp = null;
            try
            {
                using (var answer = method == HTTPMethods.Post
                    ? client.PostAsync(uri, new FormUrlEncodedContent(fields)).Result
                    : client.GetAsync(uri).Result)
                    resp = new HTTPResponse((int)answer.StatusCode, answer.Content.ReadAsByteArrayAsync().Result);
            }
            catch (Exception) { }
            UnityEngine.Engine.Post(() => callback(this, resp));
            return this;
        }
    }
}
