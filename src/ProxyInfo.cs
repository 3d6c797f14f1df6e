/*
 * One proxy server as typed in the main window: its kind, address and optional credentials.
 * TryParse reads the proxy box (host:port or user:password@host:port); ToCefProxyServerString
 * gives the server string of the browser's fixed_servers proxy preference.
 */
using System;

namespace DomainBasedEMailScraper
{
    public sealed class ProxyInfo
    {
        public ProxyType Type { get; set; }
        public string Host { get; set; }
        public int Port { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// A user name alone is enough, since some proxies take an empty password.
        /// </summary>
        public bool HasCredentials
        {
            get { return !string.IsNullOrEmpty(Username); }
        }

        public string ToCefProxyServerString()
        {
            return (Type == ProxyType.Socks5 ? "socks5://" : "http://") + Host + ":" + Port;
        }

        /// <summary>
        /// Empty text means no proxy: it succeeds with a null proxy. The credentials are split at
        /// the last @ and then at the first colon, so a password may hold both.
        /// </summary>
        public static bool TryParse(string text, ProxyType type, out ProxyInfo proxy)
        {
            proxy = null;
            string cleaned = (text ?? string.Empty).Trim();
            if (cleaned.Length == 0)
            {
                return true;
            }

            string username = null;
            string password = null;
            int at = cleaned.LastIndexOf('@');
            if (at >= 0)
            {
                string credentials = cleaned.Substring(0, at);
                int colon = credentials.IndexOf(':');
                username = colon < 0 ? credentials : credentials.Substring(0, colon);
                password = colon < 0 ? string.Empty : credentials.Substring(colon + 1);
                cleaned = cleaned.Substring(at + 1);
            }

            int portSeparator = cleaned.LastIndexOf(':');
            int port;
            if (portSeparator <= 0 || !int.TryParse(cleaned.Substring(portSeparator + 1), out port) || port < 1 || port > 65535 ||
                Uri.CheckHostName(cleaned.Substring(0, portSeparator)) == UriHostNameType.Unknown)
            {
                return false;
            }

            proxy = new ProxyInfo
            {
                Type = type,
                Host = cleaned.Substring(0, portSeparator),
                Port = port,
                Username = username,
                Password = password
            };
            return true;
        }
    }
}
