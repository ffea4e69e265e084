namespace Solmeren.Cmis.Abstractions.Bindings.Messaging
{
    using System.Collections.Generic;

    using Solmeren.Cmis.Abstractions.Bindings.Internals;

    /// <summary>
    /// Create the request message for the GetContentChanges call.
    /// </summary>
    public class GetContentChangesRequest : RequestMessageExtension
    {
        /// <summary>
        /// GetContentChangesRequest
        /// </summary>
        /// <param name="repositoryId"></param>
        /// <param name="extension"></param>
        public GetContentChangesRequest(RepositoryId repositoryId, IDictionary<string, object> extension = null) : base(repositoryId, extension)
        {

        }

        /// <summary>
        /// Every optional argument is stored as given, with no range or format checks; null means
        /// "not specified" for each one.
        /// </summary>
        public GetContentChangesRequest(RepositoryId repositoryId, string changeLogToken, bool? includeProperties, string filter, bool? includePolicyIds, bool? includeAcl, long? maxItems, IDictionary<string, object> extension = null) : this(repositoryId, extension)
        {
            // A null token asks for changes from the start of the change log, going by the
            // standard's input rules.
            this.ChangeLogToken = changeLogToken;
            this.IncludeProperties = includeProperties;
            this.Filter = filter;
            this.IncludePolicyIds = includePolicyIds;
            this.IncludeAcl = includeAcl;
            // MaxItems is not checked, so zero or negative values pass through to the repository
            // unchanged.
            this.MaxItems = maxItems;
        }

        /// <summary>
        /// Gets or sets the the changeLogToken.
        /// </summary>
        /// <value>
        /// The changeLogToken.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public string ChangeLogToken { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include properties] is present in the CMIS cmis:ObjectFamily system schema.
        /// </summary>
        ///  <value>
        /// The include properties.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public bool? IncludeProperties { get; set; }

        /// <summary>
        /// Gets or sets the value of the filter.
        /// </summary>
        /// <value>
        /// The filter.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public string Filter { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include policy ids].
        /// </summary>
        /// <value>
        /// The include policy ids.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public bool? IncludePolicyIds { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [include acl].
        /// </summary>
        /// <value>
        /// The include acl.
        /// </value> 
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public bool? IncludeAcl { get; set; }

        /// <summary>
        /// Gets or sets the value of the maximum number of items in the object collection to return.
        /// </summary>
        /// <value>
        /// The maximum items.
        /// </value>
        /// <a href='http://docs.oasis-open.org/cmis/CMIS/v1.0/os/cmis-spec-v1.0.html#_Toc243905451'>2.1.15.1 Input</a>
        public long? MaxItems { get; set; }


    }
}
