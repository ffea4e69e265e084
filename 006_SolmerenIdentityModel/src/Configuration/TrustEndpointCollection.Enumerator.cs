namespace Solmeren.IdentityModel.Configuration {
	using System.Collections.Generic;

	public partial class TrustEndpointCollection {

		/// <summary>
		/// Enumerates the endpoints typed, so that "foreach (var endpoint in ...)" reads their members.
		/// </summary>
		public new IEnumerator<TrustEndpointElement> GetEnumerator() {
			for (int i = 0; i < this.Count; i++) {
				yield return (TrustEndpointElement)this.BaseGet(i);
			}
		}
	}
}
