using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace XR.External
{
    /// <summary>
    /// Keeps the files downloaded from the model server in a cache folder, so each is fetched once.
    /// </summary>
    public class FileCacheManager
    {
        public string CachePath { get; } = Path.Combine(Application.temporaryCachePath, "Files");

        /// <summary>
        /// The path of the file in the cache, downloaded first when it is not there.
        /// </summary>
        public async Task<string> GetFileAsync(CADFile file, CancellationToken token)
        {
            string path = Path.Combine(CachePath, file.Id.ToString());
            if (!File.Exists(path))
            {
                byte[] content = await WebClientManager.Instance.GetModelFileAsync(file.Id, token);
                Directory.CreateDirectory(CachePath);
                await File.WriteAllBytesAsync(path, content, token);
            }
            return path;
        }

        /// <summary>
        /// The data the server holds on one item of a model.
        /// </summary>
        public Task<Dictionary<string, string>> RequestItemDataAsync(Guid id, string item)
        {
            return WebClientManager.Instance.GetItemDataAsync(id, item);
        }
    }
}
