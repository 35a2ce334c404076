/*
 * Downloads one URL at a time on a background thread, either into a file or into an in-memory
 * stream, and reports progress, completion and errors through three callbacks. The public
 * StartDownload overloads record the target and the mode; the private StartDownload aborts any
 * earlier thread, starts Download and, when progress reports are on, a one-second timer. Download
 * opens the request, the output and a read stream, then ContentDownloadLoop copies chunks into the
 * output. The end of Download and any error call StopDownload, which closes everything. The
 * caller, the download thread and the timer thread share the counters, the streams and gDwnThread,
 * which marks the current download.
 */
using System;
using System.Net;
using System.IO;
using System.Threading;

namespace HttpDownload
{
    public class WebDownloader
    {
        public delegate void OnProgessCallback(int ClientID, long BytesRead, long  TotalBytes);
        public delegate void OnDownloadComplete(int ClientID);
        public delegate void OnTransferError(int ClientID, eErrorTypes e);

        public event OnProgessCallback eCallbackProgressReport;
        public event OnDownloadComplete eCallbackDownloadComplete;
        public event OnTransferError eCallbackTransferError;

        public enum eErrorTypes
        {
            ErrorDownloading,
            ErrorCreatingThread,
            ErrorConnectingToRemoteServer
        }
        
        private Thread gDwnThread;
        private Stream gStreamRemoteServer;
        private HttpWebRequest gWebRequest;
        private HttpWebResponse gWebResponse;
        /// <summary>
        /// Collects downloaded-size samples from the progress timer and supplies the speed and
        /// time-left figures.
        /// </summary>
        private TimeLeft gTimeLeft;
        private Timer gCallbackTimer;
        private MemoryStream gMemStream;
        private bool gUseMemoryStream;
        private Stream gStreamLocalFile;
        private bool gIsWorking;
        private string gTargetURL;
        private string gLocalFile;
        private byte[] gDownBuffer;       
        /// <summary>
        /// Content length from the response headers, or -1 when the server gives none; this changes
        /// how the loop decides the download is finished.
        /// </summary>
        private long gTargetSize;
        /// <summary>
        /// Written by the download thread and read by the timer callback and by GetTimeleftString.
        /// </summary>
        private long gDownloadedSize;
        private System.Net.Cache.HttpRequestCachePolicy gCachePolicy;

        private bool gDoProgressReports;
        private int gDownloadClientID;
                
        #region Public Methods
        public WebDownloader()
        {
            // Each read from the server takes at most 2048 bytes.
            gDownBuffer = new byte[2048];
            gDoProgressReports = true;
            gTimeLeft = new TimeLeft();
            gDownloadClientID = 0;
            gIsWorking = false;
            gCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.Default);
        }

        public void StartDownload(string URL, string TargetFilePath)
        {
            // Writes to TargetFilePath, which Download creates, or truncates if it already exists.
            gUseMemoryStream = false;
            gTargetURL = URL; 
            gLocalFile = TargetFilePath;
            StartDownload();
        }
            
        public void StartDownload(string URL)
        {
            gTargetURL = URL;
            gUseMemoryStream = true;

            if (gMemStream == null)
            {
                gMemStream = new MemoryStream();
            }

            // A stream closed by StopDownload or GetMemoryBuffer cannot be written to, so a new
            // one replaces it; an open stream is reused as it is.
            if (gMemStream.CanWrite == false)
            {
                gMemStream = new MemoryStream();
            }
            
            StartDownload();
        }

        /// <summary>
        /// Closes whatever is open and clears gDwnThread without aborting the thread. The download
        /// thread notices through gIsWorking or a failed read and ends without callbacks, because
        /// InvokeErrorInDownload and Download both compare gDwnThread with the current thread.
        /// </summary>
        public void StopDownload()
        {
            if (gCallbackTimer != null) gCallbackTimer.Dispose();
            if (gWebResponse != null) gWebResponse.Close();
            if (gStreamRemoteServer != null) gStreamRemoteServer.Close();
            if (gStreamLocalFile != null) gStreamLocalFile.Close();
            if (gMemStream != null)
            {
                if (gMemStream.CanRead == true)
                    gMemStream.Close();
            }

            gDwnThread = null;

            gIsWorking = false;
            GC.Collect();
        }

        public string GetSpeedString()
        {
            return UtilFunctions.ConvertToSpeedString(gTimeLeft.GetBytesPrSec());
        }

