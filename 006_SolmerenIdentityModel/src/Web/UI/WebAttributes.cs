namespace Solmeren.IdentityModel.Web.UI
{
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Linq;
    using System;
 
    /// <summary>
    /// ComponentModel category attribute bound to the framework's strings.
    /// </summary>
    /// <remarks>
    /// Localizes the string if available, otherwise returns the embedded, 
    /// unlocalized resource.
    /// </remarks>
    [AttributeUsage( AttributeTargets.All )]
    sealed class WebCategoryAttribute : CategoryAttribute
    {
        internal WebCategoryAttribute(string category)
            : base(category)
        {
            // intentionally left blank
        }

        public override object TypeId
        {
            get
            {
                // Returning the base attribute's type lets TypeDescriptor treat this as the same
                // attribute as CategoryAttribute, so the two replace rather than add to each
                // other.
                return typeof( CategoryAttribute );
            }
        }

        protected override string GetLocalizedString(string value)
        {
            // The base class only knows the standard category names and returns null otherwise. If
            // the resource lookup also yields null, the category text stays as given.
            string result = base.GetLocalizedString(value);
            if (result == null)
            {
                result = UISR.ResourceManager.GetString(value, UISR.Culture);
            }
            return result;
        }
    }    

    /// <summary>
    /// ComponentModel description attribute bound to the framework's strings.
    /// </summary>
    /// <remarks>
    /// The bound value will be used as key to lookup (from an embedded resource file) the localized
    /// value.
    /// </remarks>
    [AttributeUsage( AttributeTargets.All )]
    sealed class WebDescriptionAttribute : DescriptionAttribute
    {
        bool localized;

        internal WebDescriptionAttribute(string description)
            : base(description)
        {
            // intentionally left blank
        }

        public override string Description
        {
            get
            {
                if ( !this.localized )
                {
                    // Set before the lookup so the resource is read at most once. The value passed
                    // in is the resource key and is replaced by its localized text.
                    this.localized = true;
                    this.DescriptionValue = UISR.ResourceManager.GetString(base.Description, UISR.Culture);
                }
                return base.Description;
            }
        }


        public override object TypeId
        {
            get
            {
                return typeof( DescriptionAttribute );
            }
        }
    }   
}
