/*
 * Visiting the input file's targets over .NET HTTP, and the Starts that refuse to run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace DomainBasedEMailScraper.Tests
{
    public class VisitTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own server on a free
        /// loopback port and its own work folder.
        /// </summary>
        private readonly LocalWebServer _server = new LocalWebServer(Page);
        private readonly string _workFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public VisitTests()
        {
            // The window opens on defaults rather than on settings that a previous test left
            // behind.
            MainWindow.DeleteConfig();
            Directory.CreateDirectory(_workFolder);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_workFolder, true);
            MainWindow.DeleteConfig();
        }

        private static string Page(string host, string path)
        {
            switch (path)
            {
                case "/one": return "<html><head><title>One</title></head><body>sales@one.example, again SALES@one.example</body></html>";
                case "/two": return "<html><head><title>Two</title></head><body>info&#64;two.example</body></html>";
                case "/three": return "<html><body>office@three.example, biuro@three.pl</body></html>";
                default: return null;
            }
        }

        private string WriteTargets(params string[] lines)
        {
            string inputPath = Path.Combine(_workFolder, "targets.txt");
            File.WriteAllLines(inputPath, lines);
            return inputPath;
        }

        [Fact]
        public void TargetsAreVisitedOnceAndAFailedOneIsListedWithItsReason()
        {
            // Opening and then stopping a listener yields a port with nothing behind it, so that
            // target fails to connect.
            var closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int deadPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            string site = "127.0.0.1:" + _server.Port;
            // The comment line is skipped, the repeated /one is fetched once, and no target
            // carries a scheme.
            string inputPath = WriteTargets("# a comment", site + "/one", site + "/one", site + "/two", "localhost:" + _server.Port + "/three", "127.0.0.1:" + deadPort + "/");

            MainWindow.Run(async form =>
            {
                form.txtInputFilePath.Text = inputPath;
                form.txtOutputFilePath.Text = Path.Combine(_workFolder, "emails.txt");
                form.radioVisitSites.Checked = true;
                await form.StartRunAsync();

                // Each row reads the address, then the page title, then the page address it came
                // from.
                var rows = form.listViewEmails.Items.Cast<ListViewItem>().Select(x => x.Text + " | " + x.SubItems[1].Text + " | " + x.SubItems[2].Text);
                // Sorted because threads finish in any order; SALES@ collapses into sales@, &#64;
                // is read as @, and /three has no title.
                Assert.Equal(new[] { "biuro@three.pl |  | http://localhost:" + _server.Port + "/three", "info@two.example | Two | http://" + site + "/two", "office@three.example |  | http://localhost:" + _server.Port + "/three", "sales@one.example | One | http://" + site + "/one" }, rows.OrderBy(x => x));
                Assert.Equal(1, _server.Served.Count(x => x.EndsWith("/one")));
                string failed = File.ReadAllText(Path.Combine(_workFolder, "failed_targets.txt"));
                Assert.StartsWith("https://127.0.0.1:" + deadPort + "/\t", failed);
                Assert.True(failed.Trim().Length > ("https://127.0.0.1:" + deadPort + "/").Length, "the reason is missing");
            });
        }

        [Fact]
        public void StartRefusesWhenThereIsNothingToDoOrTheProxyDoesNotParse()
        {
            string inputPath = WriteTargets("127.0.0.1:" + _server.Port + "/one");
            MainWindow.Run(async form =>
            {
                form.txtKeywords.Text = "alpha";
                form.txtInputFilePath.Text = inputPath;
                // Get-only-list mode with no search engine ticked leaves nothing to run, even with
                // keywords and a target file.
                form.radioGetOnlyList.Checked = true;
                await form.StartRunAsync();
                Assert.Contains("Nothing to do", form.txtLog.Text);

                form.chkSearchGoogle.Checked = true;
                // With Google now ticked, the check moves on to the proxy, whose port is not a
                // number.
                form.txtProxy.Text = "127.0.0.1:notaport";
                await form.StartRunAsync();
                Assert.Contains("does not parse", form.txtLog.Text);
                // Neither refused Start reached the server, and the status stays Ready.
                Assert.Empty(_server.Served);
                Assert.Equal("Ready", form.lblStatus.Text);
            });
        }
    }
}
