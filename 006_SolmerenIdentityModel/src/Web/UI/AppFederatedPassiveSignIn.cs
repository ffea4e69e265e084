using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.IO;
using System.IdentityModel.Tokens;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.Design;
using System.Web.UI.Design.WebControls;
using System.Web.UI.WebControls;
using System.Xml;
using System.Collections.Generic;

using Microsoft.IdentityModel.Claims;
using Microsoft.IdentityModel.Configuration;
using Microsoft.IdentityModel.Protocols.WSFederation;
using Microsoft.IdentityModel.Protocols.WSTrust;
using Microsoft.IdentityModel.Tokens;
using Microsoft.IdentityModel.Web;
using Microsoft.IdentityModel.Web.Configuration;
using Microsoft.IdentityModel.Web.Controls;

using Diagnostic;

using Solmeren.IdentityModel.Protocols.WSTrust;


namespace Solmeren.IdentityModel.Web.UI
{
    /// <summary>
    /// Signs the user in using passive federation.
    /// </summary>
    [Bindable(false)]
    [DefaultEvent("SignedIn")]
    [Designer(typeof(CompositeControlDesigner))]
    public class AppFederatedPassiveSignIn : SignInControl
    {
        /// <summary>
        /// Reads the base class's non-public ConvertingToTemplate property by reflection; if that
        /// property is absent the lookup returns null and the call throws.
        /// </summary>
        private static class SignInControlExtension
        {
            internal static bool ConvertingToTemplate(SignInControl control)
            {
                PropertyInfo convertingToTemplateProperty = typeof(SignInControl).GetProperty("ConvertingToTemplate", BindingFlags.NonPublic | BindingFlags.Instance);
                return (bool)convertingToTemplateProperty.GetValue(control, null);
            }


        }


        private System.Web.UI.WebControls.ListControl listControl;
        // Members
        private WSFederationAuthenticationModule fam;

        /// <summary>
        /// Set only in design mode, once Init has run, so the designer warnings below do not fire
        /// while markup is first loaded.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Prefix put in front of the sign-out URL to build the session token context.
        /// </summary>
        private static readonly string SessionTokenContextPrefix = "(" + typeof(WSFederationAuthenticationModule).Name + ")";

        /// <summary>
        /// The <typeparam name="AppFederatedPassiveSignIn"/> constructor."
        /// </summary>
        public AppFederatedPassiveSignIn()
        {
            this.Init += this.OnInit;
        }

