using System.Net.Http;

namespace PeldaVia.CustomObject
{
    /// <summary>HTTP client of a picture box; Request is the request in flight (the image size request).</summary>
    public class CustomizeXHttpClient : HttpClient
    {
        /// <summary>
        /// Set just before SendAsync by SubReSizePictureBoxByUrl; each resize call replaces it.
        /// </summary>
        public HttpRequestMessage Request { get; set; }
    }
}