        public string GetTimeleftString()
        {
            // Remaining bytes are the announced size minus the bytes downloaded so far.
            return UtilFunctions.GetTimeSpanString( gTimeLeft.GetTimeLeft(gTargetSize -  gDownloadedSize));
        }

        /// <summary>
        /// MemoryStream.ToArray still works after the stream is closed, so the data can be read
        /// after StopDownload. Closing the stream here means the next in-memory download starts
        /// with a new stream.
        /// </summary>
        public  byte[] GetMemoryBuffer()
        {
            byte[] Temp = gMemStream.ToArray();
            this.gMemStream.Close();
            return Temp;
        }

        public string GetDownloadURL()
        {
            return gTargetURL;
        }

        public int ClientID
        {
            get { return gDownloadClientID; }
            set { gDownloadClientID = value; }
        }

        public System.Net.Cache.HttpRequestCachePolicy CachePolicy
        {
            get
            {
                return (gCachePolicy);
            }
            set
            {
                gCachePolicy = value;
            }
        }

        /// <summary>
        /// This getter can block. When a download is flagged as running but its thread is not
        /// alive, it waits 2.5 seconds and checks again; if the thread is still not running, it
        /// calls StopDownload and returns false.
        /// </summary>
        public bool IsWorking
        {
            get
            {
                if (gIsWorking == true)
                {
                    if (gDwnThread != null)
                    {
                        if (gDwnThread.IsAlive == true)
                            return (true);
                    }

                    Thread.Sleep(2500);

                    if (gDwnThread != null)
                    {
                        if (gDwnThread.IsAlive == true)
                            return (true);
                    }
                    

                    StopDownload();
                }
                
                    return (false);
            }
        }

        /// <summary>
        /// Get or set wether or not the downloader should do its progress reports through the callback
        /// </summary>
        public bool DoProgressReports
        {
            get { return this.gDoProgressReports; }
            set { this.gDoProgressReports = value; }
        }

        public OnProgessCallback CallbackProgress
        {
            set { this.eCallbackProgressReport = value; }
            get { return this.eCallbackProgressReport; }
        }

        public OnDownloadComplete CallbackDownloadComplete
        {
            set { this.eCallbackDownloadComplete = value; }
            get { return this.eCallbackDownloadComplete; }
        }

        public OnTransferError CallbackDownloadError
        {
            set { this.eCallbackTransferError = value; }
            get { return this.eCallbackTransferError; }
        }
        #endregion
       
        #region Private Methods
        private void InvokeErrorInDownload(eErrorTypes DwnError)
        {
            // A download that was stopped fails on its way out; that is no error to report.
            if (gDwnThread != Thread.CurrentThread) return;

            // Stopped first, so a callback that starts the next download is not stopped with it
            StopDownload();

            if (eCallbackTransferError != null)
            {
                eCallbackTransferError(gDownloadClientID, DwnError);
            }

        }
        /// <summary>
        /// Resets the downloaded count, aborts any thread left from an earlier download and starts
        /// a new background thread, so a running download does not keep the process alive.
        /// </summary>
        private void StartDownload()
        {
            gIsWorking = true;
            gDownloadedSize = 0;

            if (gDwnThread != null)
            {
                if(gDwnThread.ThreadState != ThreadState.StopRequested)
                    gDwnThread.Abort();
                
                gDwnThread = null;
            }

            gDwnThread = new Thread(Download);

            if (gDwnThread == null)
                return;

            gDwnThread.Name = "Download thread - " + this.gTargetURL;
            gDwnThread.IsBackground = true;
            gDwnThread.Start();

            if (gDoProgressReports == true)
            {
                TimerCallback TimerCB = new TimerCallback(this.cbUpdateProgress);
                        
                AutoResetEvent TimerAutoEvent = new AutoResetEvent(true);

                // First tick after one second, then once a second; the AutoResetEvent is passed as
                // state, and cbUpdateProgress does not use it.
                gCallbackTimer = new Timer(
                    TimerCB,
                    TimerAutoEvent,
                    1000,
                    1000);
            }
        }

        private void cbUpdateProgress(Object stateInfo)
        {
            // Runs on a timer thread. It reports progress first, then adds the current size as a
            // TimeLeft sample; nothing is reported or sampled before the first bytes arrive.
            if (gDownloadedSize == 0) return; //0 bytes downloaded exeption

            if (this.eCallbackProgressReport != null)
                this.eCallbackProgressReport(this.gDownloadClientID, gDownloadedSize, gTargetSize);

            gTimeLeft.AddSample(gDownloadedSize);
        }
        
