// Stand-in for the Unity engine's UnityWebRequest: a real GET over System.Net.Http whose result
// arrives on the frame loop; a texture download reads the picture's size from its PNG header.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture
        {
            get
            {
                // This stub reads only the width and height, from a PNG header's bytes 16 and 20,
                // and gives an 8 by 8 texture for anything that is not a PNG; Unity decodes PNG or
                // JPG data into the texture.
                bool png = data != null && data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
                return png ? new Texture2D(BigEndian(16), BigEndian(20)) : new Texture2D(8, 8);
            }
        }

        int BigEndian(int at) { return data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3]; }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        public UnityWebRequest(string url) { this.url = url; }
        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            FrameLoop.BeginExternal();
            Task.Run(async () =>
            {
                long code = 0; byte[] body = null; string failure = null;
                try
                {
                    using (HttpResponseMessage answer = await client.GetAsync(url))
                    {
                        code = (long)answer.StatusCode;
                        body = await answer.Content.ReadAsByteArrayAsync();
                        if (code >= 400) failure = "HTTP/1.1 " + code + " " + answer.ReasonPhrase;
                    }
                }
                catch (Exception e) { failure = e.Message; }
                FrameLoop.Post(() =>
                {
                    responseCode = code;
                    downloadHandler.data = body;
                    error = failure;
                    isNetworkError = code == 0;
                    isDone = true;
                    op.Complete();
                });
                FrameLoop.EndExternal();
            });
            return op;
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() }; }
    }
}
