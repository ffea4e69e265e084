/*
 * Base page that exposes PassiveContext.Current and stores it in the page before load.
 */
using System;
using System.Web.UI;
using Solmeren.IdentityModel.Web;


namespace Solmeren.IdentityModel.Web.UI
{
    public class PageBase : Page
    {
        public PassiveContext PassiveContext
        {
            get { return PassiveContext.Current; }
        }

        protected override void OnPreLoad(EventArgs e)
        {           
            // Callback requests skip the save; other requests run it.
            if (!IsCallback)
                PassiveContext.Current.SaveInPage(this);
            base.OnPreLoad(e);        
        }
    }
}
