/*
 * Stand-in for CefSharp's process-wide Cef class and its settings: there is no Chromium process
 * to start, so Initialize only records that it was called and Shutdown clears that again.
 */
using System.Collections.Generic;

namespace CefSharp
{
    public static class Cef
    {
        private static volatile bool _initialized;

        /// <summary>
        /// Nullable as in the real library, which is why callers compare it with == true.
        /// </summary>
        public static bool? IsInitialized
        {
            get { return _initialized; }
        }

        public static bool Initialize(CefSettings settings, bool performDependencyCheck, IBrowserProcessHandler browserProcessHandler)
        {
            _initialized = true;
            return true;
        }

        public static void Shutdown()
        {
            _initialized = false;
        }
    }

    public class CefSettings
    {
        public string CachePath { get; set; }
        public string LogFile { get; set; }
        public bool PersistSessionCookies { get; set; }
        public Dictionary<string, string> CefCommandLineArgs { get; } = new Dictionary<string, string>();
    }

    public interface IBrowserProcessHandler
    {
    }
}
