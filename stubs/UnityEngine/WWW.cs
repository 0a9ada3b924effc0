// Stand-in for Unity's WWW: a real HTTP POST through the framework's HttpClient, run in the
// background; isDone turns true when the answer is in (its body is the text, whatever the status)
// or the request failed (the text stays empty).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient _client = new HttpClient();

        private readonly Task _request;
        private string _text = string.Empty;

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _request = PostAsync(url, postData, headers);
        }

        public bool isDone => _request.IsCompleted;
        public string text => isDone ? _text : string.Empty;

        private async Task PostAsync(string url, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var content = new ByteArrayContent(postData ?? new byte[0]);
                var message = new HttpRequestMessage(HttpMethod.Post, url) { Content = content };
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        {
                            content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await _client.SendAsync(message).ConfigureAwait(false))
                {
                    _text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
