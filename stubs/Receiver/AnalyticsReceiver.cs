// Stand-in for the analytics server, which these machines cannot reach: takes any POST on a
// port of this machine, answers 200 and hands on each body.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Receiver
{
    /// <summary>
    /// Listens until disposed. Each POST body, "v=...&amp;json=...", goes to the handler before
    /// the sender gets its answer.
    /// </summary>
    public sealed class AnalyticsReceiver : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Action<string> _received;

        public AnalyticsReceiver(int port, Action<string> received)
        {
            _received = received;
            // "+" takes any host name: a request sent through the proxy setting keeps the
            // server's own Host.
            _listener.Prefixes.Add(string.Format("http://+:{0}/", port));
            _listener.Start();
            Task.Run(ListenAsync);
        }

        private async Task ListenAsync()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                if (context.Request.HttpMethod == "POST")
                {
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        _received(await reader.ReadToEndAsync());
                    }
                    context.Response.StatusCode = 200;
                }
                else
                {
                    context.Response.StatusCode = 405;
                }
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
