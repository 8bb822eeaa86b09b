// Stand-in for Unity's legacy WWW download class, backed by HttpClient.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Downloads in the background; a coroutine yielding it resumes on a frame after isDone.</summary>
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        byte[] data;
        string failure;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    using (var response = await client.GetAsync(url))
                    {
                        data = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                            failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    failure = e.Message;
                }
                done = true;
            });
        }

        public bool isDone
        {
            get { return done; }
        }

        /// <summary>Null on success, else what went wrong.</summary>
        public string error
        {
            get { return done ? failure : null; }
        }

        public byte[] bytes
        {
            get { return done ? data ?? new byte[0] : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        /// <summary>A new texture holding the downloaded bytes at each call, as Unity does.</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        /// <summary>Lets the downloaded bytes go.</summary>
        public void Dispose()
        {
            data = null;
        }
    }
}
