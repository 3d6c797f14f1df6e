/*
 * Stand-in for CefSharp's request contexts: a context keeps the preferences that its handler set
 * for context initialisation, so the stand-in browser can read the "proxy" preference.
 */
using System.Collections.Generic;

namespace CefSharp
{
    public interface IRequestContext
    {
        object GetPreference(string name);
    }

    public class RequestContext : IRequestContext
    {
        private readonly Dictionary<string, object> _preferences;

        /// <summary>
        /// The context counts as initialised once built, so the handler's preferences apply here.
        /// </summary>
        public RequestContext(Handler.RequestContextHandler handler)
        {
            _preferences = new Dictionary<string, object>(handler.Preferences);
        }

        public object GetPreference(string name)
        {
            object value;
            return _preferences.TryGetValue(name, out value) ? value : null;
        }
    }
}

namespace CefSharp.Handler
{
    public class RequestContextHandler
    {
        internal Dictionary<string, object> Preferences { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Returns the handler itself so calls can be chained, as in the real library.
        /// </summary>
        public RequestContextHandler SetPreferenceOnContextInitialized(string name, object value)
        {
            Preferences[name] = value;
            return this;
        }
    }
}
