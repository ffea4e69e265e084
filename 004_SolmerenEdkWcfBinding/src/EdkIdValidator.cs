/*
 * Checks the text of CMIS ids against fixed anchored patterns: a RepositoryId against
 * RepositoryIdRegex, and any other ObjectId against ObjectIdRegex. A null argument throws, and a
 * mismatch returns false.
 */
using System;
using System.Dynamic;
using System.Text.RegularExpressions;
using Solmeren.Cmis.Abstractions.Bindings;

namespace Solmeren.Edk.WcfBinding
{
    internal sealed class EdkIdValidator : ICmisIdValidator
    {
        /// <summary>
        /// Expects a six-digit segment, a DOC, FLD or REL prefix, and a hyphen with a 10- or
        /// 7-digit id. An optional version with single-digit major and minor may follow, so
        /// URN:IVIS:123456:DOC-0000012345-V1.2 matches.
        /// </summary>
        private static readonly Regex ObjectIdRegex =
            new Regex(@"^(URN:IVIS:[0-9]{6}:){1}(?'prefix'(?'doc'DOC)|(?'folder'FLD)|(?'relation'REL)){1}(-(?'id'[0-9]{10}|[0-9]{7})){1}(?'version'-[V](?'major'[0-9]{1}).(?'minor'[0-9]{1})){0,1}$", RegexOptions.Compiled);

        private static readonly Regex RepositoryIdRegex =
            new Regex(@"^(URN:IVIS:[0-9]{6}:EDK-)(?'RepNum'[0-9]{10}|[0-9]{7})$");

        public bool Validate(ObjectId objectId)
        {
            if (objectId == null)
            {
                throw new ArgumentNullException("objectId");
            }

            var repositoryId = objectId as RepositoryId;
            if (repositoryId != null)
            {
                if (!RepositoryIdRegex.Match(repositoryId.Id).Success)
                {
                    return false;
                }
            }
            else
            {
                if (!ObjectIdRegex.Match(objectId.Id).Success)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
