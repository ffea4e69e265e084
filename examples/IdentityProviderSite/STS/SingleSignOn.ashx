<%@ WebHandler Language="C#" Class="Solmeren.IdentityModel.Service.HomeRealmDiscovery.SingleSignOnHandler" %>
