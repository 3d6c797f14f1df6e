/*
 * Drives a hidden CefSharp browser through one search-engine query at a time. ExecuteSearch builds
 * the engine's URL. GetPages loads page 1, then clicks through later pages with injected
 * JavaScript, and hands each page's HTML to ExtractEmails. Found addresses and filtered
 * result-site URLs leave only through the OnEmailFound and OnUrlsFound events, while OnLog carries
 * timestamped progress. One _isCancelled flag, set by Cancel and cleared by ResetForNewRun, is
 * checked around every await, so a stop takes effect within about 100 ms. The form is reused
 * across runs: closing only hides it until ReleaseForApplicationExit allows a real close.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using CefSharp;
using CefSharp.WinForms;

namespace DomainBasedEMailScraper
{
    public class SearchEngineForm : Form
    {
        /// <summary>
        /// While this is false, every PerfLog call returns without writing anything, so the [PERF]
        /// lines appear only if it is set to true.
        /// </summary>
        private static readonly bool EnablePerfLog = false;
        private ChromiumWebBrowser _browser;
        /// <summary>
        /// Set by Cancel and cleared only by ResetForNewRun. Every wait loop polls it, so a
        /// cancelled form stays cancelled until the next reset.
        /// </summary>
        private bool _isCancelled;
        /// <summary>
        /// Makes OnBrowsingStarted fire at most once per run, after the first page has loaded.
        /// ResetForNewRun rearms it.
        /// </summary>
        private bool _browsingStartedRaised;
        /// <summary>
        /// Only ReleaseForApplicationExit sets this. While it is false, OnFormClosing turns a close
        /// into a hide, so the browser survives between runs.
        /// </summary>
        private bool _allowClose;

        // ── Events ────────────────────────────────────────────────────────
        public event Action<string> OnLog;
        /// <summary>
        /// Arguments are the address, the page title and the page address, in that order, as passed
        /// by ExtractEmails.
        /// </summary>
        public event Action<string, string, string> OnEmailFound;
        /// <summary>
        /// SetUrlsFoundHandler replaces subscribers rather than adding one.
        /// </summary>
        public event Action<List<string>> OnUrlsFound;   // fires with found URLs
        public event Action OnBrowsingStarted;

        private readonly Random _random = new Random();

        public SearchEngineForm()
        {
            Text                = "";          // no title needed — it's invisible
            Width               = 800;
            Height              = 480;
            // Manual is required for the off-screen Location below to take effect; other start
            // positions ignore it.
            StartPosition       = FormStartPosition.Manual;
            Location            = new Point(-10000, -10000);  // push off-screen
            ShowInTaskbar       = false;

            // The proxy is read once here, so a proxy set later through Program.SetCefProxy only
            // affects forms created afterwards.
            ProxyInfo proxy = Program.CefProxy;
            CefSharp.IRequestContext requestContext = CreateProxyRequestContext(proxy);
            // With no proxy, or if building the proxy context failed, the browser uses the global
            // request context.
            _browser = requestContext == null
                ? new ChromiumWebBrowser("about:blank") { Dock = DockStyle.Fill }
                : new ChromiumWebBrowser("about:blank", requestContext) { Dock = DockStyle.Fill };
            // ProxyRequestHandler answers the proxy's authentication requests; a proxy without
            // credentials gets no handler.
            if (proxy != null && proxy.HasCredentials)
            {
                _browser.RequestHandler = new ProxyRequestHandler(proxy.Username, proxy.Password);
            }

            Controls.Add(_browser);
        }

        /// <summary>
        /// Builds a separate request context whose proxy preference is set to a fixed server when
        /// the context initialises. It returns null when there is no proxy or when any exception
        /// occurs, and the constructor then falls back to the default context.
        /// </summary>
        private static CefSharp.IRequestContext CreateProxyRequestContext(ProxyInfo proxy)
        {
            if (proxy == null)
            {
                return null;
            }

            try
            {
                var proxySettings = new Dictionary<string, object>
                {
                    { "mode", "fixed_servers" },
                    { "server", proxy.ToCefProxyServerString() }
                };

                CefSharp.Handler.RequestContextHandler requestContextHandler =
                    new CefSharp.Handler.RequestContextHandler()
                    .SetPreferenceOnContextInitialized("proxy", proxySettings);

                return new CefSharp.RequestContext(requestContextHandler);
            }
            catch
            {
                return null;
            }
        }

        // ── Wire up URL callback ──────────────────────────────────────────
        public void SetUrlsFoundHandler(Action<List<string>> handler)
        {
            // The assignment replaces any handlers already subscribed, leaving only this one.
            OnUrlsFound = handler;
        }

        /// <summary>
        /// Polls IsBrowserInitialized every 100 ms until it is true, the run is cancelled or the
        /// timeout passes. It returns normally in every case, so callers cannot tell a timeout from
        /// success.
        /// </summary>
        public async Task WaitUntilBrowserReadyAsync(int timeoutMilliseconds)
        {
            if (_browser == null || _browser.IsDisposed)
            {
                return;
            }

            DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            while (!_isCancelled && DateTime.Now < deadline)
            {
                try
                {
                    if (_browser.IsBrowserInitialized)
                    {
                        break;
                    }
                }
                catch
                {
                }

                await Task.Delay(100);
            }
        }

        private void PerfLog(string message)
        {
            if (!IsPerfLogEnabled())
            {
                return;
            }

            Log(message);
        }

        private static bool IsPerfLogEnabled()
        {
            return EnablePerfLog;
        }

        /// <summary>
        /// Must be called before a new run: Cancel leaves _isCancelled true, and until then every
        /// ExecuteSearch returns at once.
        /// </summary>
        public void ResetForNewRun()
        {
            _isCancelled = false;
            _browsingStartedRaised = false;
        }

        public void StopCurrentRun()
        {
            Cancel();
        }

        public void ReleaseForApplicationExit()
        {
            // The flag is set before Close so OnFormClosing lets the close go through instead of
            // hiding the form.
            _allowClose = true;
            Cancel();
            Close();
        }

        /// <summary>
        /// Stopping the browser aborts an in-flight load. Exceptions from a disposed browser are
        /// swallowed, so Cancel can be called at any time.
        /// </summary>
        public void Cancel()
        {
            _isCancelled = true;
            try 
            { 
                if (_browser != null && !_browser.IsDisposed)
                    _browser.Stop(); 
            }
            catch { }
        }

        /// <summary>
        /// Errors are logged rather than thrown, so one failing engine or keyword does not end a
        /// caller's loop. The Completed line is skipped when the run was cancelled midway.
        /// </summary>
        public async Task ExecuteSearch(string engine, string keyword, int maxPages)
        {
            if (_isCancelled) return;
            Stopwatch perf = Stopwatch.StartNew();
            try
            {
                Log($"Start: {engine} - {keyword}");
                PerfLog($"[PERF] ExecuteSearch entered at {perf.ElapsedMilliseconds} ms");
                string url = BuildSearchUrl(engine, keyword);
                PerfLog($"[PERF] Search URL built at {perf.ElapsedMilliseconds} ms | {url}");
                await GetPages(engine, keyword, maxPages, url);
                PerfLog($"[PERF] ExecuteSearch finished at {perf.ElapsedMilliseconds} ms");
                if (!_isCancelled) Log($"Completed: {engine} - {keyword}");
            }
            catch (Exception ex) { Log($"Error: {ex.Message}"); }
        }

        /// <summary>
        /// The keyword is percent-encoded before insertion, so "a b&amp;c" becomes a%20b%26c.
        /// Engine names match case-insensitively. An unknown name yields about:blank, which has no
        /// results and no pager, so the search ends after page 1.
        /// </summary>
        private string BuildSearchUrl(string engine, string keyword)
        {
            string enc = Uri.EscapeDataString(keyword);
            switch (engine.ToLower())
            {
                case "baidu": return $"https://www.baidu.com/s?wd={enc}";
                case "duckduckgo": return $"https://duckduckgo.com/html?q={enc}";
                case "google": return $"https://www.google.com/search?q={enc}";
                case "google it": return $"https://www.google.it/search?q={enc}";
                case "google br": return $"https://www.google.com.br/search?q={enc}";
                case "bing": return $"https://www.bing.com/search?q={enc}";
                case "yahoo": return $"https://search.yahoo.com/search?p={enc}";
                case "startpage": return $"https://www.startpage.com/sp/search?query={enc}";
                case "sogou": return $"https://www.sogou.com/web?query={enc}";
                default: return "about:blank";
            }
        }

        /// <summary>
        /// Page 1 is loaded by URL. Later pages are reached only by clicking the engine's pager, so
        /// each one depends on the previous page still being shown. A failure on page 1 ends the
        /// search; a failure on a later page is logged and the loop moves on to the next page
        /// number.
        /// </summary>
        private async Task GetPages(string engine, string keyword, int maxPages, string firstUrl)
        {
            Stopwatch perf = Stopwatch.StartNew();

            // Page 1
            string html;
            try
            {
                if (_isCancelled) return;
                Log("Loading page 1");
                PerfLog($"[PERF] Before LoadAndWait page 1 at {perf.ElapsedMilliseconds} ms");
                await LoadAndWait(firstUrl);
                PerfLog($"[PERF] After LoadAndWait page 1 at {perf.ElapsedMilliseconds} ms");
                if (_isCancelled) return;
                if (!_browsingStartedRaised)
                {
                    _browsingStartedRaised = true;
                    OnBrowsingStarted?.Invoke();
                }
                PerfLog($"[PERF] Before GetSourceAsync page 1 at {perf.ElapsedMilliseconds} ms");
                html = await _browser.GetSourceAsync();
                PerfLog($"[PERF] After GetSourceAsync page 1 at {perf.ElapsedMilliseconds} ms, html length={html?.Length ?? 0}");
                ExtractEmails(html, keyword, 1);
            }
            catch (Exception ex) { Log($"Page 1 failed: {ex.Message}"); return; }

            // Pages 2..N
            for (int page = 2; page <= maxPages; page++)
            {
                if (_isCancelled) return;
                try
                {
                    // Waits 2, 3 or 4 seconds, because the upper bound of Random.Next is
                    // exclusive. The wait wakes every 100 ms to check for cancellation.
                    await WaitForCancelAwareDelay(_random.Next(2, 5) * 1000);
                    if (_isCancelled) break;
                    Log($"Loading page {page}");
                    bool clicked = await ClickNext(engine, page);
                    // False means the pager control was missing, the script failed, or the next
                    // page did not finish loading within 8 s.
                    if (!clicked) { Log($"No more pages at {page}"); break; }
                    if (_isCancelled) break;
                    html = await _browser.GetSourceAsync();
                    ExtractEmails(html, keyword, page);
                }
                catch (Exception ex) { Log($"Page {page} failed: {ex.Message}, continuing..."); }
            }
        }

        /// <summary>
        /// The LoadingStateChanged handler is attached before the script runs, so a navigation
        /// started by the click cannot finish unobserved. It is removed in finally so handlers
        /// don't pile up across pages. The method returns true only when the script returned the
        /// boolean true and a load then finished within 8000 ms.
        /// </summary>
        private async Task<bool> ClickNext(string engine, int page)
        {
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<LoadingStateChangedEventArgs> handler = (s, e) =>
            {
                if (!e.IsLoading) tcs.TrySetResult(true);
            };
            _browser.LoadingStateChanged += handler;
            try
            {
                string js = GetNextPageScript(engine, page);
                CefSharp.JavascriptResponse result = await _browser.EvaluateScriptAsync(js);
                if (result.Success && result.Result is bool && (bool)result.Result)
                    return await WaitForNextPageLoad(tcs.Task, 8000);
                return false;
            }
            finally
            {
                _browser.LoadingStateChanged -= handler;
            }
        }

        /// <summary>
        /// Each script returns true only after it has found and activated the engine's pager
        /// control. Google, Bing and Startpage look for the control labelled with the target page
        /// number; DuckDuckGo and Yahoo use a generic Next control. Engines without a case, baidu
        /// included, get the script false and stop after page 1. In the interpolated strings,
        /// doubled braces produce literal JavaScript braces.
        /// </summary>
        private string GetNextPageScript(string engine, int page)
        {
            switch (engine.ToLower())
            {
                case "duckduckgo":
                    return @"(function(){var n=document.querySelector('input[value=""Next""]');if(!n)return false;var f=n.closest('form');if(f)f.submit();else n.click();return true;})();";
                case "google":
                case "google it":
                case "google br":
                    return $"(function(){{var b=document.querySelector('a.fl[aria-label=\"Page {page}\"]');if(!b)return false;b.click();return true;}})();";
                case "bing":
                    return $"(function(){{var b=Array.from(document.querySelectorAll('a.b_widePag')).find(x=>x.textContent.trim()==='{page}');if(!b)return false;b.click();return true;}})();";
                case "yahoo":
                    return $"(function(){{var n=document.querySelector('a.next');if(!n)return false;n.click();return true;}})();";
                case "startpage":
                    return $"(function(){{var b=Array.from(document.querySelectorAll('button[data-testid=\"pagination-button\"]')).find(x=>x.textContent.trim()==='{page}');if(!b)return false;var f=b.closest('form');if(f)f.submit();else b.click();return true;}})();";
                default: return "false";
            }
        }

        /// <summary>
        /// The outcome of the 12 s wait is only logged, never returned, so the caller reads the
        /// page source even after a slow or timed-out load.
        /// </summary>
        private async Task LoadAndWait(string url)
        {
            if (_isCancelled || _browser == null || _browser.IsDisposed) return;

            Stopwatch perf = Stopwatch.StartNew();
            PerfLog($"[PERF] LoadAndWait entered at {perf.ElapsedMilliseconds} ms");
            var tcs = new TaskCompletionSource<bool>();
            EventHandler<LoadingStateChangedEventArgs> handler = (s, e) =>
            {
                PerfLog($"[PERF] LoadingStateChanged IsLoading={e.IsLoading} at {perf.ElapsedMilliseconds} ms");
                if (!e.IsLoading) tcs.TrySetResult(true);
            };
            _browser.LoadingStateChanged += handler;
            try
            {
                PerfLog($"[PERF] Before _browser.Load at {perf.ElapsedMilliseconds} ms | {url}");
                string previousAddress = _browser.Address;
                _browser.Load(url);
                PerfLog($"[PERF] After _browser.Load at {perf.ElapsedMilliseconds} ms");
                bool loaded = await WaitForBrowserLoadOrReady(tcs.Task, 12000, perf, previousAddress);
                PerfLog($"[PERF] WaitForBrowserLoadOrReady returned {loaded} at {perf.ElapsedMilliseconds} ms");
            }
            finally
            {
                _browser.LoadingStateChanged -= handler;
            }
        }

        /// <summary>
        /// Checks three signals every 100 ms and treats the load as done on the first one seen: the
        /// LoadingStateChanged task completes; IsLoading goes from true back to false; or, while
        /// loading has never been observed, Address turns to something other than about:blank and
        /// the page shown before the load. It returns false on timeout or cancellation.
        /// </summary>
        private async Task<bool> WaitForBrowserLoadOrReady(Task loadTask, int timeoutMilliseconds, Stopwatch perf, string previousAddress)
        {
            DateTime deadline = DateTime.Now.AddMilliseconds(timeoutMilliseconds);
            bool hasObservedLoading = false;

            while (!_isCancelled && DateTime.Now < deadline)
            {
                if (loadTask.IsCompleted)
                {
                    PerfLog($"[PERF] Load task completed at {perf.ElapsedMilliseconds} ms");
                    return true;
                }

                bool isLoading = false;
                try
                {
                    // The reads are wrapped because the browser can be disposed between checks;
                    // any failure counts as not loading.
                    isLoading = _browser != null && !_browser.IsDisposed && _browser.IsLoading;
                }
                catch
                {
                }

                if (isLoading)
                {
                    hasObservedLoading = true;
                }
                else if (hasObservedLoading)
                {
                    PerfLog($"[PERF] Browser IsLoading became false at {perf.ElapsedMilliseconds} ms");
                    return true;
                }
                else
                {
                    try
                    {
                        string address = _browser == null ? string.Empty : (_browser.Address ?? string.Empty);
                        if (!string.IsNullOrWhiteSpace(address) && !address.Equals("about:blank", StringComparison.OrdinalIgnoreCase)
                            && !address.Equals(previousAddress, StringComparison.OrdinalIgnoreCase))
                        {
                            PerfLog($"[PERF] Browser address became ready at {perf.ElapsedMilliseconds} ms | {address}");
                            return true;
                        }
                    }
                    catch
                    {
                    }
                }

                await Task.Delay(100);
            }

            PerfLog($"[PERF] Browser wait timed out at {perf.ElapsedMilliseconds} ms");
            return false;
        }

        /// <summary>
        /// The 100 ms delay in WhenAny only wakes the loop to re-check _isCancelled, which the load
        /// and timeout tasks cannot observe. The timeout task is created once, so the limit spans
        /// all iterations rather than restarting each time.
        /// </summary>
        private async Task<bool> WaitForNextPageLoad(Task loadTask, int timeoutMilliseconds)
        {
            Task timeoutTask = Task.Delay(timeoutMilliseconds);
            while (!_isCancelled)
            {
                Task completedTask = await Task.WhenAny(loadTask, timeoutTask, Task.Delay(100));
                if (completedTask == loadTask)
                {
                    return true;
                }

                if (completedTask == timeoutTask)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Sleeps in slices of at most 100 ms, so 3000 ms becomes 30 slices and cancellation is
        /// noticed within one slice instead of after the full delay.
        /// </summary>
        private async Task WaitForCancelAwareDelay(int milliseconds)
        {
            int remaining = milliseconds;
            while (remaining > 0 && !_isCancelled)
            {
                int delay = Math.Min(remaining, 100);
                await Task.Delay(delay);
                remaining -= delay;
            }
        }

        /// <summary>
        /// Both result streams come from the same HTML. Each address fires OnEmailFound with the
        /// page title and the current browser address. The filtered URL list then fires OnUrlsFound
        /// once, and only if it is not empty.
        /// </summary>
        private void ExtractEmails(string html, string keyword, int page)
        {
            List<string> emails = EmailExtractor.Extract(html, null);
            // Falls back to "unknown" when the browser reports no address.
            string srcUrl = _browser.Address ?? "unknown";
            string title  = ExtractPageTitle(html);

            // ── Emails ────────────────────────────────────────────────────
            foreach (string email in emails)
            {
                OnEmailFound?.Invoke(email, title, srcUrl);
            }

            // ── Result URLs ───────────────────────────────────────────────
            var urls = ExtractUrls(html);
            if (urls.Count > 0)
                OnUrlsFound?.Invoke(urls);
        }

        /// <summary>
        /// Duplicates are kept, since a link usually comes from both patterns in
        /// EnumerateUrlCandidates. Any exception ends enumeration and returns whatever was
        /// collected so far.
        /// </summary>
        private List<string> ExtractUrls(string html)
        {
            var urls = new List<string>();
            try
            {
                foreach (string rawUrl in EnumerateUrlCandidates(html ?? string.Empty))
                {
                    string normalized;
                    string host;
                    if (TryNormalizeTargetUrl(rawUrl, out normalized, out host))
                    {
                        urls.Add(normalized);
                    }
                }
            }
            catch { }
            return urls;
        }

        /// <summary>
        /// Makes two passes over the same HTML: first href attribute values, which stop at a #,
        /// then every bare http or https URL anywhere in the text. The sequence is lazy, so
        /// matching runs only as ExtractUrls enumerates it.
        /// </summary>
        private IEnumerable<string> EnumerateUrlCandidates(string html)
        {
            const RegexOptions options = RegexOptions.IgnoreCase;
            foreach (Match match in Regex.Matches(html, @"\bhref\s*=\s*['""'](?<url>https?://[^'""#<>\s]+)", options))
            {
                yield return match.Groups["url"].Value;
            }
            foreach (Match match in Regex.Matches(html, @"https?://[^\s<>\""']+", options))
            {
                yield return match.Value;
            }
        }

        private bool TryNormalizeTargetUrl(string rawUrl, out string normalizedUrl, out string host)
        {
            normalizedUrl = string.Empty;
            host = string.Empty;

            string cleaned = WebUtility.HtmlDecode(rawUrl ?? string.Empty)
                .Trim()
                .TrimEnd('.', ',', ';', ':', ')', ']', '}', '>', '"', '\'');

            Uri uri;
            if (!Uri.TryCreate(cleaned, UriKind.Absolute, out uri))
            {
                return false;
            }

            // Unwrapping happens before the host checks, so a link to an engine's redirect page is
            // judged by its destination instead of by the engine host.
            uri = ResolveSearchEngineRedirect(uri);
            if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
            {
                return false;
            }

            host = (uri.Host ?? string.Empty).ToLowerInvariant();
            if (!IsUsefulDomainHost(host))
            {
                return false;
            }

            if (IsIgnoredHost(host))
            {
                return false;
            }

            if (IsIgnoredResourcePath(uri.AbsolutePath))
            {
                return false;
            }

            normalizedUrl = uri.GetLeftPart(UriPartial.Path).TrimEnd('/');
            if (string.IsNullOrWhiteSpace(normalizedUrl))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only engine hosts are unwrapped. The destination is looked for in the url, u, uddg and r
        /// parameters, and the first one present wins. If none is present, or the value is not an
        /// absolute URI, the original URI is returned, and IsIgnoredHost then rejects it.
        /// </summary>
        private Uri ResolveSearchEngineRedirect(Uri uri)
        {
            string host = (uri.Host ?? string.Empty).ToLowerInvariant();
            if (!IsIgnoredSearchEngineHost(host))
            {
                return uri;
            }

            string candidate = GetQueryValue(uri.Query, "url") ??
                GetQueryValue(uri.Query, "u") ??
                GetQueryValue(uri.Query, "uddg") ??
                GetQueryValue(uri.Query, "r");

            if (string.IsNullOrWhiteSpace(candidate))
            {
                return uri;
            }

            candidate = WebUtility.HtmlDecode(candidate).Trim();
            Uri decoded;
            if (!Uri.TryCreate(candidate, UriKind.Absolute, out decoded))
            {
                return uri;
            }

            return decoded;
        }

        /// <summary>
        /// Splits the query on &amp; and takes the text before the first = as the key; pairs with
        /// no = or an empty key are skipped. Key and value are both plus-to-space converted and
        /// percent-decoded, and keys match ignoring case. An empty value returns an empty string
        /// rather than null, which stops the caller's ?? chain at that parameter.
        /// </summary>
        private string GetQueryValue(string query, string name)
        {
            if (string.IsNullOrWhiteSpace(query))
            {
                return null;
            }

            foreach (string pair in query.TrimStart('?').Split('&'))
            {
                int separatorIndex = pair.IndexOf('=');
                if (separatorIndex <= 0)
                {
                    continue;
                }

                string key = Uri.UnescapeDataString(pair.Substring(0, separatorIndex).Replace("+", " "));
                if (!key.Equals(name, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                return Uri.UnescapeDataString(pair.Substring(separatorIndex + 1).Replace("+", " "));
            }

            return null;
        }

        /// <summary>
        /// Rejects hosts that cannot name a public site: empty hosts, localhost or .local names,
        /// names with no dot, and literal IP addresses such as 192.168.1.5.
        /// </summary>
        private bool IsUsefulDomainHost(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
            {
                return false;
            }

            if (host == "localhost" || host.EndsWith(".local"))
            {
                return false;
            }

            if (!host.Contains("."))
            {
                return false;
            }

            IPAddress ipAddress;
            if (IPAddress.TryParse(host, out ipAddress))
            {
                return false;
            }

            return true;
        }

        private bool IsIgnoredSearchEngineHost(string host)
        {
            return host.Contains("google.")
                || host.Contains("bing.")
                || host.Contains("yahoo.")
                || host.Contains("duckduckgo.")
                || host.Contains("baidu.")
                || host.Contains("startpage.");
        }

        /// <summary>
        /// Covers the engine hosts plus ad, analytics, social, CDN and standards hosts. Matching is
        /// by substring, so one entry covers all of a name's subdomains and country variants; the host
        /// gets a leading dot first, so ".x.com" covers x.com and its subdomains but not box.com.
        /// </summary>
        private bool IsIgnoredHost(string host)
        {
            string[] ignoredParts = new[]
            {
                "google.", "gstatic.", "googleusercontent.", "googleapis.",
                "bing.", "yahoo.", "duckduckgo.", "baidu.", "startpage.",
                "doubleclick.", "googletagmanager.", "google-analytics.",
                "facebook.", "fbcdn.", "twitter.", ".x.com", "linkedin.",
                "youtube.", "ytimg.", "instagram.", "tiktok.",
                "cloudflare.", "cloudfront.", "akamai", "bootstrapcdn.",
                "schema.org", "w3.org"
            };

            foreach (string ignoredPart in ignoredParts)
            {
                if (("." + host).Contains(ignoredPart))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only the ending of the path is tested, so query strings have no effect and extensionless
        /// pages pass.
        /// </summary>
        private bool IsIgnoredResourcePath(string path)
        {
            string lowerPath = (path ?? string.Empty).ToLowerInvariant();
            string[] ignoredExtensions = new[]
            {
                ".js", ".css", ".json", ".xml", ".rss", ".atom",
                ".jpg", ".jpeg", ".png", ".gif", ".webp", ".bmp", ".svg", ".ico", ".avif",
                ".mp3", ".mp4", ".m4v", ".mov", ".avi", ".wmv", ".webm", ".ogg", ".wav",
                ".woff", ".woff2", ".ttf", ".otf", ".eot",
                ".pdf", ".zip", ".rar", ".7z", ".gz", ".tar",
                ".exe", ".msi", ".dmg", ".apk", ".iso"
            };

            foreach (string extension in ignoredExtensions)
            {
                if (lowerPath.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the trimmed text between the end of the first opening title tag and the next
        /// closing one. Entities are left undecoded. A missing marker, or null html through the
        /// caught exception, gives an empty string.
        /// </summary>
        internal static string ExtractPageTitle(string html)
        {
            try
            {
                int start = html.IndexOf("<title", StringComparison.OrdinalIgnoreCase);
                if (start == -1) return "";
                start = html.IndexOf('>', start);
                if (start == -1) return "";
                start++;
                int end = html.IndexOf("</title", start, StringComparison.OrdinalIgnoreCase);
                if (end == -1) return "";
                return html.Substring(start, end - start).Trim();
            }
            catch { return ""; }
        }

        /// <summary>
        /// Every message gets a local-time prefix, for example "[14:03:27] Loading page 2".
        /// </summary>
        private void Log(string msg) =>
            OnLog?.Invoke($"[{DateTime.Now:HH:mm:ss}] {msg}");

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Runs on every close attempt, so even a close that only hides the form stops the
            // current run.
            Cancel();
            if (!_allowClose)
            {
                e.Cancel = true;
                Hide();
                return;
            }

            base.OnFormClosing(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The field is nulled so later Cancel or WaitUntilBrowserReadyAsync calls see null
                // and return early.
                _browser?.Dispose();
                _browser = null;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // SearchEngineForm
            // 
            ClientSize = new Size(800, 480);
            FormBorderStyle = FormBorderStyle.None;
            Name = "SearchEngineForm";
            ResumeLayout(false);
        }
    }
}