        /// <summary>
        /// Controls which authentication type should be requested. Configured under microsoft.identityModel/service/federatedAuthentication/wsFederation.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_AuthenticationType")]
        [DefaultValue("")]
        public string AuthenticationType
        {
            get
            {
                return this.ViewState["AuthenticationType"] as string ?? string.Empty;
            }

            set
            {
                // Warns in the designer when this value would be overridden by configuration; the
                // value is stored anyway.
                this.ValidateProperty("AuthenticationType");
                this.ViewState["AuthenticationType"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the freshness of the signin.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Freshness")]
        [DefaultValue("")]
        public string Freshness
        {
            get
            {
                return this.ViewState["Freshness"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Freshness");
                this.ViewState["Freshness"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the realm the user should sign into.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_HomeRealm")]
        [DefaultValue("")]
        [UrlProperty]
        public string HomeRealm
        {
            get
            {
                return this.ViewState["HomeRealm"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("HomeRealm");
                this.ViewState["HomeRealm"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL of the Trusted Security Token Service.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Issuer")]
        [DefaultValue("")]
        [UrlProperty]
        public string Issuer
        {
            get
            {
                return this.ViewState["Issuer"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Issuer");
                this.ViewState["Issuer"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the SAML policy to apply.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Policy")]
        [DefaultValue("")]
        public string Policy
        {
            get
            {
                return this.ViewState["Policy"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Policy");
                this.ViewState["Policy"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the desired realm to access that origninated the request.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Realm")]
        [DefaultValue("")]
        public string Realm
        {
            get
            {
                return this.ViewState["Realm"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Realm");
                this.ViewState["Realm"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the URL to which responses will be posted.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Reply")]
        [DefaultValue("")]
        public string Reply
        {
            get
            {
                return this.ViewState["Reply"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Reply");
                this.ViewState["Reply"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the parameters of the request, if any should be added to the request.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Request")]
        [DefaultValue("")]
        public string Request
        {
            get
            {
                return this.ViewState["Request"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Request");
                this.ViewState["Request"] = value;
            }
        }

        /// <summary>
        /// Gets or sets an indirect reference to the request parameters.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_RequestPtr")]
        [DefaultValue("")]
        public string RequestPtr
        {
            get
            {
                return this.ViewState["RequestPtr"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("RequestPtr");
                this.ViewState["RequestPtr"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the desired resources to access.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_Resource")]
        [DefaultValue("")]
        public string Resource
        {
            get
            {
                return this.ViewState["Resource"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("Resource");
                this.ViewState["Resource"] = value;
            }
        }

        /// <summary>
        /// Gets or sets additional query string parameters to add to the redirect query string.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_SignInQueryString")]
        [DefaultValue("")]
        public string SignInQueryString
        {
            get
            {
                return this.ViewState["SignInQueryString"] as string ?? string.Empty;
            }

            set
            {
                this.ValidateProperty("SignInQueryString");
                this.ViewState["SignInQueryString"] = value;
            }
        }

        /// <summary>
        /// Gets or sets whether or not the settings of wsFederation from the configuration should be used for the FAM.
        /// </summary>
        [WebCategory("Category_FederatedPassive")]
        [WebDescription("SignIn_UseFederationPropertiesFromConfiguration")]
        [Themeable(false)]
        [DefaultValue(false)]
        public bool UseFederationPropertiesFromConfiguration
        {
            get
            {
                // Not set in view state means false.
                return this.ViewState["UseFederationPropertiesFromConfiguration"] != null && (bool)this.ViewState["UseFederationPropertiesFromConfiguration"];
            }

            set
            {
                // Shown in the designer only when the option is turned on after initialization.
                if (this.DesignMode && this.initialized && value)
                {
                    System.Windows.Forms.MessageBox.Show(UISR.SignIn_UseFederationPropertiesSet, UISR.SignIn_Property_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }

                this.ViewState["UseFederationPropertiesFromConfiguration"] = value;
            }
        }

        internal string ContextData
        {
            get
            {
                return this.ViewState["ContextData"] as string ?? string.Empty;
            }

            set
            {
                this.ViewState["ContextData"] = value;
            }
        }

        internal string Wctx
        {
            get
            {
                return this.ViewState["Wctx"] as string ?? string.Empty;
            }

            set
            {
                this.ViewState["Wctx"] = value;
            }
        }

        /// <summary>
        /// Container holding the template's child controls, including the choice list.
        /// </summary>
        private class AppFederatedPassiveSignInContainer : WebControlContainer<SignInControl>
        {
            // Constructors
            internal AppFederatedPassiveSignInContainer(SignInControl owner)
                : base(owner)
            {
            }


            // Members
            /// <summary>
            /// Gets the active <see cref="System.Web.UI.WebControls.IButtonControl"/>.
            /// </summary>
            internal System.Web.UI.WebControls.IButtonControl Button { get; set; }

            /// <summary>
            /// Gets the title <see cref="Literal"/>.
            /// </summary>
            internal System.Web.UI.WebControls.Literal Title { get; set; }

            /// <summary>
            /// Gets the create user icon <see cref="Image"/>.
            /// </summary>
            internal System.Web.UI.WebControls.Image CreateUserIcon { get; set; }

            /// <summary>
            /// Gets the <see cref="HyperLink">link</see> to the create user page.
            /// </summary>
            internal System.Web.UI.WebControls.HyperLink CreateUserLink { get; set; }

            /// <summary>
            /// Gets the separator <see cref="LiteralControl"/> used between the <see cref="CreateUserLink"/> and the <see cref="HelpPageLink"/>.
            /// </summary>
            internal System.Web.UI.LiteralControl CreateUserLinkSeparator { get; set; }

            /// <summary>
            /// Gets the label <see cref="Control"/> hosting the error text.
            /// </summary>
            internal System.Web.UI.Control ErrorTextLabel { get; set; }

            /// <summary>
            /// Gets the help page icon <see cref="Image"/>.
            /// </summary>
            internal System.Web.UI.WebControls.Image HelpPageIcon { get; set; }

            /// <summary>
            /// Gets the <see cref="HyperLink">link</see> to the help page.
            /// </summary>
            internal System.Web.UI.WebControls.HyperLink HelpPageLink { get; set; }

            /// <summary>
            /// Gets the <see cref="WebControl"/> for remembering the user.
            /// </summary>
            internal System.Web.UI.WebControls.WebControl RememberMeCheckBox { get; set; }

            /// <summary>
            /// Gets the active <see cref="WebControl"/>.
            /// </summary>
            internal System.Web.UI.WebControls.WebControl ActiveButton
            {
                get
                {
                    return this.Button as System.Web.UI.WebControls.WebControl;
                }
            }
            internal System.Web.UI.WebControls.ListControl ChoiseList { get; set; }
            protected override bool ConvertingToTemplate
            {
                get { return AppFederatedPassiveSignIn.SignInControlExtension.ConvertingToTemplate(this.Owner); }
            }
        }

        private class AppFederatedPassiveSignInTemplate : ITemplate
        {

            /// <summary>
            /// Table that, without its own ID, renders the client ID of the ancestor parentLevel
            /// levels up, so the outer element carries an ID on the client.
            /// </summary>
            private class BorderTable : Table
            {
                private int parentLevel;


                internal BorderTable()
                    : this(1)
                {
                }

                internal BorderTable(int parentLevel)
                {
                    this.parentLevel = parentLevel;
                }


                protected override void AddAttributesToRender(HtmlTextWriter writer)
                {
                    Contract.Requires(writer != null);

                    base.AddAttributesToRender(writer);
                    string ancestorID = this.GetParentID();
                    if (ancestorID != null)
                    {
                        writer.AddAttribute(HtmlTextWriterAttribute.Id, ancestorID);
                    }
                }

                private string GetParentID()
                {
                    // If this table does not have its own ID, use the ID of an ancestor control...
                    if (this.ID == null)
                    {
                        // Go up the chain of ancestors...
                        Control parent = this;
                        // Stops early when the tree runs out; then no ID is written.
                        for (int i = 0; i < this.parentLevel; i++)
                        {
                            // ...to find...
                            parent = parent.Parent;

                            if (parent == null)
                            {
                                // ...that we have run out of ancestors...
                                break;
                            }
                        }

                        if (parent != null &&
                            !string.IsNullOrEmpty(parent.ID))
                        {
                            // ...and if an ancestor with an ID was found use generate an ID Based on that ancestor
                            return parent.ClientID;
                        }
                    }

                    return null;
                }
            }

            /// <summary>
            /// Row left out of the markup when none of its cells is visible.
            /// </summary>
            private class DisappearingTableRow : TableRow
            {


                protected override void Render(HtmlTextWriter writer)
                {
                    Contract.Requires(writer != null);

                    bool renderRow = false;
                    // the row should only be rendered if at least one cell is visible
                    foreach (TableCell cell in this.Cells)
                    {
                        if (cell.Visible == true)
                        {
                            renderRow = true;
                            break;
                        }
                    }
                    if (renderRow == true)
                    {
                        base.Render(writer);
                    }
                }

            }


            // Constructors
            internal AppFederatedPassiveSignInTemplate(SignInControl owner, System.Web.UI.WebControls.IButtonControl button, System.Web.UI.WebControls.ListControl list)
            {
                this.Owner = owner;
                this.Button = button;
                this.List = list;
            }

            internal SignInControl Owner { get; private set; }
            internal System.Web.UI.WebControls.IButtonControl Button { get; private set; }
            internal System.Web.UI.WebControls.ListControl List { get; private set; }


            public void InstantiateIn(Control container)
            {
                AppFederatedPassiveSignInContainer signInControlContainer = (AppFederatedPassiveSignInContainer)container;
                this.CreateControls(signInControlContainer);
                this.LayoutControls(signInControlContainer);
            }

            private void CreateControls(AppFederatedPassiveSignInContainer signInContainer)
            {
                Contract.Requires(signInContainer != null);

                // User name label
                signInContainer.Title = new System.Web.UI.WebControls.Literal();

                // Image button
                signInContainer.Button = this.Button;

                // Link button
                signInContainer.CreateUserLink = new System.Web.UI.WebControls.HyperLink();

                // Label name label
                signInContainer.CreateUserLinkSeparator = new System.Web.UI.LiteralControl();

                // Link button
                signInContainer.HelpPageLink = new System.Web.UI.WebControls.HyperLink();

                // Label controls
                signInContainer.ErrorTextLabel = new System.Web.UI.WebControls.Literal();

                // Create user icon
                signInContainer.HelpPageIcon = new System.Web.UI.WebControls.Image();

                // Remember me icon
                signInContainer.CreateUserIcon = new System.Web.UI.WebControls.Image();

                // Remember me check box
                signInContainer.RememberMeCheckBox = new System.Web.UI.WebControls.CheckBox { ID = "rememberMe" };

                signInContainer.ChoiseList = List;
            }

            private void LayoutControls(AppFederatedPassiveSignInContainer signInContainer)
            {
                Contract.Requires(signInContainer != null);

                if (this.Owner.Orientation == Orientation.Vertical)
                {
                    this.LayoutVertical(signInContainer);
                }
                else
                {
                    this.LayoutHorizontal(signInContainer);
                }
            }

            private void LayoutVertical(AppFederatedPassiveSignInContainer signInContainer)
            {
                Contract.Requires(signInContainer != null);

                // Layout
                Table _LayoutTable = new Table { CellPadding = 0 };

                // Title Row
                TableRow titleRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell titleCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                titleCell.Controls.Add(signInContainer.Title);

                // Assemble row: Title
                titleRow.Cells.Add(titleCell);

                _LayoutTable.Rows.Add(titleRow);

                // Button row
                TableRow buttonRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell buttonCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                buttonCell.Controls.Add(signInContainer.ActiveButton);

                // Assemble row: Button
                buttonRow.Cells.Add(buttonCell);

                _LayoutTable.Rows.Add(buttonRow);

                // Remember me row
                TableRow rememberMeRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell rememberMeCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                rememberMeCell.Controls.Add(signInContainer.RememberMeCheckBox);

                // Assemble row: Remember me
                rememberMeRow.Cells.Add(rememberMeCell);

                _LayoutTable.Rows.Add(rememberMeRow);

                // Label row
                TableRow statusRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell statusCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                statusCell.Controls.Add(signInContainer.ErrorTextLabel);

                // Assemble row: Label
                statusRow.Cells.Add(statusCell);

                _LayoutTable.Rows.Add(statusRow);

                // Help link row
                TableRow helpLinkRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell helpLinkCell = new TableCell();
                helpLinkCell.Controls.Add(signInContainer.CreateUserIcon);
                helpLinkCell.Controls.Add(signInContainer.CreateUserLink);
                helpLinkCell.Controls.Add(signInContainer.CreateUserLinkSeparator);
                signInContainer.CreateUserLinkSeparator.Text = "<br />";
                helpLinkCell.Controls.Add(signInContainer.HelpPageIcon);
                helpLinkCell.Controls.Add(signInContainer.HelpPageLink);

                // Assemble row: Help link
                helpLinkRow.Cells.Add(helpLinkCell);

                _LayoutTable.Rows.Add(helpLinkRow);

                signInContainer.LayoutTable = _LayoutTable;

                // The element that rounds the border. This element has to be different and separate from 
                // the element with the padding.
                Table _BorderTable;
                // While converting to a template a plain Table is used, so no ancestor ID is
                // copied into the template.
                if (AppFederatedPassiveSignIn.SignInControlExtension.ConvertingToTemplate(this.Owner))
                {
                    _BorderTable = new Table();
                }
                else
                {
                    // Level 2 reaches the owning control through the container holding this table.
                    _BorderTable = new BorderTable(2);
                }
                TableRow borderRow = new TableRow();
                TableCell borderCell = new TableCell();

                borderCell.Controls.Add(_LayoutTable);
                borderRow.Cells.Add(borderCell);

                _BorderTable.Rows.Add(borderRow);

                signInContainer.BorderTable = _BorderTable;

                signInContainer.Controls.Add(_BorderTable);
            }

            private void LayoutHorizontal(AppFederatedPassiveSignInContainer signInContainer)
            {
                Contract.Requires(signInContainer != null);

                // Layout
                Table _LayoutTable = new Table { CellPadding = 0 };

                // Title row
                TableRow titleRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell titleCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                titleCell.Controls.Add(signInContainer.Title);

                // Assemble row: Title
                titleRow.Cells.Add(titleCell);

                _LayoutTable.Rows.Add(titleRow);

                // Button row
                TableCell buttonCell = new TableCell { HorizontalAlign = HorizontalAlign.Center };
                buttonCell.Controls.Add(signInContainer.ActiveButton);

                // Assemble row: Button
                titleRow.Cells.Add(buttonCell);


                // Remember me row
                TableRow rememberMeRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                // Spans the title and button cells that share the first row in horizontal layout.
                TableCell rememberMeCell = new TableCell { ColumnSpan = 2 };
                rememberMeCell.Controls.Add(signInContainer.RememberMeCheckBox);

                // Assemble row: Remember me
                rememberMeRow.Cells.Add(rememberMeCell);

                _LayoutTable.Rows.Add(rememberMeRow);

                // Label row
                TableRow statusRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell statusCell = new TableCell { ColumnSpan = 2 };
                statusCell.Controls.Add(signInContainer.ErrorTextLabel);

                // Assemble row: Label
                statusRow.Cells.Add(statusCell);

                _LayoutTable.Rows.Add(statusRow);

                // Help link row
                TableRow helpLinkRow = new AppFederatedPassiveSignInTemplate.DisappearingTableRow();
                TableCell helpLinkCell = new TableCell { ColumnSpan = 2 };
                helpLinkCell.Controls.Add(signInContainer.CreateUserIcon);
                helpLinkCell.Controls.Add(signInContainer.CreateUserLink);
                // A space separates the links in horizontal layout, where vertical layout uses a
                // line break.
                signInContainer.CreateUserLinkSeparator.Text = " ";
                helpLinkCell.Controls.Add(signInContainer.CreateUserLinkSeparator);
                helpLinkCell.Controls.Add(signInContainer.HelpPageIcon);
                helpLinkCell.Controls.Add(signInContainer.HelpPageLink);

                // Assemble row: Help link
                helpLinkRow.Cells.Add(helpLinkCell);

                _LayoutTable.Rows.Add(helpLinkRow);

                signInContainer.LayoutTable = _LayoutTable;

                // The element that rounds the border. This element has to be different and separate from 
                // the element with the padding.
                Table _BorderTable;
                if (AppFederatedPassiveSignIn.SignInControlExtension.ConvertingToTemplate(this.Owner))
                {
                    _BorderTable = new Table();
                }
                else
                {
                    _BorderTable = new BorderTable(2);
                }
                TableRow borderRow = new TableRow();
                TableCell borderCell = new TableCell();

                borderCell.Controls.Add(_LayoutTable);
                borderRow.Cells.Add(borderCell);

                _BorderTable.Rows.Add(borderRow);

                signInContainer.BorderTable = _BorderTable;

                signInContainer.Controls.Add(_BorderTable);
            }
        }

        /// <summary>
        /// Sets the design-time data of the control.
        /// </summary>
        protected override void SetDesignModeState(IDictionary data)
        {
            base.SetDesignModeState(data);
        }


        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // The list binds to RefId and Label of the choice items and stays hidden until a
            // response carries a choice challenge.
            this.listControl = new System.Web.UI.WebControls.DropDownList();
            this.listControl.DataValueField = "RefId";
            this.listControl.DataTextField = "Label";
            this.listControl.Visible = false;
            this.Controls.Add(this.listControl);

        }
        /// <summary>
        /// Contributes the container tags HTML to the <see cref="HtmlTextWriter"/> for rendering.
        /// </summary>
        /// <param name="writer">The <see cref="HtmlTextWriter"/> that renders the markup.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            base.Render(writer);
        }

        /// <summary>
        /// Defines the Session Token context used to distinguish between sessions started by the signin control.
        /// </summary>
        /// <returns>The defined session token context.</returns>
        protected override string GetSessionTokenContext()
        {
            // Throws when no issuer is configured, since the context is built from the issuer's
            // sign-out URL.
            string issuer = this.GetParameterValue("Issuer") as string;

            if (string.IsNullOrEmpty(issuer))
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation("ID5002");
            }

            // Parameters used for sign-out are identified in the session token context
            return SessionTokenContextPrefix + WSFederationAuthenticationModule.GetFederationPassiveSignOutUrl(issuer, string.Empty, string.Empty);
        }

        /// <summary>
        /// Initializes the WIF FAM for a signin and handles a signin response if it exists.
        /// </summary>
        /// <returns>true if a signin response is detected.</returns>
        protected override bool SignIn()
        {
            // This method is called from OnLoad function of WebControl and hence does not wait for any event from user to happen.
            // It should just initiate the FAM so that it looks for the signin response in the incoming Request and if it finds the same, writes out a session cookie.
            // This needs to be done in OnLoad (and not OnClick) because until the session cookie is written out in the response (which can only happen here),
            // redirect to IDP will keep happening. The step of redirecting the user to the IDP will be performed in OnClick.
            HttpRequest request = this.Page.Request;

            // Runs on every load, not only after a click: the session cookie can only be written
            // while handling the posted sign-in response, so until it is written the user would
            // keep being sent back to the provider.
            if (this.fam != null && this.fam.CanReadSignInResponse(request, true))
            {
                // The wctx posted back is parsed as a query string; "id" names the control that
                // started the request and "rm" carries the remember-me flag used below.
                NameValueCollection parameters = HttpUtility.ParseQueryString(request.Form["wctx"]);

                // We want to get out of this loop if we are not processing the response that we should be taking care of here.
                // In case of Form Post Response, the WCTX that we sent on the Request is passed back in the Request and that should match with what we got
                if (!StringComparer.Ordinal.Equals(UniqueID, parameters["id"]))
                {
                    // Another control on the page, or another request, owns this response; leave
                    // it for that control and report no sign-in.
                    return false;
                }


                SignInResponseMessage wsFederationMessage = this.fam.GetSignInResponseMessage(request);

                WSTrustSerializationContext serializationContext = new WSTrustSerializationContext(this.ServiceConfiguration.SecurityTokenHandlerCollectionManager);

                WSFederationSerializer responseSerializer = null;

                // The response XML is read only far enough to learn the root namespace, which
                // picks the WS-Trust serializer pair; the full parse happens in CreateResponse
                // after the reader is closed.
                using (XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(Encoding.UTF8.GetBytes(wsFederationMessage.Result), XmlDictionaryReaderQuotas.Max))
                {
                    reader.MoveToContent();
                    if (reader.NamespaceURI == "http://schemas.xmlsoap.org/ws/2005/02/trust")
                    {
                        responseSerializer = new WSFederationSerializer(new WSTrustFeb2005RequestSerializer()
                                                                         , new WSTrustFeb2005ResponseSerializer());
                    }

                    else if (reader.NamespaceURI == "http://docs.oasis-open.org/ws-sx/ws-trust/200512")
                    {
                        responseSerializer = new WSFederationSerializer(new WSTrust14RequestSerializer()
                                                                         , new WSTrust14ResponseSerializer());

                    }
                    else
                    {
                        // Only the Feb 2005 and 1.4 (200512) WS-Trust namespaces are accepted; any
                        // other root namespace stops the sign-in here.
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(string.Format("Unrecognized namespace: '{0}'.", reader.NamespaceURI));
                    }


                }

                RequestSecurityTokenResponse rstr = responseSerializer.CreateResponse(wsFederationMessage, serializationContext);

                // A response without an interactive challenge carries the issued token and is
                // turned into a session; one with a challenge only fills the choice list and
                // returns false.
                if (!rstr.Properties.ContainsKey("InteractiveChallenge"))
                {

                    SecurityToken samlToken = null;

                    SecurityTokenHandlerCollection sthc = this.fam.ServiceConfiguration.SecurityTokenHandlers;
                    using (XmlTextReader securityTokenReader = new XmlTextReader(new StringReader(rstr.RequestedSecurityToken.SecurityTokenXml.OuterXml)))
                    {
                        // DTD processing is switched off before the token XML is read.
                        securityTokenReader.DtdProcessing = DtdProcessing.Prohibit;
                        samlToken = sthc.ReadToken(securityTokenReader);
                    }

                    ClaimsIdentityCollection identities = sthc.ValidateToken(samlToken);

                    DateTime validFrom = DateTime.UtcNow;
                    // The session lifetime is fixed at the session handler's default, counted from
                    // now in UTC, not taken from the issued token.
                    DateTime validTo = validFrom + SessionSecurityTokenHandler.DefaultTokenLifetime;

                    IClaimsPrincipal principal = this.fam.ServiceConfiguration.ClaimsAuthenticationManager.Authenticate(request.RawUrl, ClaimsPrincipal.CreateFromIdentities(identities));
                    // A null principal from the claims authentication manager ends the sign-in
                    // silently with false.
                    if (principal != null)
                    {
                        SecurityTokenValidatedEventArgs tokenValidatedEventArgs = new SecurityTokenValidatedEventArgs(principal);
                        this.OnSecurityTokenValidated(tokenValidatedEventArgs);
                        // A handler of SecurityTokenValidated can set Cancel to refuse the
                        // sign-in; then no session token is created and false is returned.
                        if (!tokenValidatedEventArgs.Cancel)
                        {
                            // The session token context keys the session to the issuer's sign-out
                            // URL; "rm" equal to "1" makes the session persistent.
                            SessionSecurityToken sessionSecurityToken = FederatedAuthentication.SessionAuthenticationModule.CreateSessionSecurityToken(tokenValidatedEventArgs.ClaimsPrincipal, this.GetSessionTokenContext(), validFrom, validTo, parameters["rm"] == "1");

                            SessionSecurityTokenCreatedEventArgs sessionTokenCreatedEventArgs = new SessionSecurityTokenCreatedEventArgs(sessionSecurityToken)
                            {
                                WriteSessionCookie = this.SignInMode == SignInMode.Session
                            };
                            this.OnSessionSecurityTokenCreated(sessionTokenCreatedEventArgs);
                            this.fam.SetPrincipalAndWriteSessionToken(sessionTokenCreatedEventArgs.SessionToken, sessionTokenCreatedEventArgs.WriteSessionCookie);

                            this.OnSignedIn(EventArgs.Empty);

                            return true;
                        }
                    }
                }
                else
                {
                    // The whole response is kept Base64-encoded in view state so the post that
                    // carries the user's choice can rebuild the challenge in OnClick.
                    ContextData = Convert.ToBase64String(Encoding.UTF8.GetBytes(wsFederationMessage.Result));
                    Wctx = wsFederationMessage.Context;
                    InteractiveChallenge ic = rstr.Properties["InteractiveChallenge"] as InteractiveChallenge;
                    // Only the first choice challenge is offered; a challenge with no choice
                    // challenges leaves the list hidden.
                    if (ic != null && ic.ChoiseChallenge.Count > 0)
                    {
                        listControl.DataSource = ic.ChoiseChallenge[0].ChoiseItems;
                        listControl.DataBind();
                        listControl.Visible = true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// See the base class, <see cref="WebControl"/> for details.
        /// </summary>
        /// <param name="e"><see cref="EventArgs"/> that contains event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            base.OnLoad(e);

            if (this.Enabled)
            {
                // The click handler and module are set up only for an enabled control; a disabled
                // one leaves the module null, so SignIn and redirects do nothing.
                this.Click += this.OnClick;

                this.CreateWSFederationAuthenticationModule();

            }
        }

        /// <summary>
        /// See the base class, <see cref="WebControl"/> for details.
        /// </summary>
        /// <param name="e">A <see cref="EventArgs"/> that contains event data.</param>
        protected override void OnPreRender(EventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException("e");
            }

            base.OnPreRender(e);

            // When RequireHttps is on, the issuer must be an absolute https URL and a non-empty
            // reply must be one too, otherwise rendering fails.
            if (this.Enabled && (bool)this.GetParameterValue("RequireHttps"))
            {
                Uri httpsUri;

                string issuer = (string)this.GetParameterValue("Issuer");
                if (!Uri.TryCreate(issuer, UriKind.Absolute, out httpsUri) || !IsHttps(httpsUri))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1015Format("Issuer"));
                }

                string replay = (string)this.GetParameterValue("Reply");
                if (!string.IsNullOrEmpty(replay) && (!Uri.TryCreate(replay, UriKind.Absolute, out httpsUri) || !IsHttps(httpsUri)))
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1015Format("Reply"));
                }

                // On a plain http page the control is disabled rather than throwing, so AutoSignIn
                // below also does nothing.
                if (!IsHttps(this.Context.Request.Url))
                {
                    // The control itself doesn't have an error message, but we could set a non-filed tooltip that way the user can hover over it
                    this.Enabled = false;
                    this.ToolTip = UISR.SignIn_RequiresHttps;
                }
            }

            // AutoSignIn redirects only users not yet authenticated, so a signed-in user is not
            // sent away again.
            if (this.Enabled && this.AutoSignIn && !HttpContext.Current.User.Identity.IsAuthenticated)
            {
                this.RedirectToIdentityProvider();
            }
        }

        private static bool IsHttps(Uri uri)
        {
            Contract.Requires(uri != null);

            bool isHttps = uri.IsAbsoluteUri && StringComparer.OrdinalIgnoreCase.Equals(uri.Scheme, Uri.UriSchemeHttps);
            return isHttps;
        }

        /// <summary>
        /// Displays a message to the developer for property mismatch.
        /// </summary>
        /// <param name="propertyName">Name of the property being set.</param>
        private void ValidateProperty(string propertyName)
        {
            if (this.DesignMode && this.UseFederationPropertiesFromConfiguration && this.initialized)
            {
                System.Windows.Forms.MessageBox.Show(UISR.SignIn_PropertySetWarningFormat(propertyName), UISR.SignIn_Property_Information, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
            }
        }

        private void OnInit(object sender, EventArgs e)
        {
            if (this.DesignMode)
            {
                this.initialized = true;
            }
        }

        private void RedirectingToIdentityProviderHandler(object sender, RedirectingToIdentityProviderEventArgs e)
        {
            this.OnRedirectingToIdentityProvider(e);
        }

        private void OnClick(object sender, EventArgs e)
        {
            // A visible list means a challenge from the previous response is waiting for an
            // answer.
            if (listControl.Visible)
            {

                WSTrustSerializationContext serializationContext = new WSTrustSerializationContext(this.fam.ServiceConfiguration.SecurityTokenHandlerCollectionManager);
                // The stored response is read back with the WS-Trust 1.4 serializer whatever
                // namespace it arrived with.
                WSTrustResponseSerializer serializer = new WSTrust14ResponseSerializer();
                RequestSecurityTokenResponse rstr;

                using (XmlReader reader = XmlDictionaryReader.CreateTextReader(Convert.FromBase64String(this.ContextData), XmlDictionaryReaderQuotas.Max))
                {
                    reader.MoveToContent();
                    rstr = serializer.ReadXml(reader, serializationContext);
                }
                
                InteractiveChallenge interactiveChallenge = rstr.Properties["InteractiveChallenge"] as InteractiveChallenge;
                // Only the single selected value of the list is sent as the answer.
                string[] selectedValue = { this.listControl.SelectedValue };

                InteractiveChallengeResponse interactiveChallengeResponse = new InteractiveChallengeResponse();
                // The answer is tied to the first choice challenge, the same one whose items
                // filled the list.
                interactiveChallengeResponse.ChoiseChallengeResponse.Add(new ChoiseChallengeResponse(interactiveChallenge.ChoiseChallenge[0].RefId, selectedValue));


                // The challenge's context data are echoed back unchanged with the answer.
                foreach (ContextData contextData in interactiveChallenge.ContextData)
                {
                    interactiveChallengeResponse.ContextData.Add(contextData);
                }


                // IsFinal is false because this message continues the exchange rather than ending
                // it.
                RequestSecurityTokenResponse rstrChallengeResponse = new RequestSecurityTokenResponse {Context = rstr.Context, IsFinal = false};
                rstrChallengeResponse.Properties.Add("InteractiveChallengeResponse", interactiveChallengeResponse);

                WSFederationSerializer federationSerializer = new WSFederationSerializer(new WSTrust13RequestSerializer(), serializer);

                // The answer is posted to the issuer, read from configuration when
                // UseFederationPropertiesFromConfiguration is set.
                SignInResponseMessage challengeResponseMessage = new SignInResponseMessage(new Uri((string)this.GetParameterValue("Issuer")), rstrChallengeResponse, federationSerializer, new WSTrustSerializationContext());
                FederatedPassiveSecurityTokenServiceOperations.ProcessSignInResponse(challengeResponseMessage, HttpContext.Current.Response);



            }
            // Not reached after the challenge answer: ProcessSignInResponse ends the response.
            this.RedirectToIdentityProvider();
        }

        private void RedirectToIdentityProvider()
        {
            if (this.fam != null)
            {
                // The control's UniqueID travels in wctx so that SignIn can tell its own response
                // apart when it comes back.
                this.fam.RedirectToIdentityProvider(this.UniqueID, this.Page.Request.QueryString["ReturnUrl"], this.IsPersistentCookie);
                // Ending the response stops the rest of the page from running after the redirect
                // has been written.
                this.Page.Response.End();
            }
        }

        private void CreateWSFederationAuthenticationModule()
        {
            this.fam = new WSFederationAuthenticationModule();
            this.fam.ServiceConfiguration = this.ServiceConfiguration;
            this.fam.RedirectingToIdentityProvider += this.RedirectingToIdentityProviderHandler;

            // These names must match property names on both this control and
            // WSFederationAuthenticationModule, because values are read and set by reflection; a
            // missing name throws.
            string[] parameterNames = new string[] { "HomeRealm", "Issuer", "Realm", "AuthenticationType", "Freshness", "Policy", "Reply", "Request", "RequestPtr", "Resource", "SignInQueryString", "RequireHttps" };
            foreach (string parameterName in parameterNames)
            {
                object parameterValue = this.GetParameterValue(parameterName);

                // Empty strings are skipped so the module keeps its own defaults; bool values such
                // as RequireHttps are always copied.
                if ((parameterValue is string && !string.IsNullOrEmpty(parameterValue as string)) || parameterValue is bool)
                {
                    PropertyInfo parameterProperty = this.fam.GetType().GetProperty(parameterName);
                    if (parameterProperty == null)
                    {
                        throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1014Format(parameterName));
                    }

                    parameterProperty.SetValue(this.fam, parameterValue, null);
                }
            }

            // The SignInContext on a WSFederationAuthenticationModule can only be set to a non-empty value.
            if (!string.IsNullOrEmpty(this.SignInContext))
            {
                this.fam.SignInContext = this.SignInContext;
            }

            // This must be called after all properties have been set.
            this.fam.VerifyProperties();
        }

        private object GetParameterValue(string parameterName)
        {
            Contract.Requires(parameterName != null);

            object parameterOwner;
            // With UseFederationPropertiesFromConfiguration the values come from the wsFederation
            // element of the default service in configuration, and this control's own properties
            // are ignored.
            if (this.UseFederationPropertiesFromConfiguration)
            {
                ServiceElement serviceElement = MicrosoftIdentityModelSection.DefaultServiceElement;

                // Configuration use needs a default service element; without one every parameter
                // read throws.
                if (serviceElement == null)
                {
                    throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1013);
                }

                parameterOwner = serviceElement.FederatedAuthentication.WSFederation;
            }
            else
            {
                parameterOwner = this;
            }

            PropertyInfo parameterProperty = parameterOwner.GetType().GetProperty(parameterName);
            if (parameterProperty == null)
            {
                throw DiagnosticTools.ExceptionUtil.ThrowHelperInvalidOperation(SR.ID1014Format(parameterName));
            }

            object parameterValue = parameterProperty.GetValue(parameterOwner, null);
            return parameterValue;
        }
    }
}
