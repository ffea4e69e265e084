namespace Solmeren.IdentityModel.Protocols.HomeRealmDiscovery
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// One identity provider entry of the home realm discovery JSON answer.
    /// </summary>
    [DataContract]
    public class HomeRealmDiscoveryGraph
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Uri LoginUrl { get; set; }

        [DataMember]
        public Uri ImageUrl { get; set; }

        [DataMember]
        public Uri LogoutUrl { get; set; }
    }
}