        /// <summary>
        /// The HttpWebRequest response supplies only the content length; the data itself is read
        /// from a second request that WebClient.OpenRead opens on the same URL.
        /// </summary>
        private void Download()
        {

            using (WebClient TheClient = new WebClient())
            {
                try
                {
                    gWebRequest = (HttpWebRequest)WebRequest.Create(gTargetURL);
                    gWebRequest.UseDefaultCredentials = true;
                    gWebRequest.CachePolicy = gCachePolicy;
                    gWebResponse = (HttpWebResponse) gWebRequest.GetResponse();
                    
                    gTargetSize = gWebResponse.ContentLength;
                    gStreamRemoteServer = TheClient.OpenRead(gTargetURL);

                    // FileShare.None stops other handles from opening the file while it is being
                    // written.
                    if (gUseMemoryStream == false)
                        gStreamLocalFile = new FileStream(gLocalFile, FileMode.Create, FileAccess.Write, FileShare.None);
                    

                }
                catch
                {
                    // Any failure during setup, including creating the local file, is reported as
                    // a connection error.
                    InvokeErrorInDownload(eErrorTypes.ErrorConnectingToRemoteServer);
                    return;
                }

            }

            ContentDownloadLoop();

            // A failed download was stopped already, and a callback may have started the next one.
            if (gDwnThread != Thread.CurrentThread) return;
                      
                      
            if (gCallbackTimer != null)  gCallbackTimer.Dispose();
            if (gStreamRemoteServer != null)
            {
                gStreamRemoteServer.Close();

                if (gUseMemoryStream == false) gStreamLocalFile.Close();
                gWebRequest.Abort();
                gWebResponse.Close();
                // StopDownload clears this flag, so only a download that ran to the end without
                // being stopped reports completion.
                if (gIsWorking == true)
                    eCallbackDownloadComplete(this.gDownloadClientID);

                StopDownload();
            }
         }

        /// <summary>
        /// Copies chunks until the announced length is reached, the stream stays empty or the
        /// download is stopped. When the length is unknown, only an empty stream ends the loop.
        /// </summary>
        private void ContentDownloadLoop()
        {
            int SizeCurrentRead;
            System.Int32 ConnectFailCount = 0;
                              

            do
            {
                if (!gStreamRemoteServer.CanRead)
                {
                    return;
                }

                try
                {
                    SizeCurrentRead = gStreamRemoteServer.Read(gDownBuffer, 0, gDownBuffer.Length);
                }
                catch
                {
                    InvokeErrorInDownload(eErrorTypes.ErrorDownloading);
                    return;
                }

                if (SizeCurrentRead == 0)
                {
                    // The connection closed before the announced length was read.
                    if (ConnectFailCount > 50 && gTargetSize != -1 && gTargetSize != gDownloadedSize)
                    {
                        InvokeErrorInDownload(eErrorTypes.ErrorDownloading);
                        return;
                    }
                    // An empty read is retried after a 10 ms pause. After 51 empty reads in a row,
                    // about half a second, the next one ends the loop: as an error if a known
                    // length was not reached, otherwise as completion. An empty read when the
                    // counts already match ends the loop at once.
                    if (ConnectFailCount > 50 || gTargetSize == gDownloadedSize)
                    {
                        break;
                    }
                    else
                    {
                        ConnectFailCount++;
                        Thread.Sleep(10);
                        continue;
                    }
                }

                
                
                gDownloadedSize += SizeCurrentRead;
                // Any data resets the empty-read count, so only consecutive empty reads count
                // toward the limit.
                ConnectFailCount = 0;

                // Checked before writing, so a download stopped from another thread does not write
                // to a closed output.
                if (!gIsWorking || (gUseMemoryStream && !gMemStream.CanRead))
                {
                    return;   
                }

                if (gUseMemoryStream == true)
                    gMemStream.Write(gDownBuffer, 0, SizeCurrentRead);
                else
                    gStreamLocalFile.Write(gDownBuffer, 0, SizeCurrentRead);

                // A known length ends the loop as soon as it is reached without waiting for the
                // stream to end; for example, 5000 bytes might arrive as reads of 2048, 2048 and
                // 904.
                if (gDownloadedSize >= gTargetSize && gTargetSize != -1) break;

            } while (true);
 
        }

      
        #endregion


      
    }
}
