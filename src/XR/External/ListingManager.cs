using System;
using System.Linq;
using System.Threading.Tasks;

namespace XR.External
{
    /// <summary>
    /// The model server's listing, kept once fetched: a model is looked up in it by id.
    /// </summary>
    public class ListingManager
    {
        private CADFile[] _models;

        public static ListingManager Instance { get; } = new ListingManager();

        /// <summary>
        /// Fetches the listing again first when asked to, or when it was never fetched.
        /// </summary>
        public async Task<AcquireCADFileResult> GetModelByIDAsync(Guid id, bool forceAcquireFromServer)
        {
            try
            {
                if (forceAcquireFromServer || _models == null)
                {
                    _models = await WebClientManager.Instance.GetModelsAsync();
                }
                return new AcquireCADFileResult { CADFile = _models.FirstOrDefault(model => model.Id == id) };
            }
            catch (Exception e)
            {
                return new AcquireCADFileResult { Error = e.Message };
            }
        }
    }
}
