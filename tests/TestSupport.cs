/*
 * What the tests share: the main window run as the program runs it, and a local web server on
 * 127.0.0.1 that also acts as an http proxy. Tests run one at a time, as they share config.ini,
 * the process-wide proxy settings and one display.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DomainBasedEMailScraper.Tests
{
    internal static class MainWindow
    {
        /// <summary>
        /// One UI thread for all tests, as the program has: under Mono, awaits on a second UI thread
        /// of the process were seen never to resume.
        /// </summary>
        private static readonly Lazy<Control> UiThread = new Lazy<Control>(() =>
        {
            Control invoker = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                invoker = new Control();
                invoker.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return invoker;
        });

        /// <summary>
        /// Makes and shows the window on the UI thread, runs the action, then closes it, so
        /// opening and closing work as for a user.
        /// </summary>
        public static void Run(Func<Form1, Task> action)
        {
            var done = new TaskCompletionSource<Exception>();
            UiThread.Value.BeginInvoke((Action)(async () =>
            {
                Exception error = null;
                var form = new Form1(null);
                try
                {
                    form.Show();
                    await action(form);
                }
                catch (Exception ex)
                {
                    error = ex;
                }

                form.Close();
                done.SetResult(error);
            }));
            Assert.True(done.Task.Wait(TimeSpan.FromMinutes(2)), "the window did not close");
            if (done.Task.Result != null)
            {
                ExceptionDispatchInfo.Capture(done.Task.Result).Throw();
            }
        }

        public static void DeleteConfig()
        {
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.ini"));
        }

        public static string[] Emails(Form1 form)
        {
            return form.listViewEmails.Items.Cast<ListViewItem>().Select(x => x.Text).ToArray();
        }
    }

    /// <summary>
    /// Serves pages from a function of host and path. A CONNECT opens a tunnel served over TLS
    /// with the test certificate, so any https host can be played; with ProxyCredentials set, a
    /// CONNECT without them gets a 407 challenge. A TLS hello sent to the plain port is closed.
    /// </summary>
    internal sealed class LocalWebServer : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly Func<string, string, string> _pages;
        private readonly X509Certificate2 _certificate =
            new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "test.pfx"), "test");

        public LocalWebServer(Func<string, string, string> pages)
        {
            _pages = pages;
            _listener.Start();
            Task.Run(AcceptLoop);
        }

        public int Port
        {
            get { return ((IPEndPoint)_listener.LocalEndpoint).Port; }
        }

        /// <summary>
        /// user:password that a CONNECT must bring.
        /// </summary>
        public string ProxyCredentials { get; set; }

        public ConcurrentQueue<string> Served { get; } = new ConcurrentQueue<string>();

        public void Dispose()
        {
            _listener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }

                // A thread of its own, as a connection may block on reads for as long as the client
                // keeps it open.
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    string[] head;
                    while ((head = ReadHead(stream)) != null && head[0].StartsWith("CONNECT "))
                    {
                        string expected = "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ProxyCredentials ?? string.Empty));
                        if (ProxyCredentials != null && !head.Contains(expected, StringComparer.OrdinalIgnoreCase))
                        {
                            Write(stream, "HTTP/1.1 407 Proxy Authentication Required\r\nProxy-Authenticate: Basic realm=\"test\"\r\nContent-Length: 0\r\n\r\n");
                            continue;
                        }

                        Write(stream, "HTTP/1.1 200 Connection established\r\n\r\n");
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                        string host = head[0].Split(' ')[1].Split(':')[0];
                        head = ReadHead(tls);
                        Respond(tls, host, head[0].Split(' ')[1]);
                        return;
                    }

                    if (head != null)
                    {
                        string host = head.First(x => x.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)).Substring(5).Trim().Split(':')[0];
                        Respond(stream, host, new Uri(new Uri("http://" + host), head[0].Split(' ')[1]).PathAndQuery);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void Respond(Stream stream, string host, string path)
        {
            string page = _pages(host, path);
            Served.Enqueue(host + path);
            byte[] body = Encoding.UTF8.GetBytes(page ?? "not found");
            Write(stream, string.Format("HTTP/1.1 {0}\r\nContent-Type: text/html; charset=utf-8\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n",
                page == null ? "404 Not Found" : "200 OK", body.Length));
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        private static string[] ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            int value;
            while (!head.ToString().EndsWith("\r\n\r\n") && (value = stream.ReadByte()) >= 0)
            {
                if (head.Length == 0 && !char.IsLetter((char)value))
                {
                    return null;
                }

                head.Append((char)value);
            }

            return head.Length == 0 ? null : head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }
    }
}
