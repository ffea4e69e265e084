namespace Solmeren.Cmis.Abstractions
{
    /// <summary>
    /// Provides informations about a policy type.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("PolicyTypeDefinition ( BaseId={TypeId} Id={Id} DisplayName={DisplayName} [Extensions.Count={Extensions.Count}])")]
    public class PolicyTypeDefinition : TypeDefinitionBase, IPolicyTypeDefinition
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Solmeren.Cmis.Abstractions.PolicyTypeDefinition"/> class.
		/// </summary>
        public PolicyTypeDefinition ()
		{
			// This is the only constructor, so every instance starts as a policy type.
			BaseTypeId = BaseTypeId.CmisPolicy;
		}
    }
}
