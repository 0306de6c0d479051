/*
 * Runs end-to-end tests of Updater: each test copies Updater.exe into a fresh temp folder,
 * launches it, drives its windows and checks that it saved GSaveLight.exe, ran it and exited with
 * code 0. The listener loop in Serve answers requests on its own continuations and reads two
 * pieces of state the tests set: served, the bytes to return (null gives a 404), and answer, a
 * gate that holds the response while it is reset. Dispose kills a Updater that is still running,
 * opens the gate so Serve is not left waiting, closes the listener and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Updater.Tests
{
    // Each test starts Updater.exe under Mono from a copy of its build folder, as a user would,
    // with UPDATE_URL at an HttpListener on 127.0.0.1, and clicks its windows with xdotool.
    public sealed class UpdaterTests : IDisposable
    {
        /// <summary>
        /// In milliseconds, used both for waiting on Updater's exit and for polling for a window.
        /// </summary>
        private const int Timeout = 30000;

        private static readonly string Build = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// This is both what the server returns by default and the content the downloaded file must
        /// have.
        /// </summary>
        private static readonly byte[] Program = File.ReadAllBytes(Path.Combine(Build, "GSaveLight.exe"));

        private readonly HttpListener server = new HttpListener();
        /// <summary>
        /// Starts set, so answers go out at once; a test resets it to keep a download in progress.
        /// </summary>
        private readonly ManualResetEventSlim answer = new ManualResetEventSlim(true);
        /// <summary>
        /// A random name under the temp path, so each test instance gets its own folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string url;
        private byte[] served = Program;
        private Process updater;

        public UpdaterTests()
        {
            // Port 0 lets the system pick a free port, which is read and then released for
            // HttpListener to take.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/update/";
            probe.Stop();
            server.Prefixes.Add(url);
            server.Start();
            // Serve is async void and not awaited, so its loop keeps running until the listener is
            // closed.
            Serve();
        }

        [Fact]
        public void StartDownloadsGSaveLightStartsItAndExits()
        {
            Start();
            AssertStartedAndExited();
        }

        [Fact]
        public void FailedDownloadKeepsTheWindowAndUpdateRetries()
        {
            // Serve answers null with a 404, so the download fails and the test expects an OK
            // window.
            served = null;
            Start();
            Click("OK");
            Assert.False(updater.HasExited);
            served = Program;
            Click("Update");
            AssertStartedAndExited();
        }

        [Fact]
        public void UpdateIsNotTakenDuringTheDownload()
        {
            // With the gate reset, Serve waits before writing the body, so the download stays in
            // progress while Update is clicked.
            answer.Reset();
            Start();
            Click("Update");
            Thread.Sleep(3000);
            // Empty output means xdotool found no visible window named OK.
            Assert.Equal("", Tool("xdotool", "search --onlyvisible --name ^OK$"));
            answer.Set();
            AssertStartedAndExited();
        }

        [Fact]
        public void RunStartsTheDownloadedProgramWhenItCouldNotBeStarted()
        {
            // Bytes that are not an executable, so the downloaded file exists but cannot be
            // started.
            served = Encoding.ASCII.GetBytes("not a program");
            Start();
            Find("Run");
            Assert.False(updater.WaitForExit(2000), "Updater exited though the program could not be started");
            // Puts the real program in place of the bad download before Run is clicked.
            File.WriteAllBytes(Path.Combine(folder, "GSaveLight.exe"), Program);
            Click("Run");
            AssertStartedAndExited();
        }

        private async void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    // Closing the listener in Dispose makes this throw, which ends the loop.
                    context = await server.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Only the exact path gets a body: url + "GSaveLight.exe" has the path
                // /update/GSaveLight.exe, and any other path gives a 404.
                byte[] body = context.Request.Url.AbsolutePath == "/update/GSaveLight.exe" ? served : null;
                if (body == null)
                {
                    context.Response.StatusCode = 404;
                }
                else
                {
                    // Only answers with a body wait on the gate, so 404s are never held.
                    answer.Wait();
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
        }

        private void Start()
        {
            // CreateDirectory does nothing on an existing folder, but File.Copy without overwrite
            // throws if Start runs twice in one test.
            Directory.CreateDirectory(folder);
            foreach (string name in new[] { "Updater.exe", "Microsoft.VisualBasic.dll" })
            {
                File.Copy(Path.Combine(Build, name), Path.Combine(folder, name));
            }
            var info = new ProcessStartInfo("mono", Path.Combine(folder, "Updater.exe"))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            info.EnvironmentVariables["UPDATE_URL"] = url + "GSaveLight.exe";
            updater = Process.Start(info);
        }

        private void AssertStartedAndExited()
        {
            Assert.True(updater.WaitForExit(Timeout), "Updater did not exit");
            Assert.Equal(0, updater.ExitCode);
            // The GSaveLight stub prints this line; the test expects it in Updater's redirected
            // output.
            Assert.Contains("GSaveLight started.", updater.StandardOutput.ReadToEnd());
            // A partial or wrong download fails here, since the saved file must match the program
            // byte for byte.
            Assert.Equal(Program, File.ReadAllBytes(Path.Combine(folder, "GSaveLight.exe")));
        }

        // Under Mono each control is an X window named by its text.
        private static string Find(string text)
        {
            string window = "";
            // Polls every 200 ms until a window is found or Timeout has passed.
            for (var watch = Stopwatch.StartNew(); window == "" && watch.ElapsedMilliseconds < Timeout; Thread.Sleep(200))
            {
                // The name is anchored at both ends, so OK does not match OKAY; with several
                // matches the first id is taken, and empty output splits to "" so the loop goes
                // on.
                window = Tool("xdotool", "search --onlyvisible --name ^" + text + "$").Split('\n')[0];
            }
            Assert.True(window != "", "no window " + text);
            return window;
        }

        // Clicks the middle of the window, placed by xwininfo.
        private static void Click(string text)
        {
            string place = Tool("xwininfo", "-id " + Find(text));
            // Reads a number such as "Width:  80" from xwininfo's output; int.Parse throws if the
            // field is missing.
            int Field(string name) => int.Parse(Regex.Match(place, name + @":\s+(-?\d+)").Groups[1].Value);
            // Aims at the centre: upper-left X 100 and Width 80 give x 140.
            Tool("xdotool", "mousemove " + (Field("Absolute upper-left X") + Field("Width") / 2) + " "
                + (Field("Absolute upper-left Y") + Field("Height") / 2) + " click 1");
        }

        private static string Tool(string name, string arguments)
        {
            using (Process tool = Process.Start(new ProcessStartInfo(name, arguments) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // The output is read to its end before WaitForExit, so the tool cannot block on a
                // full pipe.
                string output = tool.StandardOutput.ReadToEnd().Trim();
                tool.WaitForExit();
                return output;
            }
        }

        public void Dispose()
        {
            if (updater != null && !updater.HasExited)
            {
                updater.Kill();
            }
            answer.Set();
            server.Close();
            // Every test calls Start first, since Directory.Delete throws on a folder that does
            // not exist.
            Directory.Delete(folder, true);
        }
    }
}
