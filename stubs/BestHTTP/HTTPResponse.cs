// Stand-in for the BestHTTP library's HTTPResponse: the status code and body of a finished request.
namespace BestHTTP
{
    public class HTTPResponse
    {
        public int StatusCode { get; private set; }
        public byte[] Data { get; private set; }

        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public bool IsSuccess
        {
            get { return StatusCode >= 200 && StatusCode < 300; }
        }

        public string DataAsText
        {
            get { return System.Text.Encoding.UTF8.GetString(Data); }
        }

        /// <summary>A new texture loaded from the body.</summary>
        public UnityEngine.Texture2D DataAsTexture2D
        {
            get
            {
                var texture = new UnityEngine.Texture2D(0, 0);
                texture.LoadImage(Data);
                return texture;
            }
        }
    }
}
