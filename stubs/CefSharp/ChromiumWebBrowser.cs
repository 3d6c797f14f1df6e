/*
 * Stand-in for CefSharp's WinForms browser control; Chromium does not run here. Load fetches the
 * page with a plain HTTP GET (WebRequest), through the request context's http:// proxy server
 * when one is set, and asks RequestHandler for the proxy's credentials when it challenges. It
 * raises LoadingStateChanged (loading, then done), sets Address and keeps the HTML for
 * GetSourceAsync. There is no script engine, so EvaluateScriptAsync always answers
 * Success = false, and a socks5:// proxy is not followed: such a load fails and says why.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace CefSharp
{
    public class LoadingStateChangedEventArgs : EventArgs
    {
        public LoadingStateChangedEventArgs(bool isLoading)
        {
            IsLoading = isLoading;
        }

        public bool IsLoading { get; private set; }
    }

    public class JavascriptResponse
    {
        public bool Success { get; set; }
        public object Result { get; set; }
        public string Message { get; set; }
    }
}

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control, IWebBrowser
    {
        private readonly IRequestContext _requestContext;
        /// <summary>
        /// Each Load and Stop takes a new number, so a fetch that finishes after being superseded
        /// changes nothing.
        /// </summary>
        private int _loadNumber;
        private volatile WebRequest _request;
        private volatile string _source = string.Empty;
        private volatile string _loadError;

        public ChromiumWebBrowser(string address) : this(address, null)
        {
        }

        public ChromiumWebBrowser(string address, IRequestContext requestContext)
        {
            _requestContext = requestContext;
            Address = address;
        }

        public event EventHandler<LoadingStateChangedEventArgs> LoadingStateChanged;

        public IRequestHandler RequestHandler { get; set; }

        public bool IsBrowserInitialized
        {
            get { return IsHandleCreated; }
        }

        public bool IsLoading { get; private set; }

        public string Address { get; private set; }

        public void Load(string url)
        {
            int number = Interlocked.Increment(ref _loadNumber);
            IsLoading = true;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(true));
            Task.Run(() =>
            {
                string source = string.Empty;
                string address = url;
                string error = null;
                try
                {
                    if (!string.Equals(url, "about:blank", StringComparison.OrdinalIgnoreCase))
                    {
                        source = Fetch(url, out address);
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }

                if (number == Volatile.Read(ref _loadNumber))
                {
                    _source = source;
                    _loadError = error;
                    Address = address;
                    FinishLoading();
                }
            });
        }

        public void Stop()
        {
            Interlocked.Increment(ref _loadNumber);
            _request?.Abort();
            if (IsLoading)
            {
                FinishLoading();
            }
        }

        /// <summary>
        /// A failed load faults the task with its reason, so the caller's log tells why the page
        /// is missing.
        /// </summary>
        public Task<string> GetSourceAsync()
        {
            string error = _loadError;
            return error == null
                ? Task.FromResult(_source)
                : Task.FromException<string>(new WebException("Load of " + Address + " failed: " + error));
        }

        public Task<JavascriptResponse> EvaluateScriptAsync(string script)
        {
            return Task.FromResult(new JavascriptResponse { Success = false, Message = "The stand-in browser has no script engine." });
        }

        private void FinishLoading()
        {
            IsLoading = false;
            LoadingStateChanged?.Invoke(this, new LoadingStateChangedEventArgs(false));
        }

        private string Fetch(string url, out string address)
        {
            WebRequest request = WebRequest.Create(url);
            request.Timeout = 30000;
            Uri proxyServer = GetProxyServer();
            if (proxyServer != null)
            {
                if (proxyServer.Scheme != Uri.UriSchemeHttp)
                {
                    throw new NotSupportedException("the stand-in browser follows only http:// proxies, not " + proxyServer);
                }

                request.Proxy = new WebProxy(proxyServer) { Credentials = new ProxyChallenge(this, url, proxyServer) };
            }

            _request = request;
            using (WebResponse response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                address = response.ResponseUri.AbsoluteUri;
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Reads the "server" entry of the context's fixed_servers proxy preference.
        /// </summary>
        private Uri GetProxyServer()
        {
            var proxy = _requestContext?.GetPreference("proxy") as IDictionary<string, object>;
            object server;
            if (proxy == null || !proxy.TryGetValue("server", out server) || server == null)
            {
                return null;
            }

            return new Uri(server.ToString());
        }

        /// <summary>
        /// WebRequest asks for credentials only when the proxy challenges, and that is when the
        /// request handler is asked for them.
        /// </summary>
        private sealed class ProxyChallenge : ICredentials, IAuthCallback
        {
            private readonly ChromiumWebBrowser _browser;
            private readonly string _originUrl;
            private readonly Uri _proxyServer;
            private NetworkCredential _answer;

            public ProxyChallenge(ChromiumWebBrowser browser, string originUrl, Uri proxyServer)
            {
                _browser = browser;
                _originUrl = originUrl;
                _proxyServer = proxyServer;
            }

            public NetworkCredential GetCredential(Uri uri, string authType)
            {
                IRequestHandler handler = _browser.RequestHandler;
                if (handler == null || !handler.GetAuthCredentials(_browser, null, _originUrl, true, _proxyServer.Host, _proxyServer.Port, null, authType, this))
                {
                    return null;
                }

                return _answer;
            }

            public void Continue(string username, string password)
            {
                _answer = new NetworkCredential(username, password);
            }
        }
    }
}
