using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace Solmeren.Tests.IdentityModel
{
    /// <summary>
    /// The interactive challenge through the running sites: the identity provider's claims provider challenges the sign-in
    /// of the relying party whose page (examples/RelyingPartySite/Challenge.aspx) hosts the sign-in control, which shows
    /// the choices and posts the answer back.
    /// </summary>
    public class InteractiveChallengeSiteTests
    {
        private static readonly Uri ChallengePage = new Uri(RelyingPartySiteTests.Rp("Challenge.aspx"));

        [Fact]
        public void TheAnswerOfTheSignInControlBringsTheSignedTokenOfTheUser()
        {
            var client = new SiteClient();
            var answer = Answer(client, "editor");
            Assert.Contains("<wst14:ChoiceSelected RefId=\"editor\" />", answer.Fields["wresult"]);

            var token = client.Submit(answer);
            Assert.Equal(ChallengePage, token.FormAction);
            Assert.Equal("alice", WsFedSiteTests.SignedAssertionName(token.Fields["wresult"]));
            Assert.Contains("Signed in as <span id=\"user\">alice</span>", client.Submit(token).Body);
        }

        [Fact]
        public void AnAnswerWithoutTheSessionOfTheChallengeIsRefused()
        {
            var client = new SiteClient();
            var answer = Answer(client, "reader");
            string wresult = Regex.Replace(answer.Fields["wresult"], "<wst14:ContextData RefId=\"urn:solmeren:wstrust14:contextdata:session\">.*?</wst14:ContextData>", string.Empty);

            var page = client.Submit(answer, new Dictionary<string, string> { { "wresult", wresult } });
            Assert.Equal(HttpStatusCode.InternalServerError, page.Status);
            Assert.Contains("The bad Ws-Federation request with Interactive challenge response.", page.Body);
        }

        /// <summary>
        /// From the relying party's sign-in button to the page that posts the answer to the identity provider: alice signs
        /// in, the challenge comes back to the control with its choices, and the control's list is answered with choice.
        /// </summary>
        private static SiteClient.Page Answer(SiteClient client, string choice)
        {
            var page = client.Submit(client.Get(ChallengePage.AbsoluteUri));
            page = client.SignIn(client.Get(page.Location.AbsoluteUri), "alice");
            Assert.Equal(ChallengePage, page.FormAction);
            var challenge = new XmlDocument();
            challenge.LoadXml(page.Fields["wresult"]);
            var choices = challenge.GetElementsByTagName("Choice", "http://docs.oasis-open.org/ws-sx/ws-trust/200802").Cast<XmlElement>().Select(c => c.GetAttribute("RefId"));
            Assert.Equal(new[] { "reader", "editor" }, choices);

            page = client.Submit(page);
            var list = Regex.Match(page.Body, "<select name=\"([^\"]*)\">");
            Assert.True(list.Success, page.Body);
            Assert.Equal(new[] { "reader", "editor" }, Regex.Matches(page.Body, "<option value=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            return client.Submit(page, new Dictionary<string, string> { { WebUtility.HtmlDecode(list.Groups[1].Value), choice } });
        }
    }
}
