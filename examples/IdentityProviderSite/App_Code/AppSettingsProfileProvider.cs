// The site's profile provider: a user's profile property is the appSettings entry
// "profile:<user>:<property>". Mono's SqliteProfileProvider is not used: it reads an
// "IsAuthenticated" entry of the settings context, which ProfileProviderAttributeStore does not set.
using System;
using System.Configuration;
using System.Web.Profile;

/// <summary>
/// Read-only: GetPropertyValues is the one override that does work. Every other member that would
/// write, delete or search profiles throws NotSupportedException.
/// </summary>
public class AppSettingsProfileProvider : ProfileProvider
{
    /// <summary>
    /// Not part of the lookup key, so all applications that read the same appSettings see the same
    /// profiles.
    /// </summary>
    public override string ApplicationName { get; set; }

    /// <summary>The values the user has; a property without an entry is left out.</summary>
    public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
    {
        var values = new SettingsPropertyValueCollection();
        foreach (SettingsProperty property in collection)
        {
            // For user u1 and property Theme the key is "profile:u1:Theme". A null UserName in the
            // context gives "profile::Theme".
            string value = ConfigurationManager.AppSettings["profile:" + context["UserName"] + ":" + property.Name];
            if (value != null)
            {
                // The value stays the raw string from config, with no conversion to the property's
                // declared type.
                values.Add(new SettingsPropertyValue(property) { PropertyValue = value });
            }
        }
        return values;
    }

    /// <summary>
    /// Writing, deleting and listing profiles all throw, so profiles can be changed only by editing
    /// appSettings.
    /// </summary>
    public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection) { throw new NotSupportedException(); }
    public override int DeleteProfiles(ProfileInfoCollection profiles) { throw new NotSupportedException(); }
    public override int DeleteProfiles(string[] usernames) { throw new NotSupportedException(); }
    public override int DeleteInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
    public override int GetNumberOfInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate) { throw new NotSupportedException(); }
    public override ProfileInfoCollection GetAllProfiles(ProfileAuthenticationOption authenticationOption, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection GetAllInactiveProfiles(ProfileAuthenticationOption authenticationOption, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection FindProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
    public override ProfileInfoCollection FindInactiveProfilesByUserName(ProfileAuthenticationOption authenticationOption, string usernameToMatch, DateTime userInactiveSinceDate, int pageIndex, int pageSize, out int totalRecords) { throw new NotSupportedException(); }
}
