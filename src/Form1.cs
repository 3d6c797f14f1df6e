/*
 * The main window. Its settings load from config.ini in the program's folder when it opens, with
 * the controls' own values as the defaults, and are saved on Start and when it closes. Start runs
 * every keyword with every checked engine on hidden SearchEngineForms, which are kept across runs
 * and built anew only when the proxy changes; then, unless only the site list is wanted, it visits
 * each found site's home page and each target of the input file over .NET HTTP. An email is
 * listed once per run and, with save-to-file on, written through EmailDedupWriter. All work is
 * awaited on the UI thread, so the lists, sets and writer need no locks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DomainBasedEMailScraper
{
    public partial class Form1 : Form
    {
        private readonly ConfigIniStore _configStore =
            new ConfigIniStore(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
        private readonly EmailDedupWriter _writer = new EmailDedupWriter();
        private readonly List<SearchEngineForm> _searchForms = new List<SearchEngineForm>();
        /// <summary>
        /// The proxy the kept search forms were built for, since each form reads the proxy only
        /// when it is constructed.
        /// </summary>
        private string _searchFormsProxy;
        private readonly HashSet<string> _runEmails = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _runSites = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Null while save-to-file is off for the current run.
        /// </summary>
        private ScrapeOptions _saveOptions;
        private bool _isRunning;
        private bool _stopRequested;

        public Form1(LicenseSession session)
        {
            InitializeComponent();
            Text = session == null
                ? "DomainBasedEMailScraper"
                : "DomainBasedEMailScraper - licensed until " + session.Expiry.ToString("yyyy-MM-dd");
            ApplyState(_configStore.Load(ReadState()));
        }

        private TaskConfigState ReadState()
        {
            return new TaskConfigState
            {
                MaxThreads = (int)numMaxThreads.Value,
                MaxPage = (int)numMaxPage.Value,
                RadioGetOnlyList = radioGetOnlyList.Checked,
                RadioProxyHttp = radioProxyHttp.Checked,
                ChkSearchBaidu = chkSearchBaidu.Checked,
                ChkSearchDuckDuckGo = chkSearchDuckDuckGo.Checked,
                ChkSearchGoogle = chkSearchGoogle.Checked,
                ChkSearchBing = chkSearchBing.Checked,
                ChkSearchYahoo = chkSearchYahoo.Checked,
                ChkSearchGoogleIt = chkSearchGoogleIt.Checked,
                ChkSearchGoogleBr = chkSearchGoogleBr.Checked,
                ChkSearchSogou = chkSearchSogou.Checked,
                ChkSearchStartPage = chkSearchStartPage.Checked,
                ChkSaveToFile = chkSaveToFile.Checked,
                OutputFilePath = txtOutputFilePath.Text,
                InputFilePath = txtInputFilePath.Text,
                KeywordsText = txtKeywords.Text
            };
        }

        private void ApplyState(TaskConfigState state)
        {
            // A number outside the box's range is brought into it, as setting it would throw.
            numMaxThreads.Value = Math.Max(numMaxThreads.Minimum, Math.Min(numMaxThreads.Maximum, state.MaxThreads));
            numMaxPage.Value = Math.Max(numMaxPage.Minimum, Math.Min(numMaxPage.Maximum, state.MaxPage));
            radioGetOnlyList.Checked = state.RadioGetOnlyList;
            radioVisitSites.Checked = !state.RadioGetOnlyList;
            radioProxyHttp.Checked = state.RadioProxyHttp;
            radioProxySocks5.Checked = !state.RadioProxyHttp;
            chkSearchBaidu.Checked = state.ChkSearchBaidu;
            chkSearchDuckDuckGo.Checked = state.ChkSearchDuckDuckGo;
            chkSearchGoogle.Checked = state.ChkSearchGoogle;
            chkSearchBing.Checked = state.ChkSearchBing;
            chkSearchYahoo.Checked = state.ChkSearchYahoo;
            chkSearchGoogleIt.Checked = state.ChkSearchGoogleIt;
            chkSearchGoogleBr.Checked = state.ChkSearchGoogleBr;
            chkSearchSogou.Checked = state.ChkSearchSogou;
            chkSearchStartPage.Checked = state.ChkSearchStartPage;
            chkSaveToFile.Checked = state.ChkSaveToFile;
            txtOutputFilePath.Text = state.OutputFilePath;
            txtInputFilePath.Text = state.InputFilePath;
            txtKeywords.Text = state.KeywordsText;
        }

        /// <summary>
        /// A folder that cannot be written is logged, so neither Start nor closing fails on it.
        /// </summary>
        private void SaveSettings(TaskConfigState state)
        {
            try
            {
                _configStore.Save(state);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                Log("Settings not saved: " + ex.Message);
            }
        }

        /// <summary>
        /// The engine names that SearchEngineForm.BuildSearchUrl reads, in the boxes' order.
        /// </summary>
        private List<string> GetCheckedEngines(TaskConfigState state)
        {
            var engines = new List<string>();
            if (state.ChkSearchBaidu) engines.Add("baidu");
            if (state.ChkSearchDuckDuckGo) engines.Add("duckduckgo");
            if (state.ChkSearchGoogle) engines.Add("google");
            if (state.ChkSearchBing) engines.Add("bing");
            if (state.ChkSearchYahoo) engines.Add("yahoo");
            if (state.ChkSearchGoogleIt) engines.Add("google it");
            if (state.ChkSearchGoogleBr) engines.Add("google br");
            if (state.ChkSearchSogou) engines.Add("sogou");
            if (state.ChkSearchStartPage) engines.Add("startpage");
            return engines;
        }

        private async void btnStart_Click(object sender, EventArgs e)
        {
            await StartRunAsync();
        }

        private void btnStop_Click(object sender, EventArgs e)
        {
            _stopRequested = true;
            foreach (SearchEngineForm form in _searchForms)
            {
                form.StopCurrentRun();
            }
        }

        /// <summary>
        /// Checks everything before anything runs, so a bad proxy or an empty task changes no list.
        /// </summary>
        internal async Task StartRunAsync()
        {
            if (_isRunning)
            {
                return;
            }

            TaskConfigState state = ReadState();
            SaveSettings(state);
            ProxyInfo proxy;
            if (!ProxyInfo.TryParse(txtProxy.Text, state.RadioProxyHttp ? ProxyType.Http : ProxyType.Socks5, out proxy))
            {
                Log("The proxy \"" + txtProxy.Text.Trim() + "\" does not parse: use host:port or user:password@host:port.");
                return;
            }

            List<string> engines = GetCheckedEngines(state);
            var searches = new Queue<string[]>(TargetParser.ParseTargets(state.KeywordsText)
                .SelectMany(keyword => engines.Select(engine => new[] { engine, keyword })));
            List<string> targets = state.RadioGetOnlyList ? new List<string>() : ReadTargets(state.InputFilePath);
            if (searches.Count == 0 && targets.Count == 0)
            {
                Log("Nothing to do: give keywords and check an engine, or give a target list with \"Visit sites for emails\".");
                return;
            }

            _isRunning = true;
            _stopRequested = false;
            btnStart.Enabled = false;
            _runEmails.Clear();
            _runSites.Clear();
            listViewEmails.Items.Clear();
            listBoxSites.Items.Clear();
            _saveOptions = state.ChkSaveToFile
                ? new ScrapeOptions { OutputFilePath = state.OutputFilePath, BufferedWrite = state.MaxThreads > 1 }
                : null;
            SetStatus("Running...");
            try
            {
                if (searches.Count > 0)
                {
                    await RunSearchesAsync(searches, proxy, state.MaxThreads, state.MaxPage);
                }

                if (!state.RadioGetOnlyList)
                {
                    string outputFolder = string.IsNullOrWhiteSpace(state.OutputFilePath)
                        ? AppDomain.CurrentDomain.BaseDirectory
                        : Path.GetDirectoryName(Path.GetFullPath(state.OutputFilePath.Trim()));
                    string failedPath = Path.Combine(outputFolder, "failed_targets.txt");
                    var visits = new Queue<string>(listBoxSites.Items.Cast<string>()
                        .Select(site => TargetParser.NormalizeTarget(site, ExtractMode.HomePageOnly))
                        .Concat(targets)
                        .Where(url => url != null)
                        .Distinct(StringComparer.OrdinalIgnoreCase));
                    await RunQueueAsync(visits, state.MaxThreads, (slot, url) => VisitAsync(url, failedPath));
                }
            }
            finally
            {
                if (_saveOptions != null)
                {
                    _writer.FlushBuffer(_saveOptions.OutputFilePath);
                }

                _writer.FlushAll();
                _isRunning = false;
                btnStart.Enabled = true;
                SetStatus(string.Format("{0}: {1} emails, {2} sites.", _stopRequested ? "Stopped" : "Done", _runEmails.Count, _runSites.Count));
            }
        }

        /// <summary>
        /// The input file's lines as full target URLs; a path that is set but cannot be read is
        /// logged and gives no target.
        /// </summary>
        private List<string> ReadTargets(string inputPath)
        {
            if (string.IsNullOrWhiteSpace(inputPath))
            {
                return new List<string>();
            }

            try
            {
                return TargetParser.ParseTargets(File.ReadAllText(inputPath.Trim()))
                    .Select(target => TargetParser.NormalizeTarget(target, ExtractMode.FullTargetUrl))
                    .Where(url => url != null)
                    .ToList();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                Log("Target list not read: " + ex.Message);
                return new List<string>();
            }
        }

        private async Task RunSearchesAsync(Queue<string[]> searches, ProxyInfo proxy, int threads, int maxPages)
        {
            string proxyKey = proxy == null ? string.Empty : proxy.ToCefProxyServerString() + "|" + proxy.Username + "|" + proxy.Password;
            if (proxyKey != _searchFormsProxy)
            {
                ReleaseSearchForms();
                _searchFormsProxy = proxyKey;
            }

            Program.SetCefProxy(proxy);
            if (!Program.EnsureCefSharpInitialized())
            {
                return;
            }

            while (_searchForms.Count < threads)
            {
                var form = new SearchEngineForm();
                // The forms raise their events from code awaited on this UI thread.
                form.OnLog += AppendLog;
                form.OnEmailFound += AddEmail;
                form.SetUrlsFoundHandler(AddSites);
                form.OnBrowsingStarted += () => SetStatus("Searching...");
                _searchForms.Add(form);
            }

            List<SearchEngineForm> forms = _searchForms.Take(threads).ToList();
            foreach (SearchEngineForm form in forms)
            {
                form.ResetForNewRun();
                form.Show();
            }

            foreach (SearchEngineForm form in forms)
            {
                await form.WaitUntilBrowserReadyAsync(10000);
            }

            await RunQueueAsync(searches, forms.Count, (slot, search) => forms[slot].ExecuteSearch(search[0], search[1], maxPages));
        }

        /// <summary>
        /// Runs the jobs with at most the given number of workers at a time; worker N runs its jobs
        /// in slot N, which for searches is its own form. After Stop, no worker takes a new job.
        /// </summary>
        private Task RunQueueAsync<T>(Queue<T> jobs, int workers, Func<int, T, Task> run)
        {
            return Task.WhenAll(Enumerable.Range(0, Math.Min(workers, jobs.Count)).Select(async slot =>
            {
                while (!_stopRequested && jobs.Count > 0)
                {
                    await run(slot, jobs.Dequeue());
                }
            }));
        }

        /// <summary>
        /// A failed fetch is tried once more with the other protocol; a second failure, or an
        /// extraction that times out, puts the target and its reason in the failed-target file.
        /// </summary>
        private async Task VisitAsync(string url, string failedPath)
        {
            Log("Visiting " + url);
            string pageUrl = url;
            try
            {
                string html;
                try
                {
                    html = await Task.Run(() => FetchPage(pageUrl));
                }
                catch (Exception ex)
                {
                    pageUrl = TargetParser.ToggleProtocol(url);
                    Log("Retrying " + pageUrl + " after: " + ex.Message);
                    html = await Task.Run(() => FetchPage(pageUrl));
                }

                List<string> emails = await Task.Run(() => EmailExtractor.Extract(html, null));
                string title = SearchEngineForm.ExtractPageTitle(html);
                foreach (string email in emails)
                {
                    AddEmail(email, title, pageUrl);
                }
            }
            catch (Exception ex)
            {
                _writer.AppendFailedTarget(failedPath, url, ex.Message);
                Log("Failed: " + url + " (" + ex.Message + "), listed in " + failedPath);
            }
        }

        /// <summary>
        /// Goes through WebRequest, so the ServicePointManager settings made in Program.Main apply.
        /// </summary>
        private static string FetchPage(string url)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 20000;
            request.ReadWriteTimeout = 20000;
            request.UserAgent = "Mozilla/5.0";
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }

        private void AddEmail(string email, string title, string pageUrl)
        {
            if (!_runEmails.Add(email))
            {
                return;
            }

            listViewEmails.Items.Add(new ListViewItem(new[] { email, title, pageUrl }));
            if (_saveOptions != null)
            {
                try
                {
                    int writtenCount;
                    _writer.SaveEmails(new List<string> { email }, _saveOptions, out writtenCount);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
                {
                    Log("Saving " + email + " failed: " + ex.Message);
                }
            }

            SetStatus(string.Format("{0} emails, {1} sites", _runEmails.Count, _runSites.Count));
        }

        private void AddSites(List<string> urls)
        {
            foreach (string url in urls.Where(url => _runSites.Add(url)))
            {
                listBoxSites.Items.Add(url);
            }
        }

        private void Log(string message)
        {
            AppendLog($"[{DateTime.Now:HH:mm:ss}] {message}");
        }

        private void AppendLog(string line)
        {
            txtLog.AppendText(line + Environment.NewLine);
        }

        private void SetStatus(string text)
        {
            lblStatus.Text = text;
        }

        private void ReleaseSearchForms()
        {
            foreach (SearchEngineForm form in _searchForms)
            {
                form.ReleaseForApplicationExit();
            }

            _searchForms.Clear();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel)
            {
                return;
            }

            _stopRequested = true;
            SaveSettings(ReadState());
            ReleaseSearchForms();
            if (_saveOptions != null)
            {
                _writer.FlushBuffer(_saveOptions.OutputFilePath);
            }

            _writer.CloseWriters();
        }
    }
}
