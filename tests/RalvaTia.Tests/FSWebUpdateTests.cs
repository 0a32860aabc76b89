using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using FendaTor;
using Xunit;

namespace RalvaTia.Tests
{
    public class FSWebUpdateTests
    {
        /// <summary>
        /// Serves one answer on 127.0.0.1, at the address the WebUpdateUrl setting names, and
        /// returns the update after its check has ended.
        /// </summary>
        private static FSWebUpdate VersionCheck(string body)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/links.json";
            probe.Stop();

            using (RegistryKeyScope settings = new RegistryKeyScope(RegistryKeyScope.Settings))
            using (HttpListener listener = new HttpListener())
            {
                settings.Set("WebUpdateUrl", url, Microsoft.Win32.RegistryValueKind.String);
                listener.Prefixes.Add(url.Replace("links.json", ""));
                listener.Start();
                Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] content = Encoding.UTF8.GetBytes(body);
                    context.Response.OutputStream.Write(content, 0, content.Length);
                    context.Response.Close();
                });

                FSWebUpdate update = new FSWebUpdate();
                ManualResetEventSlim detected = new ManualResetEventSlim();
                update.FirmwareUpdateDetected += () => detected.Set();
                update.NewVersionCheck();

                Assert.True(detected.Wait(20000));
                return update;
            }
        }

        [Fact]
        public void VideoVersionAndLinkComeFromTheConfiguredAddress()
        {
            FSWebUpdate update = VersionCheck("{\"BentleyVideo\":{\"latestVersion\":\"1.0.3.2\",\"zip\":\"http://127.0.0.1/video.zip\"}}");

            Assert.True(update.IsOnlineUpdateChecked);
            Assert.True(update.IsBentleyVideoVersionAcquired);
            Assert.Equal("1.0.3.2", update.BentleyVideoVersion);
            Assert.Equal("http://127.0.0.1/video.zip", update.LinkToZip);
        }

        [Fact]
        public void UnexpectedAnswerEndsTheCheckWithoutVersion()
        {
            FSWebUpdate update = VersionCheck("<html>not the links file</html>");

            Assert.True(update.IsOnlineUpdateChecked);
            Assert.False(update.IsBentleyVideoVersionAcquired);
            Assert.Equal("0.0.0.0", update.BentleyVideoVersion);
        }
    }
}
