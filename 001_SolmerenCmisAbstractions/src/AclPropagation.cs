namespace Solmeren.Cmis.Abstractions
{
	/// <summary>
	/// Enum for acePropagations (https://docs.oasis-open.org/cmis/CMIS/v1.1/os/CMIS-v1.1-os.html#x1-1490004).
	/// </summary>
	public enum AclPropagation
	{
		/// <summary>
		/// Underlying values follow declaration order starting at 0, so reordering members changes
		/// their numeric values.
		/// </summary>
		RepositoryDetermined,

		ObjectOnly,

		Propagate
	}
}
