/*
 * Tests the update checker and the downloader against local servers. Site serves one byte array
 * through HttpListener on a free port, optionally pausing halfway. Check runs a WebUpdateCheck and
 * waits up to 20 seconds for its done callback through a BlockingCollection. Further tests cover
 * version comparison, a download that reports progress during a pause, a raw TCP server that
 * closes after half the announced length, and the UpdateForm's message when its only mirror cannot
 * be reached.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using HttpDownload;
using SolreRen.AutomaticUpdateChecker;
using Xunit;

namespace Conan_Stats.Tests
{
    public class UpdateTests
    {
        /// <summary>
        /// A small web site on 127.0.0.1 that serves one file; with a pause, half of it comes
        /// first and the rest after the pause.
        /// </summary>
        class Site : IDisposable
        {
            private HttpListener gListener = new HttpListener();
            public string URL;

            public Site(byte[] Content, int PauseMilliseconds)
            {
                // HttpListener prefixes must end with a slash, and the same string serves as the
                // base URL for requests.
                URL = "http://127.0.0.1:" + DataTransferTests.FreePort() + "/";
                gListener.Prefixes.Add(URL);
                gListener.Start();
                // A background thread answers requests one after another without keeping the test
                // process alive.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            // GetContext blocks until a request arrives and throws once the
                            // listener is closed, which ends the loop through the catch.
                            HttpListenerContext Context = gListener.GetContext();
                            // The full length is announced first, so the client knows the total
                            // while only half has arrived.
                            Context.Response.ContentLength64 = Content.Length;
                            // Integer halves: 200,000 bytes split into 100,000 and 100,000. An odd
                            // length such as 5 would split into 2 then 3.
                            Context.Response.OutputStream.Write(Content, 0, Content.Length / 2);
                            // Flushing sends the first half before the pause, so the client can
                            // report progress during it.
                            Context.Response.OutputStream.Flush();
                            Thread.Sleep(PauseMilliseconds);
                            Context.Response.OutputStream.Write(Content, Content.Length / 2, Content.Length - Content.Length / 2);
                            Context.Response.Close();
                        }
                    }
                    catch (Exception)
                    {
                        // The listener was stopped.
                    }
                }) { IsBackground = true }.Start();
            }

            public void Dispose()
            {
                // Closing the listener makes the serving thread's GetContext throw and stop.
                gListener.Close();
            }
        }

        static WebUpdateCheck.UpdateCheckDone Check(params string[] URLs)
        {
            return Check(new WebUpdateCheck(), URLs);
        }

        static WebUpdateCheck.UpdateCheckDone Check(WebUpdateCheck UpdateCheck, string[] URLs)
        {
            // The done callback only adds to this collection, so the test thread can block on it
            // with a timeout.
            BlockingCollection<WebUpdateCheck.UpdateCheckDone> Done = new BlockingCollection<WebUpdateCheck.UpdateCheckDone>();
            UpdateCheck.CurrentVersionNumber = "1.0.0.0";
            UpdateCheck.UpdateURLs = URLs;
            UpdateCheck.cbDoneWithCheck = Status => Done.Add(Status);
            UpdateCheck.StartUpdateCheck();

            WebUpdateCheck.UpdateCheckDone Result;
            // If no callback arrives within 20,000 ms, the test fails instead of hanging.
            Assert.True(Done.TryTake(out Result, 20000), "the check never ended");
            return Result;
        }

        static Site VersionFile(string Version)
        {
            // The file holds a version line and a download URL line, separated by CRLF.
            return new Site(Encoding.UTF8.GetBytes("Program Version: " + Version + "\r\nDownload URL: http://127.0.0.1/ConanStatsSetup.exe\r\n"), 0);
        }

        [Fact]
        public void UpdateCheckGoesThroughTheMirrors()
        {
            // Nothing listens on this free port, so requests to it fail.
            string Down = "http://127.0.0.1:" + DataTransferTests.FreePort() + "/ConanStatsVersion.txt";
            using (Site Newer = VersionFile("1.0.1.0"))
            using (Site Same = VersionFile("1.0.0.0"))
            {
                // The first mirror is down, so the second is asked.
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NewExeUpdate, Check(Down, Newer.URL));
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NoUpdates, Check(Same.URL));

                // A checker can check again.
                WebUpdateCheck Checker = new WebUpdateCheck();
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NoUpdates, Check(Checker, new[] { Same.URL }));
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NoUpdates, Check(Checker, new[] { Same.URL }));
            }
            // The sites are disposed by now, and with every mirror down the check reports an
            // error.
            Assert.Equal(WebUpdateCheck.UpdateCheckDone.ErrorCheckForUpdate, Check(Down, Down));
        }

        [Theory]
        [InlineData("1.0.0.1", "1.0.0.0", true)]
        [InlineData("1.0.0.0", "1.0.0.0", false)]
        [InlineData("2.0.0.0", "1.9.9.9", true)]
        [InlineData("1.0.0.9", "1.1.0.0", false)]
        [InlineData("1.2", "1.0.0.0", true)]
        [InlineData("1.0.x.0", "1.0.0.0", false)]
        public void NewerVersion(string NewVersion, string CurrentVersion, bool IsNewer)
        {
            Assert.Equal(IsNewer, SolreRen.AutomaticUpdateChecker.Utils.IsNewerVersion(NewVersion, CurrentVersion));
        }

        [Theory]
        [InlineData("1.0.0.0", true)]
        [InlineData("1.0.0", false)]
        [InlineData("1.0.a.0", false)]
        [InlineData(null, false)]
        public void ValidVersionNumber(string Version, bool IsValid)
        {
            // Only four numeric parts pass. Three parts, a letter or null fail.
            Assert.Equal(IsValid, SolreRen.AutomaticUpdateChecker.Utils.IsValidVersionNumber(Version));
        }

        [Fact]
        public void DownloadsIntoAFileReportingProgress()
        {
            byte[] Content = new byte[200000];
            // A fixed seed makes the 200,000 bytes the same on every run.
            new Random(2).NextBytes(Content);
            string FileName = Path.GetTempFileName();
            BlockingCollection<string> Events = new BlockingCollection<string>();
            // The 1,500 ms pause halfway gives the downloader time to report progress before the
            // end.
            using (Site Update = new Site(Content, 1500))
            {
                WebDownloader Downloader = new WebDownloader();
                Downloader.CallbackProgress = (ID, BytesRead, TotalBytes) => Events.Add("progress " + BytesRead + "/" + TotalBytes);
                Downloader.CallbackDownloadComplete = ID => Events.Add("complete");
                Downloader.CallbackDownloadError = (ID, Error) => Events.Add(Error.ToString());
                Downloader.StartDownload(Update.URL + "ConanStatsSetup.exe", FileName);

                string Event;
                Assert.True(Events.TryTake(out Event, 10000));
                // Reported while the download waits halfway.
                Assert.Matches("^progress [0-9]+/200000$", Event);
                // The first event comes during the pause, so it cannot already show all 200,000
                // bytes.
                Assert.NotEqual("progress 200000/200000", Event);
                // Progress events are skipped until some other event arrives, which must be
                // completion.
                while (Event.StartsWith("progress"))
                    Assert.True(Events.TryTake(out Event, 10000));
                Assert.Equal("complete", Event);
            }
            // The file is read only after completion, and its bytes must match the served content
            // exactly.
            Assert.Equal(Content, File.ReadAllBytes(FileName));
        }

        [Fact]
        public void DownloadCutShortIsAnError()
        {
            // Each request gets half of the announced length, then a pause and the end of the
            // connection.
            TcpListener Listener = new TcpListener(IPAddress.Loopback, 0);
            Listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient Client = Listener.AcceptTcpClient())
                        {
                            NetworkStream Stream = Client.GetStream();
                            byte[] Buffer = new byte[4096];
                            string Request = "";
                            // Reads until the blank line that ends the HTTP headers. The body of
                            // the request is not needed.
                            while (!Request.Contains("\r\n\r\n"))
                                Request += Encoding.ASCII.GetString(Buffer, 0, Stream.Read(Buffer, 0, Buffer.Length));
                            // The header promises 200,000 bytes and asks that the connection be
                            // closed afterwards.
                            byte[] Head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 200000\r\nConnection: close\r\n\r\n");
                            Stream.Write(Head, 0, Head.Length);
                            // Only 100,000 zero bytes are sent. After the pause, the using block
                            // closes the connection short of the promised length.
                            Stream.Write(new byte[100000], 0, 100000);
                            Thread.Sleep(1500);
                        }
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }) { IsBackground = true }.Start();

            BlockingCollection<string> Events = new BlockingCollection<string>();
            try
            {
                WebDownloader Downloader = new WebDownloader();
                Downloader.CallbackDownloadComplete = ID => Events.Add("complete");
                Downloader.CallbackDownloadError = (ID, Error) => Events.Add(Error.ToString());
                // Port 0 let the system pick a free port, which is read back from the listener's
                // endpoint.
                Downloader.StartDownload("http://127.0.0.1:" + ((IPEndPoint)Listener.LocalEndpoint).Port + "/ConanStatsSetup.exe", Path.GetTempFileName());

                string Event;
                Assert.True(Events.TryTake(out Event, 10000));
                // The error's ToString gives its enum name, so the short read surfaces as
                // ErrorDownloading.
                Assert.Equal("ErrorDownloading", Event);
            }
            finally
            {
                // Stopping the listener makes AcceptTcpClient throw, which ends the server thread.
                Listener.Stop();
            }
        }

        [Fact]
        public void UpdateFormTellsOfAFailedDownload()
        {
            using (UpdateForm Update = new UpdateForm())
            using (Ui Answers = new Ui(OpenForm => false))
            {
                // The only mirror is a free port with nothing listening, so the download must
                // fail.
                Update.AddUpdateDownloadMirror("http://127.0.0.1:" + DataTransferTests.FreePort() + "/ConanStatsSetup.exe");
                Update.Show();
                Button UpdateNow = Ui.Find<Button>(Update, "g_bUpdateNow");
                UpdateNow.PerformClick();
                // The button is disabled while the download runs and is enabled again once the
                // failure is reported.
                Assert.False(UpdateNow.Enabled);

                Ui.WaitFor(() => Answers.Messages.Count == 1);
                Assert.Equal("Download failed", Answers.Messages[0]);
                Assert.True(UpdateNow.Enabled);
            }
        }
    }
}
