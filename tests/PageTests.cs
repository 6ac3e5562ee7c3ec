/*
 * Checks over HTTP that pages render under their template with title and meta description, that
 * each menu control marks the current page's path, and that content, footer section and session
 * preview reach the page. It also checks that list controls follow their order, filter, count,
 * layout and empty message on both the Plain and the Friendly site. Part cuts one control's HTML
 * out of a page so each assertion stays within one region; FormTests uses it too. Some tests write
 * extra .aspx files into the served folder to host controls or set session state. Several
 * expectations rely on the lists and pages that the Sites fixture adds to the Plain site's
 * content.xml.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace CalneLix.Tests
{
    /// <summary>
    /// Browsing, navigation, contents and lists of the sample site, as it is and with friendly URLs
    /// </summary>
    [Collection("sites")]
    public class PageTests
    {
        private readonly Sites i_sites;

        public PageTests(Sites sites)
        {
            i_sites = sites;
        }

        /// <summary>
        /// The HTML of the control with the given ID, up to the next control of the template
        /// </summary>
        public static string Part(string html, string id)
        {
            // The slice starts at the first id="..." attribute, not at the tag's "<", and ends
            // just before the next <div id=" or at the page end. For example, Part(page,
            // "subMenu") begins with id="subMenu" class=..., which is why the subMenu check below
            // starts that way. A nested div with an id would end the slice early.
            int start = html.IndexOf("id=\"" + id + "\"");
            Assert.True(start >= 0, id + " is not on the page");
            int end = html.IndexOf("<div id=\"", start + 1);
            return html.Substring(start, (end < 0 ? html.Length : end) - start);
        }

        [Fact]
        public void PagesAreServedUnderTheirTemplate()
        {
            Browser browser = new Browser(i_sites.Plain);
            // Default.aspx without an id redirects to page 1. EndsWith accepts the Location
            // whether it is sent relative or absolute.
            Assert.EndsWith("Default.aspx?id=1", Browser.Location(browser.Get("/Default.aspx")));

            string home = browser.Text("/Default.aspx?id=1");
            Assert.Matches(@"<title>\s*Welcome to CalneLix\s*</title>", home);
            Assert.Contains("<meta name=\"description\" content=\"The home page of the CalneLix sample site\"", home);
            Assert.Contains("<p>Welcome to the CalneLix sample site.</p>", Part(home, "content"));

            string team = browser.Text("/Default.aspx?id=3");
            Assert.Matches(@"<title>\s*Our Team\s*</title>", team);
            // A page with an empty summary still gets a description meta tag, with empty content.
            Assert.Contains("<meta name=\"description\" content=\"\"", team);
            Assert.Contains("<h1>Our Team</h1>", Part(team, "content"));

            // Asking GuestBook.aspx for page 3 redirects to that page's own template URL. An
            // unknown id answers 404.
            Assert.Equal(i_sites.Plain.Url + "/Default.aspx?id=3", Browser.Location(browser.Get("/GuestBook.aspx?id=3")));
            Assert.Equal(HttpStatusCode.NotFound, browser.Get("/Default.aspx?id=99").StatusCode);
        }

        [Fact]
        public void MenusFollowThePagePath()
        {
            Browser browser = new Browser(i_sites.Plain);
            string team = browser.Text("/Default.aspx?id=3");
            // On page 3, its parent About Us is marked selected in the top menu. The sub menu
            // lists the selected branch's children. The tree menu opens only that branch, so the
            // home page's tree lacks Our Team. The breadcrumb ends in a plain span, and a leaf
            // page's children control has no links.
            Assert.Contains("<li class=\"inner-element selected-element\"><a href=\"/Default.aspx?id=2\" title=\"Who we are\" >About Us</a></li>", Part(team, "topMenu"));
            Assert.Equal("id=\"subMenu\" class=\"list-menu-vertical\" ><ul><li class=\"start-element selected-element\"><a href=\"/Default.aspx?id=3\" >Our Team</a></li></ul></div>", Part(team, "subMenu").Trim());
            Assert.Contains("<li class=\"inner-element selected-element\"><a href=\"/Default.aspx?id=2\" title=\"Who we are\" >About Us</a><ul class=\"menu-level-1\"><li class=\"start-element selected-element\"><a href=\"/Default.aspx?id=3\" >Our Team</a>", Part(team, "treeMenu"));
            Assert.Contains("<a href=\"/Default.aspx?id=2\" title=\"Who we are\" >About Us</a><span> > </span><span>Our Team</span></div>", Part(team, "breadcrumb"));
            Assert.Contains("<a href=\"/Default.aspx?id=2\">About Us</a><br /><div class=\"pageLevel\"><a href=\"/Default.aspx?id=3\">Our Team</a><br /></div></div>", Part(team, "siteMap"));
            Assert.DoesNotContain("<a", Part(team, "children"));
            Assert.DoesNotContain("Our Team", Part(browser.Text("/Default.aspx?id=1"), "treeMenu"));

            string about = browser.Text("/Default.aspx?id=2");
            // On page 2 itself, the children control lists page 3, and the sub menu marks nothing
            // selected.
            Assert.Contains("<ul><li class=\"start-element\"><a href=\"/Default.aspx?id=3\" >Our Team</a></li></ul>", Part(about, "children"));
            Assert.DoesNotContain("selected-element", Part(about, "subMenu"));

            // Hidden page 4 is missing from every menu, but the exMenu lists it with level classes
            // and relative hrefs that have no leading slash.
            foreach (string menu in new string[] { "topMenu", "subMenu", "treeMenu", "breadcrumb", "siteMap", "children" })
                Assert.DoesNotContain("Hidden Page", Part(team, menu));
            Assert.Contains("<a class=\"level1\" href=\"Default.aspx?id=4\">Hidden Page</a>", Part(team, "exMenu"));
            Assert.Contains("<a class=\"level2\" href=\"Default.aspx?id=3\">Our Team</a>", Part(team, "exMenu"));

            // Page 7's pageTitle overrides its title in <title>, encoded. Page 6's title and its
            // quoted summary, used as the link title attribute, are encoded in every menu. With an
            // empty pageTitle, page 6's <title> falls back to its title.
            string answers = browser.Text("/Default.aspx?id=7");
            Assert.Matches(@"<title>\s*&lt;Answers&gt;\s*</title>", answers);
            foreach (string menu in new string[] { "subMenu", "treeMenu", "breadcrumb" })
                Assert.Contains("title=\"Say &quot;hi&quot;\" >Q&amp;A &lt;b&gt;</a>", Part(answers, menu));
            foreach (string menu in new string[] { "siteMap", "exMenu" })
                Assert.Contains(">Q&amp;A &lt;b&gt;</a>", Part(answers, menu));
            Assert.Contains(">Q&amp;A &lt;b&gt;</a>", Part(browser.Text("/Default.aspx?id=1"), "children"));
            string question = browser.Text("/Default.aspx?id=6");
            Assert.Matches(@"<title>\s*Q&amp;A &lt;b&gt;\s*</title>", question);
            Assert.Contains("<span>Q&amp;A &lt;b&gt;</span>", Part(question, "breadcrumb"));
        }

        [Fact]
        public void ContentShowsThePageTheSectionOrThePreview()
        {
            Browser browser = new Browser(i_sites.Plain);
            Assert.Contains("<p>CalneLix sample footer section.</p>", Part(browser.Text("/Default.aspx?id=2"), "footer"));
            // The probe page sets Session["preview"]. The same Browser's session cookie carries
            // it, so Default.aspx?pre=1 shows the draft in place of the page contents.
            File.WriteAllText(Path.Combine(i_sites.Plain.Folder, "Preview.aspx"), "<%@ Page Language=\"C#\" %><% Session[\"preview\"] = \"<p>Draft text</p>\"; %>");
            browser.Text("/Preview.aspx");
            Assert.Contains("<p>Draft text</p>", Part(browser.Text("/Default.aspx?pre=1"), "content"));
        }

        [Fact]
        public void ListsTakeTheirOrderFilterCountAndMessage()
        {
            Browser browser = new Browser(i_sites.Plain);
            string news = Part(browser.Text("/Default.aspx?id=1"), "news");
            // The default home list shows a date span, then a title span, with the older item
            // first.
            Assert.Matches("<span class=\"list-date\">[^<]+</span><span class=\"list-title\">Site launched</span>.*Summer meeting", news);
            Assert.DoesNotContain("no-items-message-element", news);

            // Each control's ID ends up as a rendered id attribute, so Part can isolate it. List 2
            // is empty, list 3 has three entries, and list 99 does not exist.
            File.WriteAllText(Path.Combine(i_sites.Plain.Folder, "Lists.aspx"), "<%@ Page Language=\"C#\" %>" +
                "<cms:ItemListControl ID=\"newest\" runat=\"server\" ListId=\"1\" SortOrder=\"YoungerToOlder\" Layout=\"TitleThenDescription\" />" +
                "<cms:ItemListControl ID=\"past\" runat=\"server\" ListId=\"1\" ItemsFilter=\"DisplayPastItemsOnly\" Layout=\"TitleOnly\" />" +
                "<cms:ItemListControl ID=\"future\" runat=\"server\" ListId=\"1\" ItemsFilter=\"DisplayFutureItemsOnly\" Layout=\"TitleOnly\" />" +
                "<cms:ItemListControl ID=\"first\" runat=\"server\" ListId=\"1\" NumberItemsDisplayed=\"1\" Layout=\"DescriptionOnly\" />" +
                "<cms:ItemListControl ID=\"three\" runat=\"server\" ListId=\"3\" Layout=\"TitleOnly\" />" +
                "<cms:ItemListControl ID=\"empty\" runat=\"server\" ListId=\"2\" NoItemsMessage=\"Nothing yet.\" />" +
                "<cms:ItemListControl ID=\"missing\" runat=\"server\" ListId=\"99\" />");
            string lists = browser.Text("/Lists.aspx");
            // YoungerToOlder reverses the default order, and TitleThenDescription adds the
            // description span after the title.
            Assert.Matches("Summer meeting</span><span class=\"list-description\">Our meeting next summer.</span>.*Site launched", Part(lists, "newest"));
            // The past and future filters split the two news items on opposite sides of the
            // current time, with no item in both.
            Assert.Contains("Site launched", Part(lists, "past"));
            Assert.DoesNotContain("Summer meeting", Part(lists, "past"));
            Assert.Contains("Summer meeting", Part(lists, "future"));
            Assert.DoesNotContain("Site launched", Part(lists, "future"));
            // NumberItemsDisplayed="1" leaves one item, and DescriptionOnly omits the title span.
            Assert.Equal(1, Regex.Matches(Part(lists, "first"), "<li").Count);
            Assert.DoesNotContain("list-title", Part(lists, "first"));
            // The position classes are compared exactly: the first and last keep a trailing space,
            // and the middle one has none.
            Assert.Equal(new[] { "start-element ", "inner-element", "end-element " }, Regex.Matches(Part(lists, "three"), "<li class=\"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value));
            Assert.Contains("<li class=\"no-items-message-element\">Nothing yet.</li>", Part(lists, "empty"));
            // A missing list renders no items, and the page still answers 200, since Text asserts
            // that.
            Assert.DoesNotContain("<li", Part(lists, "missing"));
        }

        [Fact]
        public void FriendlyNamesServeAndLinkThePages()
        {
            Browser browser = new Browser(i_sites.Friendly);
            // On the friendly site, id-based URLs redirect to friendly paths, with page 1 at
            // /home.aspx.
            Assert.EndsWith("/about-us/our-team.aspx", Browser.Location(browser.Get("/Default.aspx?id=3")));
            Assert.EndsWith("/home.aspx", Browser.Location(browser.Get("/Default.aspx")));

            string team = browser.Text("/about-us/our-team.aspx");
            Assert.Matches(@"<title>\s*Our Team\s*</title>", team);
            Assert.Contains("<h1>Our Team</h1>", Part(team, "content"));
            Assert.Contains("<a href=\"/about-us.aspx\" title=\"Who we are\" >About Us</a><span> > </span><span>Our Team</span>", Part(team, "breadcrumb"));
            Assert.Contains("<li class=\"start-element selected-element\"><a href=\"/about-us/our-team.aspx\" >Our Team</a>", Part(team, "treeMenu"));
            Assert.Contains("<li class=\"inner-element selected-element\"><a href=\"/about-us.aspx\"", Part(team, "topMenu"));
            // Unlike on the Plain site, the exMenu here links with rooted friendly paths.
            Assert.Contains("<a class=\"level1\" href=\"/hidden-page.aspx\">Hidden Page</a>", Part(team, "exMenu"));
            Assert.Contains("<a href=\"/about-us/our-team.aspx\">Our Team</a>", Part(team, "siteMap"));
            Assert.Contains("<h1>Guest Book</h1>", browser.Text("/guest-book.aspx"));
            // Page 8's parent 9 does not exist, yet the page is served and its breadcrumb holds
            // just itself.
            Assert.Contains("<span>Orphan</span>", Part(browser.Text("/orphan.aspx"), "breadcrumb"));
            Assert.Equal(HttpStatusCode.NotFound, browser.Get("/Default.aspx?id=99").StatusCode);
        }
    }
}
