using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace XR.External
{
    /// <summary>
    /// The client of the model server at the configured address: the model listing, model files and
    /// the data of a model's items.
    /// </summary>
    public class WebClientManager
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        private readonly HttpClient _client;

        private WebClientManager(string url)
        {
            _client = new HttpClient { BaseAddress = new Uri(url.TrimEnd('/') + "/") };
        }

        public static WebClientManager Instance { get; private set; }

        public static void Create(string url)
        {
            Instance = new WebClientManager(url);
        }

        public async Task<CADFile[]> GetModelsAsync()
        {
            return JsonSerializer.Deserialize<CADFile[]>(await GetAsync("models", CancellationToken.None), _json);
        }

        public Task<byte[]> GetModelFileAsync(Guid id, CancellationToken token) => GetBytesAsync("models/" + id, token);

        /// <summary>
        /// The file of one of a model's experiences, such as a layout.
        /// </summary>
        public Task<string> GetExperienceFileAsync(Guid id, string file) => GetAsync("models/" + id + "/experiences/" + Uri.EscapeDataString(file), CancellationToken.None);

        /// <summary>
        /// Saves a layout as a new experience of a model.
        /// </summary>
        public async Task SaveExperienceAsync(Guid id, string name, string file)
        {
            using (HttpResponseMessage response = await _client.PostAsync("models/" + id + "/experiences/" + Uri.EscapeDataString(name), new StringContent(file)))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format("The server answered {0} {1} for saving {2}", (int)response.StatusCode, response.ReasonPhrase, name));
                }
            }
        }

        public async Task<Dictionary<string, string>> GetItemDataAsync(Guid id, string item)
        {
            string json = await GetAsync("models/" + id + "/items/" + Uri.EscapeDataString(item), CancellationToken.None);
            return JsonSerializer.Deserialize<Dictionary<string, string>>(json);
        }

        private async Task<string> GetAsync(string path, CancellationToken token)
        {
            return System.Text.Encoding.UTF8.GetString(await GetBytesAsync(path, token));
        }

        /// <summary>
        /// Fails with the server's status when it does not have what was asked for.
        /// </summary>
        private async Task<byte[]> GetBytesAsync(string path, CancellationToken token)
        {
            using (HttpResponseMessage response = await _client.GetAsync(path, token))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format("The server answered {0} {1} for {2}", (int)response.StatusCode, response.ReasonPhrase, path));
                }
                return await response.Content.ReadAsByteArrayAsync(token);
            }
        }
    }
}
