/*
 * Stores artifacts in the process-wide MemoryCache.Default, keyed by the Base64 text of the
 * artifact id. Each Begin method does its work at once and returns an async result that is already
 * completed, and the matching End method unwraps and disposes it. Expiry is left to the cache,
 * which removes entries at the absolute time given when they were added.
 */
namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    using System;
    using System.Diagnostics.Contracts;
    using System.Runtime.Caching;
    using Solmeren.IdentityModel.Threading;

    class MemCacheArtifactStorage : IArtifactStorage
    {
        public IAsyncResult BeginAdd( ArtifactStorageData data, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(data != null, "data");

            // Ids {1,2,3} become the key "AQID". MemoryCache.Add does not replace an existing key,
            // and its bool result is ignored here, so adding a duplicate id keeps the old entry
            // but still reports success.
            MemoryCache.Default.Add(Convert.ToBase64String(data.Id), data, data.Expire);
            // Reads data.Id, which is a copy, so the caller's array and the cached entry stay
            // separate.
            var     toReturn = new TypedCompletedAsyncResult<byte[]>(data.Id, callback, state);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public byte[] EndAdd(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            var     toReturn           = TypedCompletedAsyncResult<byte[]>.EndWithDispose(result);
            byte[]   returnValue           = toReturn;
            Contract.Ensures(Contract.Result<byte[]>() != null);
            Contract.Ensures(Contract.Result<byte[]>().Length > 0);
            return returnValue;
        }

        public IAsyncResult BeginRemove(byte[] artifactId, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            MemoryCache.Default.Remove(Convert.ToBase64String(artifactId));
            // Remove does not fail when the key is absent, and EndRemove discards the integer in
            // the result.
            var     toReturn = new TypedCompletedAsyncResult<int>(1, callback, state);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public void EndRemove(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            TypedCompletedAsyncResult<int>.EndWithDispose(result);
        }

        public IAsyncResult BeginGet(byte[] artifactId, AsyncCallback callback, object state)
        {
            Contract.Requires<ArgumentNullException>(artifactId != null, "artifactId");
            Contract.Requires<ArgumentNullException>(artifactId.Length != 0, "artifactId");

            // The `as` cast gives null both when the key is absent and when the key holds
            // something other than ArtifactStorageData, so both cases are reported as not found.
            ArtifactStorageData data       = MemoryCache.Default.Get(Convert.ToBase64String(artifactId)) as ArtifactStorageData;
            Exception exception  = null;

            if (data == null)
            {
                // The exception is put into the completed result instead of being thrown, so
                // BeginGet itself always returns and the failure comes out at EndGet.
                exception = new ArtifactNotFoundException();
            }
            var     toReturn = new TypedCompletedAsyncResult<ArtifactStorageData>(data, callback, state, exception);
            IAsyncResult returnValue           = toReturn;
            Contract.Ensures(Contract.Result<IAsyncResult>() != null);
            return returnValue;
        }

        public ArtifactStorageData EndGet(IAsyncResult result)
        {
            Contract.Requires<ArgumentNullException>(result != null, "result");

            var     toReturn           = TypedCompletedAsyncResult<ArtifactStorageData>.EndWithDispose(result);
            ArtifactStorageData returnValue           = toReturn;
            return returnValue;
        }

        /// <summary>
        /// Nothing to do, because MemoryCache already enforces each entry's absolute expiration.
        /// </summary>
        public void Expire()
        {
        }
    }
}
