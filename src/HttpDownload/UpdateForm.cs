using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace HttpDownload
{
    /// <summary>
    /// Exports the main form for the update form pluggin.
    /// </summary>
    public partial class UpdateForm : Form
    {
        /// <summary>
        /// Constructor for the UpdateForm,
        /// </summary>
        public UpdateForm()
        {
            InitializeComponent();
            // Setting the title also picks gLocalFile in the temp folder, so it must run before
            // any download starts.
            UpdateFormTitle = "UpdateForm";

            // Closing the form stops a running download.
            FormClosing += new FormClosingEventHandler(UpdateAvailable_FormClosing);

            // Set the deleget for the UpdateTic;
            g_dgUpdateTick = new UpdateTick(InternalUpdateTic);

            // initialize the web downloader object;
            gWebDownloader = new WebDownloader();

            // Set the deleget/callback functions for the WebDownload object.
            gWebDownloader.CallbackProgress = new WebDownloader.OnProgessCallback(cbUpdateProgress);
            gWebDownloader.CallbackDownloadComplete = new WebDownloader.OnDownloadComplete(cbOnDownloadCompelete);
            gWebDownloader.CallbackDownloadError = new WebDownloader.OnTransferError(cbOnDownloadError);
            bCancel.Text = "Exit";

        }

        /// <summary>
        /// Sets the current version number and the new version number.
        /// </summary>
        /// <param name=“CurVersion”>
        /// The current version number, for example: “1.2.6364.15642”. <see cref=“System.Version”/>
        /// </param>
        /// <param name=“NewVersion”>
        /// The current version number, for example: “1.2.6364.15642”. <see cref=“System.Version”/>
        /// </param>
        public void SetVersionNumbers (String CurVersion, String NewVersion)
        {
            lNewVersion.Text = "New version: " + NewVersion + " (Current version: " + CurVersion + " )";
        }

        /// <summary>
        /// Sets the URL of the the document to display.
        /// <see cref=“System.Windows.Forms.WebBrowser.Url”/>
        /// </summary>
        /// <param name=“InformationURL”>
        /// The URL of the document to display.
        /// </param>
        public void SetInformationURL(String InformationURL)
        {
            // new Uri throws UriFormatException for a string that is not a valid absolute URI.
            gWebBrowser.Navigate(new Uri (InformationURL));
        }

        /// <summary>
        /// Adds the specified URL to the update download mirror list as a string.(Frist on the list, is the main downloadlink)
        /// </summary>
        /// <param name=“NewMirror”>
        /// The URL of a mirror site. Needs to be a working the downloadlink URL
        /// </param>
        public void AddUpdateDownloadMirror(String NewMirror)
        {
            // Index 0 is the main link and is the only one g_bUpdateNow_Click downloads from.
            if (gUpdateURL == null || gUpdateURL.Length == 0)
            {
                gUpdateURL = new string[1];
                gUpdateURL[0] = NewMirror;
                return;
            }

            String[] tUpdateURLTemp = gUpdateURL;

            gUpdateURL = new String[(tUpdateURLTemp.Length +1)];
            Array.Copy(tUpdateURLTemp, gUpdateURL, tUpdateURLTemp.Length);

            gUpdateURL[tUpdateURLTemp.Length] = NewMirror;           
        }

        /// <summary>
        /// Adds the specified URL to the update download mirror list as strings.(Frist on the list, is the main downloadlink)
        /// </summary>
        /// <param name=“NewMirror”>
        /// The URL of a mirror site. Needs to be a working the downloadlink URL
        /// </param>
        public void AddUpdateDownloadMirror(String[] NewMirrors)
        {
            if (gUpdateURL == null || gUpdateURL.Length == 0)
            {
                // The caller's array is stored by reference, so later changes to it show up in the
                // mirror list.
                gUpdateURL = NewMirrors;
                return;
            }

            String[] tUpdateURLTemp = gUpdateURL;

            // Existing mirrors keep their order and the new ones follow them.
            gUpdateURL = new String[(tUpdateURLTemp.Length + NewMirrors.Length)];
            Array.Copy(tUpdateURLTemp, gUpdateURL, tUpdateURLTemp.Length);
            Array.Copy(NewMirrors, 0, gUpdateURL, tUpdateURLTemp.Length, NewMirrors.Length);
        }

        /// <summary>
        /// Gets/Sets the title of the form
        /// </summary>
        public String UpdateFormTitle
        {
            get { return Text; }
            set
            {
                // Each title change picks a new temp file. This replaces any location chosen
                // earlier with bChangeSaveLocation.
                gLocalFile = GetRandomFileName(value);
                Text = value;
            }
        }

        /// <summary>
        /// Cancel button event handler
        /// </summary>
        private void g_bCancel_Click(object sender, EventArgs e)
        {
            // While a download runs, this button stops it and resets the window; otherwise it
            // closes the form.
            if (gWebDownloader.IsWorking)
            {
                gWebDownloader.StopDownload();

                // Set the ignore and browse buttons enabled
                bChangeSaveLocation.Enabled = true;
                g_bUpdateNow.Enabled = true;
                bIngoreVersion.Enabled = true;

                // Reset the text and the labels visible by the user
                lUpdateSize.Text = "Update Size:";
                lTimeLeft.Text = "Timeleft:";
                lDwnSpeed.Text = "Download Speed:";
                pbDownloadProgress.Value = 0;
                bCancel.Text = "&Exit";

                // Delete the half downloaded file
                if (File.Exists(gLocalFile))
                {
                    File.Delete(gLocalFile);
                }
            }
            else
            {
                this.Close();
            }

        }

        /// <summary>
        /// UpdateAvailable_FormClosing event handler
        /// </summary>
        private void UpdateAvailable_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Make sure that WebDownloader isnt active.
            if (gWebDownloader != null)
            {
                if (gWebDownloader.IsWorking == true)
                {
                    gWebDownloader.StopDownload();
                }
            }
        }

        /// <summary>
        /// g_bUpdateNow_Click - click event handler
        /// </summary>
        private void g_bUpdateNow_Click(object sender, EventArgs e)
        {
            bIngoreVersion.Enabled = false;
            g_bUpdateNow.Enabled = false;
            bChangeSaveLocation.Enabled = false;
            // Clearing both flags lets a retry after an error complete normally and show the size
            // again.
            gHasWebServerError = false;
            gHasSetFileSize = false;
            bCancel.Text = "&Cancel";

            // At least one mirror must have been added, since gUpdateURL[0] is read.
            gWebDownloader.StartDownload(gUpdateURL[0], gLocalFile);
        }

        /// <summary>
        /// bChangeSaveLocation_Click -- click event handler
        /// </summary>
        private void bChangeSaveLocation_Click(object sender, EventArgs e)
        {
            SaveFileDialog tSaveFile = new SaveFileDialog();
            tSaveFile.CheckFileExists = false;
            tSaveFile.CheckPathExists = true;
            tSaveFile.CreatePrompt = false;
            tSaveFile.ValidateNames = true;
            tSaveFile.FileName = Text + ".exe";            

            if (tSaveFile.ShowDialog() == DialogResult.OK)
            {
                gLocalFile = tSaveFile.FileName;
            }
        }

        /// <summary>
        /// g_bIngoreVersion_Click -- click event handler
        /// </summary>
        private void g_bIngoreVersion_Click(object sender, EventArgs e)
        {
            // The file gets everything after "New version: ", including the "(Current version: …)"
            // part written by SetVersionNumbers.
            string tIgnoreVersion = lNewVersion.Text.Replace("New version: ", "");

            if (File.Exists(Application.CommonAppDataPath + "\\VersionIgnore.txt"))
            {
                File.Delete(Application.CommonAppDataPath + "\\VersionIgnore.txt");
            }

            File.WriteAllText((Application.CommonAppDataPath + "\\VersionIgnore.txt"), tIgnoreVersion);
            MessageBox.Show("You will no longer get a notice for this version, but when a new version is released you will get a this notified again", "Version being ignored");
            Close();
        }

        #region Misc Helper functions

        /// <summary>
        /// Gets a random temp filename
        /// </summary>
        /// <param name=“BaseFileName”>Base file name to use</param>
        private String GetRandomFileName(String BaseFileName)
        {
            String tReturnFilename;

            // The temp path comes straight from the title. Any existing file of that name is
            // deleted first.
            tReturnFilename = Path.GetTempPath() + BaseFileName + ".exe";

            try
            {
                if (File.Exists(tReturnFilename))
                {
                    File.Delete(tReturnFilename);
                }

                return tReturnFilename;
            }
            // Error -> File is locked, generate a random name;
            catch (IOException)
            {
                Random tRandom = new Random();
                // The first name exists here, so at least one random name in 0 to 49999999 is
                // drawn. Drawing repeats until a free name is found.
                while (File.Exists(tReturnFilename))
                {
                    tReturnFilename = Path.GetTempPath() + BaseFileName + "_random_" + tRandom.Next(50000000).ToString() + "_.exe";
                }

                return tReturnFilename;
            }
        }

        /// <summary>
        /// Callback function for the WebDownloader, for updating information out to a screen
        /// </summary>
        /// <param name=“ClientID”>Client ID of the current download</param>
        /// <param name=“BytesRead”>Bytes read</param>
        /// <param name=“TotalBytes”>Total bytes we wish to read</param>
        private void cbUpdateProgress(int ClientID, long BytesRead, long TotalBytes)
        {
            g_BytesRead = BytesRead;
            g_TotalBytes = TotalBytes;
            // Invoke blocks the download thread until the window has been updated on the UI
            // thread.
            Invoke(g_dgUpdateTick);
        }

        /// <summary>
        /// Internal update invoke, called from an differet thread
        /// </summary>
        private void InternalUpdateTic()
        {
            // Multiplying before dividing keeps the integer percentage exact enough: 2500 of 10000
            // bytes gives 25.
            int tProc = Convert.ToInt32((g_BytesRead * 100) / g_TotalBytes);
            pbDownloadProgress.Value = tProc;
            lTimeLeft.Text = "Timeleft: " + gWebDownloader.GetTimeleftString();
            lDwnSpeed.Text = "Download Speed: " + gWebDownloader.GetSpeedString();

            if (!gHasSetFileSize)
            {
                // The size is written once per download, because g_bUpdateNow_Click clears the
                // flag.
                lUpdateSize.Text = "Update Size: " + UtilFunctions.GetSizeString(g_TotalBytes);
                gHasSetFileSize = true;
            }
        }

        /// <summary>
        /// Callback function for the WebDownloader, checks when file has completly downloaded.
        /// </summary>
        /// <param name=“ClientID”>Client ID of the current download</param>
        private void cbOnDownloadCompelete(int ClientID)
        {
            // After an error a completion callback is ignored, so a failed file is never started.
            if (gHasWebServerError)
            {
                return;
            }

            MessageBox.Show("The update has now been downloaded, this program will now restart and automatically start the update installer", "Download successfully");
            // The downloaded file is started, then the whole process exits with code 0.
            Process.Start(gLocalFile);
            Environment.Exit(0);
        }

        /// <summary>
        /// Callback function for the WebDownloader, checks if a download error accord.
        /// </summary>
        /// <param name=“ClientID”>Client ID of the current download</param>
        /// <param name=“DownloadError”>An download error from the WebDownload</param>
        private void cbOnDownloadError(int ClientID, WebDownloader.eErrorTypes e)
        {
            // The flag is set before stopping, so any completion callback that arrives later does
            // nothing.
            gHasWebServerError = true;
            gWebDownloader.StopDownload();

            // The user is told, and can try again or pick another location.
            BeginInvoke(new MethodInvoker(() =>
            {
                // BeginInvoke runs this on the UI thread without making the download thread wait
                // for the message box.
                bChangeSaveLocation.Enabled = true;
                g_bUpdateNow.Enabled = true;
                bIngoreVersion.Enabled = true;
                bCancel.Text = "&Exit";
                MessageBox.Show("The update could not be downloaded, please try again later", "Download failed");
            }));
        }

        #endregion

        private void bCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void bUpdateNow_Click_1(object sender, EventArgs e)
        {
            gWebDownloader.StartDownload(gUpdateURL[0], gLocalFile);
        }
    }
}
