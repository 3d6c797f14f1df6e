/*
 * The proxy box's text and the server string the browser's proxy preference gets from it.
 */
using Xunit;

namespace DomainBasedEMailScraper.Tests
{
    public class ProxyInfoTests
    {
        /// <summary>
        /// The second case trims the spaces, splits at the last @ so the password keeps its @ and
        /// colon, and takes the socks5 scheme from the type passed in, not from the text.
        /// </summary>
        [Theory]
        [InlineData("127.0.0.1:8080", ProxyType.Http, "http://127.0.0.1:8080", null, null)]
        [InlineData(" me:p@ss:w@proxy.example:1080 ", ProxyType.Socks5, "socks5://proxy.example:1080", "me", "p@ss:w")]
        public void ProxyTextGivesServerAndCredentials(string text, ProxyType type, string server, string username, string password)
        {
            ProxyInfo proxy;
            Assert.True(ProxyInfo.TryParse(text, type, out proxy));
            Assert.Equal(server, proxy.ToCefProxyServerString());
            Assert.Equal(username, proxy.Username);
            Assert.Equal(password, proxy.Password);
            Assert.Equal(username != null, proxy.HasCredentials);
        }

        /// <summary>
        /// These are refused in turn for having no port separator, a port of 0 below the 1 to 65535
        /// range, and a host with a space that Uri.CheckHostName rates Unknown.
        /// </summary>
        [Theory]
        [InlineData("proxy.example")]
        [InlineData("proxy.example:0")]
        [InlineData("bad host:80")]
        public void ProxyTextThatDoesNotParseIsRefused(string text)
        {
            ProxyInfo proxy;
            Assert.False(ProxyInfo.TryParse(text, ProxyType.Http, out proxy));
        }
    }
}
