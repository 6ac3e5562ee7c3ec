/*
 * Runs each sample site as its own server process over a private temporary copy. Site copies site/
 * into a fresh folder, sets CMS_FriendlyURL in web.config, and takes a free loopback port. Start
 * launches run.sh with folder and port, then polls until Login.aspx answers. Browser is a
 * per-visitor HttpClient with its own cookies and no automatic redirects, and its Submit replays
 * the page's hidden fields. Sites edits content.xml of both copies before starting them and is
 * shared through the "sites" collection, so both servers start once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace CalneLix.Tests
{
    /// <summary>
    /// A copy of site/ served by run.sh on a free loopback port; the tracked site/ is never written
    /// </summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Resolved once, on first use of the type, by walking up from the test binaries.
        /// </summary>
        public static readonly string Root = FindRoot();

        private readonly string i_folder;
        private readonly int i_port;
        private Process i_process;

        public Site(bool friendlyUrl)
        {
            // A GUID-named folder under the temp path keeps concurrent instances apart.
            i_folder = Path.Combine(Path.GetTempPath(), "calnelix-" + Guid.NewGuid().ToString("N"));
            Copy(Path.Combine(Root, "site"), i_folder);
            // Only the exact text with value "0" is matched; the friendly copy gets "1".
            Replace("web.config", "\"CMS_FriendlyURL\" value=\"0\"", "\"CMS_FriendlyURL\" value=\"" + (friendlyUrl ? "1" : "0") + "\"");
            // Binding to port 0 lets the OS pick a free port. The listener is stopped so run.sh
            // can bind the same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            i_port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
        }

        public string Folder
        {
            get { return i_folder; }
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + i_port; }
        }

        public string ContentXml
        {
            get { return File.ReadAllText(Path.Combine(i_folder, "Content", "content.xml")); }
        }

        /// <summary>
        /// Replaces text in a file of the copy, named from the site folder
        /// </summary>
        public void Replace(string file, string text, string by)
        {
            file = Path.Combine(i_folder, file);
            // string.Replace changes every occurrence and does nothing when the text is absent.
            File.WriteAllText(file, File.ReadAllText(file).Replace(text, by));
        }

        public void Start()
        {
            // Folder and script path are quoted for bash so paths with spaces survive.
            // UseShellExecute = false starts bash directly, keeping HasExited usable.
            i_process = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(Root, "run.sh") + "\" \"" + i_folder + "\" " + i_port) { UseShellExecute = false });
            // Polls every 500 ms for up to 90 seconds. Connection errors surface from .Result as
            // AggregateException and are ignored while the server starts. A non-200 answer also
            // retries. An early exit of run.sh fails at once.
            DateTime until = DateTime.Now.AddSeconds(90);
            using (HttpClient client = new HttpClient())
            {
                while (true)
                {
                    try
                    {
                        if (client.GetAsync(Url + "/Login.aspx").Result.StatusCode == HttpStatusCode.OK)
                            return;
                    }
                    catch (AggregateException)
                    {
                    }
                    if (DateTime.Now > until || i_process.HasExited)
                        throw new Exception("run.sh did not serve " + i_folder);
                    Thread.Sleep(500);
                }
            }
        }

        public void Stop()
        {
            // Needs a prior Start, since it uses the process id. SIGTERM goes to the bash process,
            // which then gets up to 30 seconds to exit.
            Process.Start("kill", "-TERM " + i_process.Id).WaitForExit();
            i_process.WaitForExit(30000);
        }

        public void Dispose()
        {
            Stop();
            // Removes the whole temporary copy, files written by tests included.
            Directory.Delete(i_folder, true);
        }

        /// <summary>
        /// Recursive copy into a newly created folder; File.Copy would throw if a target file
        /// already existed.
        /// </summary>
        private static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                Copy(folder, Path.Combine(to, Path.GetFileName(folder)));
        }

        private static string FindRoot()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a separator, so TrimEnd is needed for GetDirectoryName to go
            // up a level. If no run.sh is found, GetDirectoryName reaches null and Path.Combine
            // throws.
            while (!File.Exists(Path.Combine(folder, "run.sh")))
                folder = Path.GetDirectoryName(folder.TrimEnd(Path.DirectorySeparatorChar));
            return folder;
        }
    }

    /// <summary>
    /// One visitor: its own cookies, redirects not followed
    /// </summary>
    public class Browser
    {
        private readonly string i_url;
        private readonly HttpClient i_client;

        public Browser(Site site)
        {
            i_url = site.Url;
            // Tests can assert the 302 and its Location. The CookieContainer keeps session and
            // sign-in cookies between requests of this visitor.
            i_client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
        }

        public HttpResponseMessage Get(string path)
        {
            return i_client.GetAsync(i_url + path).Result;
        }

        /// <summary>
        /// Where a response redirects to; fails when it is no redirect
        /// </summary>
        public static string Location(HttpResponseMessage response)
        {
            // Only 302 Found passes. OriginalString keeps the Location as sent, relative or
            // absolute, which is why some tests use EndsWith and others a full URL.
            Assert.Equal(HttpStatusCode.Found, response.StatusCode);
            return response.Headers.Location.OriginalString;
        }

        public string Text(string path)
        {
            HttpResponseMessage response = Get(path);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        /// <summary>
        /// Posts the form of the page at path, with its hidden fields and the given ones, to postTo (the form's action when null)
        /// </summary>
        public HttpResponseMessage Submit(string path, Dictionary<string, string> fields, string postTo = null)
        {
            // The page is fetched first so its hidden fields, such as ASP.NET view state, are
            // posted back. The regex expects the attribute order type, name, id, value. Values are
            // HTML-decoded because FormUrlEncodedContent re-encodes them.
            string page = Text(path);
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = WebUtility.HtmlDecode(hidden.Groups[2].Value);
            // Given fields win over hidden fields of the same name.
            foreach (KeyValuePair<string, string> field in fields)
                form[field.Key] = field.Value;
            if (postTo == null)
                postTo = new Uri(new Uri(i_url + path), WebUtility.HtmlDecode(Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value)).PathAndQuery;
            return i_client.PostAsync(i_url + postTo, new FormUrlEncodedContent(form)).Result;
        }
    }

    /// <summary>
    /// The sample site, as it is and with friendly URLs; the tests that use them run one at a time
    /// </summary>
    public class Sites : IDisposable
    {
        /// <summary>
        /// Both copies and their ports are made before the constructor body runs.
        /// </summary>
        public readonly Site Plain = new Site(false);
        public readonly Site Friendly = new Site(true);

        public Sites()
        {
            // Plain gains an empty list 2 and a three-item list 3, plus pages 6 and 7 with encoded
            // characters. Friendly gains page 8 under the nonexistent parent 9. All of these are
            // inserted before the closing tags.
            Plain.Replace("Content/content.xml", "</lists>", "<list id=\"2\" title=\"Empty\"><items /></list><list id=\"3\" title=\"Three\"><items>" +
                "<item id=\"1\" title=\"One\" date=\"2020-01-01\" link=\"\" /><item id=\"2\" title=\"Two\" date=\"2020-01-02\" link=\"\" /><item id=\"3\" title=\"Three\" date=\"2020-01-03\" link=\"\" /></items></list></lists>");
            Plain.Replace("Content/content.xml", "</pages>", "<page id=\"6\" parentid=\"1\" title=\"Q&amp;A &lt;b&gt;\" pageTitle=\"\" pageSummary=\"Say &quot;hi&quot;\" template=\"Default\" menuOrder=\"1\" menuList=\"1\" />" +
                "<page id=\"7\" parentid=\"6\" title=\"Answers\" pageTitle=\"&lt;Answers&gt;\" pageSummary=\"\" template=\"Default\" menuOrder=\"1\" menuList=\"1\" /></pages>");
            Friendly.Replace("Content/content.xml", "</pages>", "<page id=\"8\" parentid=\"9\" title=\"Orphan\" pageTitle=\"\" pageSummary=\"\" template=\"Default\" menuOrder=\"1\" menuList=\"0\" /></pages>");
            // The servers start only after content.xml is edited.
            Plain.Start();
            Friendly.Start();
        }

        public void Dispose()
        {
            Plain.Dispose();
            Friendly.Dispose();
        }
    }

    /// <summary>
    /// Binds the name "sites" to one shared Sites instance. xUnit runs the classes marked
    /// [Collection("sites")] one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("sites")]
    public class SitesCollection : ICollectionFixture<Sites>
    {
    }
}
