using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Updater.Tests
{
    // Each test starts Updater.exe under Mono from a copy of its build folder, as a user would,
    // with UPDATE_URL at an HttpListener on 127.0.0.1.
    public sealed class UpdaterTests : IDisposable
    {
        private const int Timeout = 30000;

        private readonly HttpListener server = new HttpListener();
        private readonly BlockingCollection<string> requests = new BlockingCollection<string>();
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string url;
        private Process updater;

        public UpdaterTests()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/update/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
            Serve();
        }

        [Fact]
        public void StartAsksTheUpdateAddress()
        {
            Start();
            Assert.True(requests.TryTake(out string path, Timeout), "Updater asked nothing");
            Assert.Equal("/update/GSaveLight.exe", path);
        }

        private async void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await server.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                requests.Add(context.Request.Url.AbsolutePath);
                context.Response.StatusCode = 404;
                context.Response.Close();
            }
        }

        private void Start()
        {
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "Updater.exe", "Microsoft.VisualBasic.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name), Path.Combine(folder, name));
            }
            var info = new ProcessStartInfo("mono", Path.Combine(folder, "Updater.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["UPDATE_URL"] = url + "GSaveLight.exe";
            updater = Process.Start(info);
        }

        public void Dispose()
        {
            if (updater != null && !updater.HasExited)
            {
                updater.Kill();
            }
            server.Close();
            Directory.Delete(folder, true);
        }
    }
}
