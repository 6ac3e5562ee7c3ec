/*
 * Drives the page, section and list managers in process, the way an editing page would: change
 * definitions held by the singleton managers, then call UpdateContent to write content.xml. The
 * ManagersSite class fixture first empties managers-site/Content and copies the sample content.xml
 * into it. It then lets tests reload the saved document and count the content_*.xml backups. The
 * managers and the file live for the whole class, so pages, sections and lists added by one test
 * stay for the others. The expected ids depend on the sample content.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using CalneLix.Internals;
using Xunit;

namespace CalneLix.Tests
{
    /// <summary>
    /// Copies the sample content to CMS_SiteFilePath (App.config) before the managers first read it
    /// </summary>
    public class ManagersSite
    {
        /// <summary>
        /// Leftover files from an earlier run are deleted so the backup count and the content start
        /// from the sample. CreateDirectory does nothing when the folder already exists.
        /// </summary>
        public ManagersSite()
        {
            Directory.CreateDirectory("managers-site/Content");
            foreach (string file in Directory.GetFiles("managers-site/Content"))
                File.Delete(file);
            File.Copy(Path.Combine(Site.Root, "site", "Content", "content.xml"), "managers-site/Content/content.xml");
        }

        /// <summary>
        /// Reloads from disk on every call, so assertions see what UpdateContent wrote rather than
        /// the managers' in-memory state.
        /// </summary>
        public XmlDocument Saved()
        {
            XmlDocument doc = new XmlDocument();
            doc.Load("managers-site/Content/content.xml");
            return doc;
        }

        /// <summary>
        /// Each successful UpdateContent is expected to add exactly one file matching
        /// content_*.xml; tests compare the count before and after a save.
        /// </summary>
        public int Backups()
        {
            return Directory.GetFiles("managers-site/Content", "content_*.xml").Length;
        }
    }

    /// <summary>
    /// The managers' editing calls, made as an editing page makes them
    /// </summary>
    public class ManagerTests : IClassFixture<ManagersSite>
    {
        private readonly ManagersSite i_site;

        public ManagerTests(ManagersSite site)
        {
            i_site = site;
        }

        [Fact]
        public void PagesAreAddedUnderAParentAndRemoved()
        {
            PageManager pages = PageManager.Instance;
            PageDefinition history = new PageDefinition();
            // GetUnassignPageId returns the lowest unused id: 6 with the sample pages, and 4 again
            // once page 4 is removed, even though 6 is taken.
            history.ID = pages.GetUnassignPageId();
            Assert.Equal(6, history.ID);
            history.Title = "Our History";
            history.Template = "Default";
            history.Contents = "<p>Since 2001.</p>";
            pages.Add(history.ID, history);
            // Setting ParentID alone does not move the page into its parent's Children. Only the
            // later MenuList = 1 places it, and it goes under parent 2 rather than into RootPages.
            history.ParentID = 2;
            Assert.DoesNotContain(pages[2].Children, p => p == history);
            history.MenuList = 1;
            Assert.DoesNotContain(pages.RootPages, p => p == history);
            Assert.Equal(new[] { "Our Team", "Our History" }, pages[2].Children.Select(p => p.Title));
            // The friendly name joins the parent's and the page's titles, lower-cased with
            // hyphens: "About Us" then "Our History" gives /about-us/our-history.aspx.
            Assert.Equal("/about-us/our-history.aspx", history.FriendlyFileName);

            pages.Remove(4);
            Assert.Equal(4, pages.GetUnassignPageId());
            int backups = i_site.Backups();
            pages.UpdateContent();
            Assert.Equal(backups + 1, i_site.Backups());

            // Besides the new page and the removed one, a page save must keep unrelated parts of
            // the file, such as list 1's items.
            XmlDocument saved = i_site.Saved();
            XmlNode node = saved.SelectSingleNode("content/pages/page[@id='6']");
            Assert.Equal("2", node.Attributes["parentid"].Value);
            Assert.Equal("1", node.Attributes["menuList"].Value);
            // InnerText equal to the markup shows the contents are stored as text, not as child
            // elements.
            Assert.Equal("<p>Since 2001.</p>", node.InnerText);
            Assert.Null(saved.SelectSingleNode("content/pages/page[@id='4']"));
            Assert.NotNull(saved.SelectSingleNode("content/lists/list[@id='1']/items/item"));

            // "]]>" cannot appear inside a CDATA section, so this save must throw
            // ArgumentException. The file must still hold page 6 afterwards, so a failed save
            // leaves the earlier file in place. The contents are restored so later saves by other
            // tests succeed.
            history.Contents = "a]]>b";
            Assert.Throws<ArgumentException>(() => pages.UpdateContent());
            history.Contents = "<p>Since 2001.</p>";
            Assert.NotNull(i_site.Saved().SelectSingleNode("content/pages/page[@id='6']"));
        }

        [Fact]
        public void HiddenPagesShownAgainGoUnderTheirParent()
        {
            // Hiding page 3 with MenuList 0 drops it from its parent's children. Showing it again
            // puts it back under parent 2, not at the root.
            PageDefinition team = PageManager.Instance[3];
            team.MenuList = 0;
            Assert.DoesNotContain(PageManager.Instance[2].Children, p => p == team);
            team.MenuList = 1;
            Assert.Contains(PageManager.Instance[2].Children, p => p == team);
            Assert.DoesNotContain(PageManager.Instance.RootPages, p => p == team);

            // Page 21 gets parent 20, which is then removed. Once shown, a page whose parent no
            // longer exists falls back to RootPages.
            PageDefinition parent = new PageDefinition();
            parent.ID = 20;
            PageManager.Instance.Add(parent.ID, parent);
            PageDefinition orphan = new PageDefinition();
            orphan.ID = 21;
            PageManager.Instance.Add(orphan.ID, orphan);
            orphan.ParentID = 20;
            PageManager.Instance.Remove(20);
            orphan.MenuList = 1;
            Assert.Contains(PageManager.Instance.RootPages, p => p == orphan);
            orphan.MenuList = 0;
            // With MenuList and ParentID cleared, GetPagePath yields the page alone. Removing page
            // 21 afterwards keeps it out of the shared singleton for the other tests.
            orphan.ParentID = 0;
            Assert.Equal(new[] { orphan }, PageManager.Instance.GetPagePath(21));
            PageManager.Instance.Remove(21);
        }

        [Fact]
        public void SectionsAreAddedInTheFirstHole()
        {
            SectionManager sections = SectionManager.Instance;
            // The sample holds only section 1, so 2 is the first free id. Adding section 3 leaves
            // that hole open, so 2 is still returned.
            Assert.Equal(2, sections.GetUnassignSectionId());
            SectionDefinition aside = new SectionDefinition();
            aside.ID = 3;
            aside.Title = "Aside";
            aside.Contents = "<p>Aside text</p>";
            sections.Add(aside.ID, aside);
            Assert.Equal(2, sections.GetUnassignSectionId());
            int backups = i_site.Backups();
            sections.UpdateContent();
            Assert.Equal(backups + 1, i_site.Backups());

            XmlDocument saved = i_site.Saved();
            XmlNode node = saved.SelectSingleNode("content/sections/section[@id='3']");
            Assert.Equal("Aside", node.Attributes["title"].Value);
            Assert.Equal("<p>Aside text</p>", node.InnerText);
            // Section 1 must survive the save alongside the new section.
            Assert.NotNull(saved.SelectSingleNode("content/sections/section[@id='1']"));

            aside.Contents = "a]]>b";
            Assert.Throws<ArgumentException>(() => sections.UpdateContent());
            aside.Contents = "<p>Aside text</p>";
            Assert.NotNull(i_site.Saved().SelectSingleNode("content/sections/section[@id='3']"));
        }

        [Fact]
        public void ListsAreSavedWithTheirDescriptionsAndEntries()
        {
            ListsManager lists = ListsManager.Instance;
            ListEntryManager events = new ListEntryManager();
            // GetNextListId gives the new list id, which the saved file shows as 2. The first
            // entry added to a list is saved with item id 1.
            events.ID = lists.GetNextListId();
            events.Title = "Events";
            events.Description = "Coming events";
            ListEntry fair = new ListEntry();
            fair.Title = "Fair";
            fair.Date = new DateTime(2030, 5, 1);
            fair.Contents = "The spring fair.";
            events.Add(fair);
            lists.Add(events.ID, events);
            lists.UpdateContent();

            XmlDocument saved = i_site.Saved();
            // Saving lists must keep the description of the existing list 1 as well as write the
            // new one.
            Assert.Equal("News of the CalneLix sample site", saved.SelectSingleNode("content/lists/list[@id='1']/@description").Value);
            XmlNode node = saved.SelectSingleNode("content/lists/list[@id='2']");
            Assert.Equal("Coming events", node.Attributes["description"].Value);
            XmlNode item = node.SelectSingleNode("items/item[@id='1']");
            Assert.Equal("Fair", item.Attributes["title"].Value);
            // The entry date is written as an attribute that DateTime.Parse must turn back into
            // the same value.
            Assert.Equal(new DateTime(2030, 5, 1), DateTime.Parse(item.Attributes["date"].Value));
            Assert.Equal("The spring fair.", item.InnerText);

            // Entry contents obey the same CDATA rule as pages and sections: the save throws and
            // the earlier file keeps list 2.
            fair.Contents = "a]]>b";
            Assert.Throws<ArgumentException>(() => lists.UpdateContent());
            fair.Contents = "The spring fair.";
            Assert.NotNull(i_site.Saved().SelectSingleNode("content/lists/list[@id='2']"));
        }
    }
}
