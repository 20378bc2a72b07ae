using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace XR.External
{
    /// <summary>
    /// The client of the model server at the configured address: the model listing, model files and
    /// the data of a model's items.
    /// </summary>
    public class WebClientManager
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter(), new Vector3Converter() } };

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

        /// <summary>
        /// The comments on a component of a model and on the components under it.
        /// </summary>
        public async Task<SessionComment[]> GetCommentsAsync(Guid modelId, string component)
        {
            string json = await GetAsync("models/" + modelId + "/comments?component=" + Uri.EscapeDataString(component), CancellationToken.None);
            return JsonSerializer.Deserialize<SessionComment[]>(json, _json);
        }

        /// <summary>
        /// Uploads a comment with its picture, audio or video (none for text); the server gives it
        /// its id and date, and answers the comment it keeps.
        /// </summary>
        public async Task<SessionComment> UploadCommentAsync(Guid modelId, SessionComment comment, byte[] media)
        {
            string body = JsonSerializer.Serialize(new { Comment = comment, Media = media }, _json);
            using (HttpResponseMessage response = await _client.PostAsync("models/" + modelId + "/comments", new StringContent(body)))
            {
                if (!response.IsSuccessStatusCode)
                {
                    throw new HttpRequestException(string.Format("The server answered {0} {1} for the comment", (int)response.StatusCode, response.ReasonPhrase));
                }
                return JsonSerializer.Deserialize<SessionComment>(await response.Content.ReadAsStringAsync(), _json);
            }
        }

        /// <summary>
        /// The sessions saved on the server, or the error that stopped the listing.
        /// </summary>
        public async Task<(SessionData[], string)> GetSavedSessionsAsync(bool includeShared, CancellationToken token)
        {
            try
            {
                return (JsonSerializer.Deserialize<SessionData[]>(await GetAsync("sessions", token), _json), null);
            }
            catch (Exception e)
            {
                return (null, e.Message);
            }
        }

        /// <summary>
        /// Saves a session with its model and experience; gives the error, or null once saved.
        /// </summary>
        public async Task<string> SaveSessionAsync(string name, Guid modelId, string experienceName)
        {
            string body = JsonSerializer.Serialize(new SessionData { name = name, modelId = modelId, experienceName = experienceName }, _json);
            using (HttpResponseMessage response = await _client.PostAsync("sessions", new StringContent(body)))
            {
                return response.IsSuccessStatusCode ? null : string.Format("The server answered {0} {1} for saving {2}", (int)response.StatusCode, response.ReasonPhrase, name);
            }
        }

        public Task<byte[]> GetCommentMediaAsync(Guid modelId, Guid commentId) => GetBytesAsync("models/" + modelId + "/comments/" + commentId, CancellationToken.None);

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
    
        /// <summary>
        /// A point as the server keeps it: [x, y, z].
        /// </summary>
        private sealed class Vector3Converter : JsonConverter<Vector3>
        {
            public override Vector3 Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                float[] xyz = JsonSerializer.Deserialize<float[]>(ref reader);
                return new Vector3(xyz[0], xyz[1], xyz[2]);
            }

            public override void Write(Utf8JsonWriter writer, Vector3 value, JsonSerializerOptions options)
            {
                JsonSerializer.Serialize(writer, new[] { value.x, value.y, value.z });
            }
        }
    }
}
