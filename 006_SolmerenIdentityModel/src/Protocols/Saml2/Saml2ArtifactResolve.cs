/*
 * Holds the artifact of a samlp:ArtifactResolve request. Both the constructor and the Artifact
 * setter use code contracts to require a non-null, non-empty string, and report a failure as
 * ArgumentNullException.
 */
namespace Solmeren.IdentityModel.Protocols.Saml2
{
    using System;
    using System.Diagnostics.Contracts;

    /// <summary>
    /// samlp:ArtifactResolve.
    /// </summary>
    internal class Saml2ArtifactResolve : Saml2Request
    {
        private string artifact;

        public Saml2ArtifactResolve(string artifact)
        {
            Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(artifact), "artifact");
            this.artifact = artifact;
        }

        public string Artifact
        {
            get { return this.artifact; }
            set
            {
                Contract.Requires<ArgumentNullException>(!string.IsNullOrEmpty(value), "value");
                this.artifact = value;
            }
        }
    }
}
