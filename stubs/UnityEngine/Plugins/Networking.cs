// Stand-in for UnityWebRequest (UnityEngine.Networking) and WWWForm: real HTTP requests made with HttpClient,
// synchronously inside SendWebRequest, so the coroutine that waits on the operation continues the next frame.
// A failed connection sets the error fields; nothing throws.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));

        // application/x-www-form-urlencoded body, as Unity sends a form without binary data.
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&",
            fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// The shared client keeps HttpClient's default timeout, so a server that never answers
        /// ends the request as a ConnectionError with "Request timeout"; Unity's own timeout
        /// defaults to none.
        /// </summary>
        private static readonly HttpClient client = new HttpClient();
        private byte[] body;
        private string contentType;

        public string url { get; private set; }
        public string method { get; private set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public string error { get; private set; }
        public Result result { get; private set; } = Result.InProgress;

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest
        {
            url = uri, method = "POST", body = formData.data, contentType = "application/x-www-form-urlencoded",
        };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                var request = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
                using HttpResponseMessage response = client.Send(request);
                downloadHandler.data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                result = response.IsSuccessStatusCode ? Result.Success : Result.ProtocolError;
                if (!response.IsSuccessStatusCode)
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                result = Result.ConnectionError;
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
                Debug.Log("[web] " + method + " " + url + ": " + e.Message);
            }
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        // Unity frees the native request here; this one holds nothing to free.
        public void Dispose() { }
    }
}
