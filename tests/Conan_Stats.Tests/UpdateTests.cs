using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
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
                URL = "http://127.0.0.1:" + DataTransferTests.FreePort() + "/";
                gListener.Prefixes.Add(URL);
                gListener.Start();
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            HttpListenerContext Context = gListener.GetContext();
                            Context.Response.ContentLength64 = Content.Length;
                            Context.Response.OutputStream.Write(Content, 0, Content.Length / 2);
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
                gListener.Close();
            }
        }

        static WebUpdateCheck.UpdateCheckDone Check(params string[] URLs)
        {
            BlockingCollection<WebUpdateCheck.UpdateCheckDone> Done = new BlockingCollection<WebUpdateCheck.UpdateCheckDone>();
            WebUpdateCheck UpdateCheck = new WebUpdateCheck();
            UpdateCheck.CurrentVersionNumber = "1.0.0.0";
            UpdateCheck.UpdateURLs = URLs;
            UpdateCheck.cbDoneWithCheck = Status => Done.Add(Status);
            UpdateCheck.StartUpdateCheck();

            WebUpdateCheck.UpdateCheckDone Result;
            Assert.True(Done.TryTake(out Result, 20000), "the check never ended");
            return Result;
        }

        static Site VersionFile(string Version)
        {
            return new Site(Encoding.UTF8.GetBytes("Program Version: " + Version + "\r\nDownload URL: http://127.0.0.1/ConanStatsSetup.exe\r\n"), 0);
        }

        [Fact]
        public void UpdateCheckGoesThroughTheMirrors()
        {
            string Down = "http://127.0.0.1:" + DataTransferTests.FreePort() + "/ConanStatsVersion.txt";
            using (Site Newer = VersionFile("1.0.1.0"))
            using (Site Same = VersionFile("1.0.0.0"))
            {
                // The first mirror is down, so the second is asked.
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NewExeUpdate, Check(Down, Newer.URL));
                Assert.Equal(WebUpdateCheck.UpdateCheckDone.NoUpdates, Check(Same.URL));
            }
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
            Assert.Equal(IsValid, SolreRen.AutomaticUpdateChecker.Utils.IsValidVersionNumber(Version));
        }

        [Fact]
        public void DownloadsIntoAFileReportingProgress()
        {
            byte[] Content = new byte[200000];
            new Random(2).NextBytes(Content);
            string FileName = Path.GetTempFileName();
            BlockingCollection<string> Events = new BlockingCollection<string>();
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
                Assert.NotEqual("progress 200000/200000", Event);
                while (Event.StartsWith("progress"))
                    Assert.True(Events.TryTake(out Event, 10000));
                Assert.Equal("complete", Event);
            }
            Assert.Equal(Content, File.ReadAllBytes(FileName));
        }
    }
}
