namespace Solmeren.IdentityModel.Http
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Text;
    using System.Web;

    /// <summary>
    /// HTTP helpers shared by the message serializers and the web layer.
    /// </summary>
    public static class HttpUtil
    {
        /// <summary>
        /// Gets the URL without its query and fragment.
        /// </summary>
        public static Uri GetBaseUrl(Uri url)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }

            return new Uri(url.GetLeftPart(UriPartial.Path));
        }

        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }

        public static string HtmlDecode(string value)
        {
            return HttpUtility.HtmlDecode(value);
        }

        /// <summary>
        /// Copies the fields into a dictionary; of a field given several times the values are
        /// joined with commas, as NameValueCollection gives them.
        /// </summary>
        public static IDictionary<string, string> ToDictionary(NameValueCollection collection)
        {
            var result = new Dictionary<string, string>(StringComparer.Ordinal);
            if (collection != null)
            {
                foreach (string key in collection.AllKeys)
                {
                    if (key != null)
                    {
                        result[key] = collection[key];
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds an HTML page whose form posts the fields to <paramref name="action"/> as soon as
        /// it loads; without script the user presses the button.
        /// </summary>
        public static string CreatePostForm(Uri action, IDictionary<string, string> fields)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            var html = new StringBuilder();
            html.Append("<html><head><title>Working...</title></head><body onload=\"document.forms[0].submit()\">");
            html.AppendFormat(CultureInfo.InvariantCulture, "<form method=\"POST\" action=\"{0}\">", HttpUtility.HtmlAttributeEncode(action.OriginalString));
            if (fields != null)
            {
                foreach (var field in fields)
                {
                    html.AppendFormat(
                        CultureInfo.InvariantCulture,
                        "<input type=\"hidden\" name=\"{0}\" value=\"{1}\" />",
                        HttpUtility.HtmlAttributeEncode(field.Key),
                        HttpUtility.HtmlAttributeEncode(field.Value));
                }
            }

            html.Append("<noscript><p>Script is disabled. Click Submit to continue.</p><input type=\"submit\" value=\"Submit\" /></noscript>");
            html.Append("</form></body></html>");
            return html.ToString();
        }
    }
}
