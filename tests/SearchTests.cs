/*
 * The keyword search from the main window: result pages come over TLS through a local http
 * proxy that asks for credentials, as the engines' https addresses reach this machine only so.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace DomainBasedEMailScraper.Tests
{
    public class SearchTests : IDisposable
    {
        /// <summary>
        /// The same user name and password appear in the proxy box text set by Configure and in the
        /// default proxy set in the constructor.
        /// </summary>
        private readonly LocalWebServer _proxy = new LocalWebServer(Page) { ProxyCredentials = "scraper:s3cret" };
        /// <summary>
        /// Each test instance gets a fresh random folder as its current directory, so the relative
        /// emails.txt from Configure lands there and goes away with it in Dispose.
        /// </summary>
        private readonly string _workFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _startFolder = Environment.CurrentDirectory;

        public SearchTests()
        {
            MainWindow.DeleteConfig();
            // The site visits go over .NET HTTP, which takes the system proxy; the test trusts
            // its own certificate there.
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + _proxy.Port) { Credentials = new NetworkCredential("scraper", "s3cret") };
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            Directory.CreateDirectory(_workFolder);
            Environment.CurrentDirectory = _workFolder;
        }

        public void Dispose()
        {
            // The current directory is moved back to the start folder before the work folder is
            // deleted.
            Environment.CurrentDirectory = _startFolder;
            ServicePointManager.ServerCertificateValidationCallback = null;
            WebRequest.DefaultWebProxy = null;
            _proxy.Dispose();
            Directory.Delete(_workFolder, true);
            MainWindow.DeleteConfig();
        }

        private static string Page(string host, string path)
        {
            if (path.StartsWith("/search?q=") || path.StartsWith("/web?query="))
            {
                // Splitting at '=' takes the keyword: "/search?q=alpha" gives "alpha". This holds
                // only while the path has a single '='.
                string keyword = path.Split('=')[1];
                // Besides a fixed address and one built from the keyword, the page links
                // shop-one's contact page through an encoded google.com redirect, shop-two
                // directly, and font, script and ad hosts, which the test expects to be left out
                // of the site list.
                return "<html><head><title>" + keyword + " results</title>" +
                    "<link href=\"https://fonts.gstatic.com/css.css\"><script src=\"https://cdnjs.cloudflare.com/lib.js\"></script></head><body>" +
                    "<a href=\"https://www.google.com/url?q=shop&amp;url=https%3A%2F%2Fshop-one.example%2Fcontact\">Shop one</a>" +
                    "<a href=\"https://shop-two.example/about\">Shop two</a> <a href=\"https://ad.doubleclick.net/x\">ad</a>" +
                    "Write to sales@shop-one.example or " + keyword + "@results.example</body></html>";
            }

            if (host == "shop-one.example" && path == "/")
            {
                return "<html><head><title>Shop one</title></head><body>office@shop-one.example</body></html>";
            }

            return null;
        }

        private static void Configure(Form1 form, int port, int maxPages)
        {
            form.txtKeywords.Text = "alpha\r\nbeta";
            form.chkSearchGoogle.Checked = true;
            form.chkSearchSogou.Checked = true;
            form.numMaxThreads.Value = 2;
            form.numMaxPage.Value = maxPages;
            form.radioVisitSites.Checked = true;
            form.txtProxy.Text = "scraper:s3cret@127.0.0.1:" + port;
            form.radioProxyHttp.Checked = true;
            form.chkSaveToFile.Checked = true;
            form.txtOutputFilePath.Text = "emails.txt";
        }

        [Fact]
        public void SearchListsEachEmailOnceWithItsPageAndVisitsTheFoundSites()
        {
            MainWindow.Run(async form =>
            {
                Configure(form, _proxy.Port, 1);
                await form.StartRunAsync();

                var rows = form.listViewEmails.Items.Cast<ListViewItem>().ToDictionary(x => x.Text, x => x.SubItems[1].Text + " | " + x.SubItems[2].Text);
                // ToDictionary throws on a repeated key, so an email listed twice fails the test
                // before these four are compared.
                Assert.Equal(new[] { "alpha@results.example", "beta@results.example", "office@shop-one.example", "sales@shop-one.example" }, rows.Keys.OrderBy(x => x));
                // Either engine's page may give alpha's row, so the pattern accepts both search
                // addresses.
                Assert.Matches(@"^alpha results \| https://www\.(google\.com/search\?q|sogou\.com/web\?query)=alpha$", rows["alpha@results.example"]);
                Assert.Equal("Shop one | https://shop-one.example/", rows["office@shop-one.example"]);
                Assert.Equal(new[] { "https://shop-one.example/contact", "https://shop-two.example/about" }, form.listBoxSites.Items.Cast<string>().OrderBy(x => x));
                Assert.Contains("www.sogou.com/web?query=beta", _proxy.Served);
                // Page gives shop-two nothing, so only Served shows that the found site was
                // visited at its root.
                Assert.Contains("shop-two.example/", _proxy.Served);
                Assert.Equal(rows.Keys.OrderBy(x => x), File.ReadAllLines(Path.Combine(_workFolder, "emails.txt")).OrderBy(x => x));
            });
        }

        [Fact]
        public void StopEndsARunThatHasMorePagesToGo()
        {
            MainWindow.Run(async form =>
            {
                // Five pages per keyword leave work to do when the first email appears, so the
                // Stop click lands mid-run.
                Configure(form, _proxy.Port, 5);
                Task run = form.StartRunAsync();
                while (form.listViewEmails.Items.Count == 0)
                {
                    await Task.Delay(50);
                }

                form.btnStop.PerformClick();
                // If the run has not ended within 1.5 s of the click, the delay wins the race and
                // Assert.Same fails.
                Task finished = await Task.WhenAny(run, Task.Delay(1500));
                Assert.Same(run, finished);
                Assert.StartsWith("Stopped", form.lblStatus.Text);
                Assert.DoesNotContain("Completed", form.txtLog.Text);
                // Shop-one's root was not fetched through the proxy before the stop took effect.
                Assert.DoesNotContain("shop-one.example/", _proxy.Served);
            });
        }
    }
}
