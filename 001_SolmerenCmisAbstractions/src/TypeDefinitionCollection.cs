using System.Collections.ObjectModel;

namespace Solmeren.Cmis.Abstractions
{   
    #region TypeDefinitionCollection

    /// <summary>
    /// A collection containing <see cref="ITypeDefinition"/> objects.
    /// </summary>
    /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905520'>2.2.3 Collections</a>
    public class TypeDefinitionCollection: Collection<ITypeDefinition>, ITypeDefinitionCollection
    {
        #region IPagingOutput members

        /// <summary>
        /// MUST be true if the total number of items to return is greater than maxItems and more items are available; MUST be false otherwise.
        /// </summary>
        public bool HasMoreItems { get; set; }

        /// <summary>
        /// The total number of items available in the collection.
        /// If the number of items can not be determined or repositoryInfo.Capabilities.HasMoreItems is false,
        /// the response MUST have a null value for “numItems”.
        /// </summary>
        /// <value>
        /// The total number of items.
        /// </value>
        public long? NumItems { get; set; }
        #endregion
    }

    #endregion
}
