/*
 * Exercises the sample site's feed, search form, guest book and sign-in over HTTP. Every test
 * shares the running Plain and Friendly servers of the "sites" collection, so they run one at a
 * time and see each other's writes. Each test makes a fresh Browser whose cookies carry the
 * session from the page fetch to the post. The helpers Feed, Search, Sign and SignIn wrap those
 * fetch-then-post round trips. Guest-book tests also read content.xml in the site copy to confirm
 * that entries reached disk, and the sign-in test drops a probe page into the served folder to ask
 * the server who is signed in.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;

namespace CalneLix.Tests
{
    /// <summary>
    /// Feed, search, guest book and sign-in, through the served sample site
    /// </summary>
    [Collection("sites")]
    public class FormTests
    {
        /// <summary>
        /// Shared collection fixture whose servers keep running across tests, so guest-book entries
        /// and extra .aspx files written by one test stay visible to later ones.
        /// </summary>
        private readonly Sites i_sites;

        public FormTests(Sites sites)
        {
            i_sites = sites;
        }

        /// <summary>
        /// Status and media type are asserted before parsing, so a bad response fails with a clear
        /// assertion rather than an XML parse error.
        /// </summary>
        private static XmlDocument Feed(Browser browser)
        {
            HttpResponseMessage response = browser.Get("/CMS_RSS.aspx?id=1");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            Assert.Equal("text/xml", response.Content.Headers.ContentType.MediaType);
            XmlDocument feed = new XmlDocument();
            feed.LoadXml(response.Content.ReadAsStringAsync().Result);
            return feed;
        }

        [Fact]
        public void TheFeedIsLinkedAndServed()
        {
            Browser browser = new Browser(i_sites.Plain);
            string page = browser.Text("/Default.aspx?id=2");
            string feedUrl = i_sites.Plain.Url + "/CMS_RSS.aspx?id=1";
            // Both the head link and the newsFeed control must carry the absolute feed URL built
            // from the site's base Url; a relative href would fail these checks.
            Assert.Contains("<link href=\"" + feedUrl + "\" rel=\"alternate\" type=\"application/rss+xml\" title=\"News feed\" />", page);
            Assert.Contains("<a href=\"" + feedUrl + "\" title=\"News feed\">News feed</a>", PageTests.Part(page, "newsFeed"));

            XmlDocument feed = Feed(browser);
            Assert.Equal("2.0", feed.SelectSingleNode("rss/@version").Value);
            Assert.Equal("News", feed.SelectSingleNode("rss/channel/title").InnerText);
            Assert.Equal("News of the CalneLix sample site", feed.SelectSingleNode("rss/channel/description").InnerText);
            Assert.Equal(new[] { "Site launched", "Summer meeting" }, feed.SelectNodes("rss/channel/item/title").Cast<XmlNode>().Select(n => n.InnerText));
            // The expected value is the item's date taken as local time and converted to universal
            // time, compared against the RFC 1123 text of the first item's pubDate.
            Assert.Equal(new DateTime(2020, 1, 15).ToUniversalTime(), DateTime.ParseExact(feed.SelectSingleNode("rss/channel/item/pubDate").InnerText, "r", CultureInfo.InvariantCulture));

            // Under friendly URLs the feed keeps the same id-based path; only its channel title is
            // checked there.
            Assert.Equal("News", Feed(new Browser(i_sites.Friendly)).SelectSingleNode("rss/channel/title").InnerText);
        }

        /// <summary>
        /// The post must answer with a 302 to the results page. That redirect carries no query, so
        /// the results are read with a second GET through the same Browser and its cookies. postTo
        /// replaces the form's action when a friendly path must be posted to.
        /// </summary>
        private static string Search(Browser browser, string path, string text, string postTo = null)
        {
            Assert.Equal("/CMS_SearchResults.aspx", Browser.Location(browser.Submit(path, new Dictionary<string, string> { { "search_text", text }, { "search_button", "Search" } }, postTo)));
            return browser.Text("/CMS_SearchResults.aspx");
        }

        [Fact]
        public void SearchListsTheMatchingPages()
        {
            Browser browser = new Browser(i_sites.Plain);
            string results = Search(browser, "/Default.aspx?id=1", "WEBSITES");
            // Assert.Equal compares the captured hrefs as ordered sequences, so both the set of
            // matches and their order are fixed.
            Assert.Equal(new[] { "/Default.aspx?id=2", "/Default.aspx?id=3" }, Regex.Matches(results, "<li><a href=\"([^\"]+)\">").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.DoesNotContain("no-search-results", results);
            Assert.Contains("No page matches \"nowhere\".", Search(browser, "/Default.aspx?id=1", "nowhere"));
            // Page 6's title holds &, < and >, and all of them must arrive HTML-encoded in the
            // result link text.
            Assert.Contains(">Q&amp;A &lt;b&gt;</a>", Search(browser, "/Default.aspx?id=1", "Q&A"));

            browser = new Browser(i_sites.Friendly);
            // Under friendly names the search is posted back to the friendly page path, and the
            // result links must use friendly paths too.
            Assert.Contains("<li><a href=\"/about-us/our-team.aspx\">Our Team</a></li>", Search(browser, "/about-us/our-team.aspx", "team", "/about-us/our-team.aspx"));
        }

        /// <summary>
        /// The message text is "Hello from " plus the name, so tests can find an entry by name
        /// alone. The response is returned unread because the caller checks the page the server
        /// sends back.
        /// </summary>
        private static HttpResponseMessage Sign(Browser browser, string path, string name, string email, string postTo = null)
        {
            return browser.Submit(path, new Dictionary<string, string> {
                { "guest_name_text", name }, { "guest_email_text", email }, { "guest_message_text", "Hello from " + name }, { "guest_save_button", "Save" } }, postTo);
        }

        [Fact]
        public void SignedMessagesAreKeptAcrossARestart()
        {
            Browser browser = new Browser(i_sites.Plain);
            HttpResponseMessage response = Sign(browser, "/GuestBook.aspx?id=5", "Bob", "bob@example.com");
            // The pattern needs the new entry after the existing one, with author, date and
            // content divs side by side in that order; new messages therefore land at the end.
            Assert.Matches("guest-message-author\">Jane<.*guest-message-author\">Bob</div><div class=\"guest-message-date\">[^<]+</div><div class=\"guest-message-content\">Hello from Bob</div>", response.Content.ReadAsStringAsync().Result);
            // Reading the raw content.xml of the copy shows the entry was written to disk, not
            // just held in memory.
            Assert.Contains("author=\"Bob\"", i_sites.Plain.ContentXml);

            // After a full process restart, a new Browser with no cookies must still see the
            // message, which rules out a session or in-memory copy as its source.
            i_sites.Plain.Stop();
            i_sites.Plain.Start();
            Assert.Contains("Hello from Bob", new Browser(i_sites.Plain).Text("/GuestBook.aspx?id=5"));
        }

        [Fact]
        public void InvalidMessagesAreRefused()
        {
            Browser browser = new Browser(i_sites.Plain);
            // Empty name with a well-formed email must report the name error.
            string noName = Sign(browser, "/GuestBook.aspx?id=5", "", "ann@example.com").Content.ReadAsStringAsync().Result;
            Assert.Contains("<li>Please provide a valid name.</li>", noName);
            string badEmail = Sign(browser, "/GuestBook.aspx?id=5", "Ann", "ann.example.com").Content.ReadAsStringAsync().Result;
            Assert.Contains("<li>Please provide a valid email address.</li>", badEmail);
            // A bad email alone must not also report the name. Joining the message area with
            // content.xml lets one assertion show that the refused text was neither displayed nor
            // saved.
            Assert.DoesNotContain("Please provide a valid name.", badEmail);
            Assert.DoesNotContain("Hello from Ann", PageTests.Part(badEmail, "guest_message_area") + i_sites.Plain.ContentXml);
        }

        [Fact]
        public void SigningWorksUnderFriendlyNames()
        {
            Browser browser = new Browser(i_sites.Friendly);
            // The friendly path must appear in the page with its surrounding quotes encoded as
            // &quot;.
            Assert.Contains("&quot;/guest-book.aspx&quot;", browser.Text("/guest-book.aspx"));
            // The post goes explicitly to the friendly path, the same way the friendly-name search
            // does.
            HttpResponseMessage response = Sign(browser, "/guest-book.aspx", "Carl", "carl@example.com", "/guest-book.aspx");
            Assert.Contains("Hello from Carl", response.Content.ReadAsStringAsync().Result);
            Assert.Contains("author=\"Carl\"", i_sites.Friendly.ContentXml);
        }

        /// <summary>
        /// The field names carry the login control's "login$" prefix, and the button field is
        /// included so the server treats the post as a click of that button.
        /// </summary>
        private static HttpResponseMessage SignIn(Browser browser, string user, string password)
        {
            return browser.Submit("/Login.aspx", new Dictionary<string, string> { { "login$UserName", user }, { "login$Password", password }, { "login$LoginButton", "Log In" } });
        }

        [Fact]
        public void TheAdministratorSignsIn()
        {
            // The password is taken from the CMS_Password setting in the copy's web.config; if the
            // regex finds nothing, Groups[1].Value is an empty string.
            string password = Regex.Match(File.ReadAllText(Path.Combine(i_sites.Plain.Folder, "web.config")), "\"CMS_Password\" value=\"([^\"]*)\"").Groups[1].Value;
            // The probe page prints "name:IsInRole", so an anonymous visitor reads ":False" and
            // the signed-in administrator "admin:True".
            File.WriteAllText(Path.Combine(i_sites.Plain.Folder, "WhoAmI.aspx"), "<%@ Page Language=\"C#\" %><%= User.Identity.Name %>:<%= User.IsInRole(\"administrator\") %>");

            Browser browser = new Browser(i_sites.Plain);
            Assert.Equal(":False", browser.Text("/WhoAmI.aspx"));
            HttpResponseMessage response = SignIn(browser, "admin", password);
            Assert.Equal("/Default.aspx", Browser.Location(response));
            // A successful sign-in redirects and sets a cookie containing "AUTH="; the same
            // Browser then sends it, which the probe confirms.
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), cookie => cookie.Contains("AUTH="));
            Assert.Equal("admin:True", browser.Text("/WhoAmI.aspx"));

            // A wrong password and an unknown user each get a fresh Browser, so the cookie from
            // the successful sign-in cannot leak in. A refusal answers 200 with the message, not a
            // redirect.
            foreach (string[] refused in new[] { new[] { "admin", password + "x" }, new[] { "guest", password } })
            {
                browser = new Browser(i_sites.Plain);
                response = SignIn(browser, refused[0], refused[1]);
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Contains("Your login attempt was not successful. Please try again.", response.Content.ReadAsStringAsync().Result);
                Assert.Equal(":False", browser.Text("/WhoAmI.aspx"));
            }
        }
    }
}
