/*
 * Answers the browser's proxy authentication challenges with the user name and password typed in
 * the proxy box; a server's own challenge is left unanswered.
 */
using CefSharp;

namespace DomainBasedEMailScraper
{
    public class ProxyRequestHandler : CefSharp.Handler.RequestHandler
    {
        private readonly string _username;
        private readonly string _password;

        public ProxyRequestHandler(string username, string password)
        {
            _username = username;
            _password = password;
        }

        protected override bool GetAuthCredentials(IWebBrowser chromiumWebBrowser, IBrowser browser, string originUrl, bool isProxy, string host, int port, string realm, string scheme, IAuthCallback callback)
        {
            if (!isProxy)
            {
                return false;
            }

            callback.Continue(_username, _password);
            return true;
        }
    }
}
