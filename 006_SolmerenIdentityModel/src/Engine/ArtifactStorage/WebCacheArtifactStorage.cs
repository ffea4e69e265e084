namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Web;
    using Solmeren.IdentityModel.Threading;

    /// <summary>
    /// This class offers an artifact storage backed by the web cache. The artifact repository outlives the request
    /// that performed the artifact storage and it is available for later requests to contact. However, since the web
    /// cache does not reliably save artifacts across application restarts this artifact is only useful when shorter 
    /// artifact lifetime are expected, such as in the case of the lifetime of a few seconds needed for WS-Federation
    /// protocol, or other way if the configuration of the application can guarantee that the web application does not
    /// restart.
    /// </summary>
    internal class WebCacheArtifactStorage : IArtifactStorage
    {
        /// <summary>
        /// This methods storages the artifact in the web cache using the artifact id as the cache key.
        /// The cache expiration is set to match the artifact's expire time and no callback is provided 
        /// to the cache.
        /// </summary>
        /// <param name="data">Artifact's data.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result
        /// </returns>
        /// <exception cref="System.ArgumentNullException">data != null</exception>
        public IAsyncResult BeginAdd(ArtifactStorageData data, AsyncCallback callback, object state)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            
            // The cache key is the Base64 form of the id, matching BeginGet and BeginRemove;
            // Insert replaces any entry with the same key, and the absolute expiry is data.Expire.
            HttpRuntime.Cache.Insert(Convert.ToBase64String(data.Id), data, null, data.Expire, System.Web.Caching.Cache.NoSlidingExpiration);
            // Completes at once with the caller's id, because the cache insert has already run
            // synchronously.
            IAsyncResult result = new TypedCompletedAsyncResult<byte[]>(data.Id, callback, state);
            
            Contract.Ensures(result != null, "Contract.Result<IAsyncResult>() != null");
            return result;
        }

        /// <summary>
        /// Here we return the artifact id. The cache operation completed synchronously so no action 
        /// is required to cleanup async operation.
        /// </summary>
        /// <param name="result">The result of the operation returned by Begin.</param>
        /// <returns>The value of artifact id.</returns>
        /// <exception cref="System.ArgumentNullException">result != null</exception>
        public byte[] EndAdd(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            byte[] artifactId = TypedCompletedAsyncResult<byte[]>.EndWithDispose(result);

            Contract.Ensures(Contract.Result<byte[]>() != null, "Contract.Result<byte[]>() != null");
            Contract.Ensures(Contract.Result<byte[]>().Length > 0, "Contract.Result<byte[]>().Length > 0");
            return artifactId;
        }

        /// <summary>
        /// This methods removes the artifact from the web cache using the artifact id as the cache key.
        /// </summary>
        /// <param name="artifactId">Artifact's id.</param>
        /// <param name="callback">Thecallback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result.
        /// </returns>
        public IAsyncResult BeginRemove(byte[] artifactId, AsyncCallback callback, object state)
        {
            if (artifactId == null)
            {
                throw new ArgumentNullException("artifactId");
            }

            if (artifactId.Length == 0)
            {
                throw new ArgumentNullException("artifactId");
            }

            // String is needed as Cache does not work with byte arrays
            HttpRuntime.Cache.Remove(Convert.ToBase64String(artifactId));

            // Always reports one removed item, even if the key was not in the cache or had already
            // expired.
            IAsyncResult result = new TypedCompletedAsyncResult<int>(1, callback, state);
            Contract.Ensures(result != null, "Contract.Result<IAsyncResult>() != null");
            return result;
        }

        /// <summary>
        /// Ends the remove operation. The cache operation completed synchronously so no other action is required.
        /// </summary>
        /// <param name="result">The result of the operation returned by Begin.</param>
        /// <exception cref="System.ArgumentNullException">result != null</exception>
        public void EndRemove(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            TypedCompletedAsyncResult<int>.EndWithDispose(result);
        }

        /// <summary>
        /// Gets the artifact from the web cache using the artifact ID as the cache key.
        /// </summary>
        /// <param name="artifactId">Artifact's id.</param>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The async result.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">artifactId
        /// or
        /// artifactId</exception>
        public IAsyncResult BeginGet(byte[] artifactId, AsyncCallback callback, object state)
        {
            if (artifactId == null)
            {
                throw new ArgumentNullException("artifactId");
            }

            if (artifactId.Length == 0)
            {
                throw new ArgumentNullException("artifactId");
            }
            
            // String is needed as Cache does not support byte arrays
            ArtifactStorageData result = HttpRuntime.Cache.Get(Convert.ToBase64String(artifactId)) as ArtifactStorageData;
            Exception exception = null;
            if (result == null)
            {
                // The not-found exception is stored in the async result and thrown from EndGet,
                // matching how the SQL storage reports a missing row.
                exception = new ArtifactNotFoundException();
            }

            IAsyncResult asyncResult = new TypedCompletedAsyncResult<ArtifactStorageData>(result, callback, state, exception);
            
            Contract.Ensures(asyncResult != null, "Contract.Result<IAsyncResult>() != null");
            return asyncResult;
        }

        /// <summary>
        /// Here we return the artifact. The cache operation completed synchronously so no action 
        /// is required to cleanup async operation.
        /// </summary>
        /// <param name="result">The result of the operation returned by Begin.</param>
        /// <returns>The artifact.</returns>
        /// <exception cref="System.ArgumentNullException">result != null</exception>
        public ArtifactStorageData EndGet(IAsyncResult result)
        {
            if (result == null)
            {
                throw new ArgumentNullException("result");
            }

            ArtifactStorageData artifact = TypedCompletedAsyncResult<ArtifactStorageData>.EndWithDispose(result);

            return artifact;
        }

        /// <summary>
        /// Not used as web cache storage does not support timeout.
        /// </summary>
        public void Expire()
        {
        }
    }
}
