/*
 * Entry point and process-wide setup. Main sets .NET HTTP defaults, requires the start-up licence
 * check to pass before showing Form1, and shuts CefSharp down on exit if it was started. CefSharp
 * is initialised on demand by EnsureCefSharpInitialized. Each SearchEngineForm reads the proxy
 * stored through SetCefProxy when it is constructed, so the proxy must be set before those forms
 * are built.
 */
using CefSharp;
using CefSharp.WinForms;
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;

namespace DomainBasedEMailScraper
{
    internal static class Program
    {
        /// <summary>
        /// Marked volatile so a proxy set on one thread is seen by forms created on another.
        /// </summary>
        private static volatile ProxyInfo _cefProxy = null;

        internal static ProxyInfo CefProxy
        {
            get { return _cefProxy; }
        }

        internal static void SetCefProxy(ProxyInfo proxy)
        {
            _cefProxy = proxy;
        }

        [STAThread]
        private static void Main()
        {
            // These settings govern .NET HTTP requests only; the CefSharp browser uses Chromium's
            // own network stack.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            ServicePointManager.DefaultConnectionLimit = 256;
            ServicePointManager.Expect100Continue = false;
            ServicePointManager.UseNagleAlgorithm = false;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // If the licence check fails, the app exits before any form or CefSharp starts, so
            // there is nothing to shut down.
            if (!LicenseManager.EnsureStartupLicense(null))
            {
                return;
            }

            try
            {
                Application.Run(new Form1(LicenseManager.CurrentSession));
            }
            finally
            {
                // Cef.Shutdown is only called after a successful Initialize, and the finally block
                // makes it run even if Form1 throws.
                if (Cef.IsInitialized == true)
                {
                    Cef.Shutdown();
                }
            }
        }

        /// <summary>
        /// Can be called repeatedly; once CefSharp is initialised it returns true at once. Failures
        /// are shown in a message box and reported as false rather than thrown.
        /// </summary>
        internal static bool EnsureCefSharpInitialized()
        {
            if (Cef.IsInitialized == true)
            {
                return true;
            }

            try
            {
                string appFolder = AppDomain.CurrentDomain.BaseDirectory;
                // The cache folder is keyed by the install folder and by the process id, so two
                // installs, or two processes running at once, never share a cache or user-data
                // directory.
                string cacheRoot = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "DomainBasedEMailScraper",
                    "CefSharp",
                    MakeSafePathPart(appFolder),
                    Process.GetCurrentProcess().Id.ToString());

                Directory.CreateDirectory(cacheRoot);

                CefSettings settings = new CefSettings();
                settings.CachePath = Path.Combine(cacheRoot, "Cache");
                settings.LogFile = Path.Combine(cacheRoot, "cef.log");
                settings.PersistSessionCookies = false;
                settings.CefCommandLineArgs["user-data-dir"] = Path.Combine(cacheRoot, "UserData");

                // true asks CefSharp to check its native dependencies before starting; no browser
                // process handler is supplied.
                bool initialized = Cef.Initialize(settings, true, null);
                if (!initialized)
                {
                    MessageBox.Show(
                        "Failed to initialize CefSharp. Please check cef.log under: " + cacheRoot,
                        "CefSharp Error",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                return initialized;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Failed to initialize CefSharp: " + ex.Message,
                    "CefSharp Error",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Flattens a folder path into one folder name. For example, C:\Apps\Scraper\ becomes
        /// C__Apps_Scraper: each invalid character becomes an underscore, then leading and trailing
        /// underscores are trimmed. If nothing is left, the result is Default.
        /// </summary>
        private static string MakeSafePathPart(string value)
        {
            string result = value ?? string.Empty;
            foreach (char invalidChar in Path.GetInvalidFileNameChars())
            {
                result = result.Replace(invalidChar, '_');
            }

            result = result.Replace(':', '_')
                .Replace('\\', '_')
                .Replace('/', '_')
                .Trim('_');

            return string.IsNullOrWhiteSpace(result) ? "Default" : result;
        }
    }
}
