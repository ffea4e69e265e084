// Stand-in for Windows Identity Foundation 3.5 (Microsoft.IdentityModel): SignInControl, the base of passive sign-in web
// controls (a sign-in button, the sign-in events, sign-in response handling before rendering), and WebControlContainer.
namespace Microsoft.IdentityModel.Web.Controls
{
    using System;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using Microsoft.IdentityModel.Configuration;

    public enum SignInMode
    {
        /// <summary>The session is kept in the session cookie.</summary>
        Session,

        /// <summary>The user is signed in for the current request only.</summary>
        Single,
    }

    public abstract class SignInControl : CompositeControl
    {
        private ServiceConfiguration serviceConfiguration;

        public event EventHandler Click;

        public event EventHandler<RedirectingToIdentityProviderEventArgs> RedirectingToIdentityProvider;

        public event EventHandler<SecurityTokenValidatedEventArgs> SecurityTokenValidated;

        public event EventHandler<SessionSecurityTokenCreatedEventArgs> SessionSecurityTokenCreated;

        public event EventHandler SignedIn;

        /// <summary>Redirect users not yet signed in to the issuer as the page renders.</summary>
        public bool AutoSignIn
        {
            get { return this.ViewState["AutoSignIn"] != null && (bool)this.ViewState["AutoSignIn"]; }
            set { this.ViewState["AutoSignIn"] = value; }
        }

        public bool IsPersistentCookie
        {
            get { return this.ViewState["IsPersistentCookie"] != null && (bool)this.ViewState["IsPersistentCookie"]; }
            set { this.ViewState["IsPersistentCookie"] = value; }
        }

        public Orientation Orientation
        {
            get { return this.ViewState["Orientation"] == null ? Orientation.Vertical : (Orientation)this.ViewState["Orientation"]; }
            set { this.ViewState["Orientation"] = value; }
        }

        public bool RequireHttps
        {
            get { return this.ViewState["RequireHttps"] == null || (bool)this.ViewState["RequireHttps"]; }
            set { this.ViewState["RequireHttps"] = value; }
        }

        public string SignInContext
        {
            get { return this.ViewState["SignInContext"] as string ?? string.Empty; }
            set { this.ViewState["SignInContext"] = value; }
        }

        public SignInMode SignInMode
        {
            get { return this.ViewState["SignInMode"] == null ? SignInMode.Session : (SignInMode)this.ViewState["SignInMode"]; }
            set { this.ViewState["SignInMode"] = value; }
        }

        /// <summary>The configuration tokens are read and validated with; FederatedAuthentication's unless set.</summary>
        public ServiceConfiguration ServiceConfiguration
        {
            get { return this.serviceConfiguration ?? FederatedAuthentication.ServiceConfiguration; }
            set { this.serviceConfiguration = value; }
        }

        /// <summary>Set by a designer while it turns the control into a template.</summary>
        protected internal bool ConvertingToTemplate { get; set; }

        /// <summary>The sign-in button, whose click raises Click.</summary>
        protected override void CreateChildControls()
        {
            this.Controls.Clear();
            var button = new Button { ID = "signIn", Text = "Sign In" };
            button.Click += (sender, e) => this.OnClick(e);
            this.Controls.Add(button);
        }

        /// <summary>Handles a sign-in response the request may carry (SignIn) before the page renders.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (!this.DesignMode && this.Enabled && this.SignIn())
            {
                this.Visible = false;
            }
        }

        protected abstract string GetSessionTokenContext();

        /// <summary>Reads and handles a sign-in response in the current request; true if the user was signed in.</summary>
        protected abstract bool SignIn();

        protected virtual void OnClick(EventArgs e)
        {
            if (this.Click != null) this.Click(this, e);
        }

        protected virtual void OnRedirectingToIdentityProvider(RedirectingToIdentityProviderEventArgs e)
        {
            if (this.RedirectingToIdentityProvider != null) this.RedirectingToIdentityProvider(this, e);
        }

        protected virtual void OnSecurityTokenValidated(SecurityTokenValidatedEventArgs e)
        {
            if (this.SecurityTokenValidated != null) this.SecurityTokenValidated(this, e);
        }

        protected virtual void OnSessionSecurityTokenCreated(SessionSecurityTokenCreatedEventArgs e)
        {
            if (this.SessionSecurityTokenCreated != null) this.SessionSecurityTokenCreated(this, e);
        }

        protected virtual void OnSignedIn(EventArgs e)
        {
            if (this.SignedIn != null) this.SignedIn(this, e);
        }
    }

    /// <summary>The container a sign-in control's template is laid out in: the layout table inside a border table styled like the owner.</summary>
    public abstract class WebControlContainer<T> : WebControl, INamingContainer
        where T : WebControl
    {
        protected WebControlContainer(T owner)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            this.Owner = owner;
        }

        public T Owner { get; private set; }

        public Table BorderTable { get; set; }

        public Table LayoutTable { get; set; }

        protected abstract bool ConvertingToTemplate { get; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.BorderTable != null && !this.ConvertingToTemplate)
            {
                this.BorderTable.CopyBaseAttributes(this.Owner);
                this.BorderTable.ApplyStyle(this.Owner.ControlStyle);
            }
            this.RenderChildren(writer);
        }
    }
}
