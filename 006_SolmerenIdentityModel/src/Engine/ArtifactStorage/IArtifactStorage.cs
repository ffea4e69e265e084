using System;

namespace Solmeren.IdentityModel.Engine.ArtifactStorage
{
    /// <summary>
    /// Supports storing and retrieving artifacts.
    /// </summary>
    public interface IArtifactStorage
    {
        /// <summary>
        /// Initiates an asynchronous call to add a SAML message to the storage container.
        /// </summary>
        /// <param name="data">Data to be add to the storage container.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate that references the method to invoke when the operation completes.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous read, which could still be pending.</returns>
        IAsyncResult BeginAdd(ArtifactStorageData data, AsyncCallback callback, object state);

        /// <summary>
        /// Processes asynchronous calls to add a SAML message to the storage container.
        /// </summary>
        /// <param name="result">The reference to the pending asynchronous request to finish.</param>
        /// <returns>Id of the artifact stored.</returns>
        byte[] EndAdd(IAsyncResult result);

        /// <summary>
        /// Initiates an asynchronous call to remove a SAML message to the storage container.
        /// </summary>
        /// <param name="artifactId">The identifier of the artifact to remove.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate that references the method to invoke when the operation completes.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous read, which could still be pending.</returns>
        IAsyncResult BeginRemove(byte[] artifactId, AsyncCallback callback, object state);

        /// <summary>
        /// Processes asynchronous calls to remove a SAML message to the storage container.
        /// </summary>
        /// <param name="result">The reference to the pending asynchronous request to finish.</param>
        void EndRemove(IAsyncResult result);

        /// <summary>
        /// Initiates an asynchronous call to get a SAML message from the storage container.
        /// </summary>
        /// <param name="artifactId">The identifier of the artifact to process.</param>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate that references the method to invoke when the operation completes.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous read request from other requests.</param>
        /// <returns>An <see cref="IAsyncResult"/> object that represents the asynchronous read, which could still be pending.</returns>
        IAsyncResult BeginGet(byte[] artifactId, AsyncCallback callback, object state);

        /// <summary>
        /// Processes asynchronous calls to get a SAML message from the storage container.
        /// </summary>
        /// <param name="result">The reference to the pending asynchronous request to finish.</param>
        /// <returns>Artifact attached to the requested identifier.</returns>
        ArtifactStorageData EndGet(IAsyncResult result);

        /// <summary>
        /// Expires all artifacts if the backing store supports this.
        /// </summary>
        void Expire();
    }
}
