// Stand-in for the licence server: answers every feature check (GET licence/FEATURE) on
// 127.0.0.1 with a refusal, as JSON {"IsValid": false, "Error": "..."}. It holds no licences.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Stubs
{
    /// <summary>
    /// A licence server that refuses every feature.
    /// </summary>
    public sealed class LicenceServer
    {
        private readonly HttpListener _listener = new HttpListener();

        public LicenceServer()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public string Url { get; }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                string feature = context.Request.Url.Segments[^1];
                string answer = JsonSerializer.Serialize(new { IsValid = false, Error = "This machine holds no licence for " + feature + "." });
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
