namespace HttpDownload
{
    partial class UpdateForm
    {
        /// <summary>
        /// Listen over download-adresser for opdateringen (den første er hovedlinket)
        /// </summary>
        private string[] gUpdateURL;

        /// <summary>
        /// Den lokale fil som opdateringen hentes ned til
        /// </summary>
        private string gLocalFile;

        /// <summary>
        /// Repræsenterer om der er opstået en WebServer fejl
        /// </summary>
        private bool gHasWebServerError;

        /// <summary>
        /// Repræsenterer om den nye version's fil størrelse er blevet sat
        /// </summary>
        private bool gHasSetFileSize;

        /// <summary>
        /// Viser informationssiden om den nye version
        /// </summary>
        private System.Windows.Forms.WebBrowser gWebBrowser;

        /// <summary>
        /// Antal bytes der er blevet hentet ned
        /// </summary>
        private long g_BytesRead;

        /// <summary>
        /// Samlet antal bytes i den eksekverbare fil
        /// </summary>
        private long g_TotalBytes;

        /// <summary>
        /// Lukker vinduet
        /// </summary>
        private System.Windows.Forms.Button bCancel;

        /// <summary>
        /// Label der vil vise den nye version's program- og fil version
        /// </summary>
        private System.Windows.Forms.Label lNewVersion;

        /// <summary>
        /// Påbegyndt downloadingen af den eksekverbare fil
        /// </summary>
        private System.Windows.Forms.Button g_bUpdateNow;

        /// <summary>
        /// Lader brugeren selv vælge placeringen af filen
        /// </summary>
        private System.Windows.Forms.Button bChangeSaveLocation;

        /// <summary>
        /// Label der viser den nuværende version
        /// </summary>
        private System.Windows.Forms.Label lNewVersionNum;

        /// <summary>
        /// Label der giver information om hvorhurtigt der bliver hentet ned
        /// </summary>
        private System.Windows.Forms.Label lDwnSpeed;

        /// <summary>
        /// Label der viser hvor stor den nye version er
        /// </summary>
        private System.Windows.Forms.Label lUpdateSize;

        /// <summary>
        /// Label der viser hvor lang tid der er tilbage af downloadingen
        /// </summary>
        private System.Windows.Forms.Label lTimeLeft;

        /// <summary>
        /// Giver mulighed for brugeren til at ignorere denne version af programmet
        /// </summary>
        private System.Windows.Forms.Button bIngoreVersion;

        /// <summary>
        /// Hvilken fremskrivning(ang. download) der skal vises for brugeren
        /// </summary>
        private System.Windows.Forms.ProgressBar pbDownloadProgress;

        /// <summary>
        /// Opdaterer vinduet fra download-tråden via Invoke
        /// </summary>
        delegate void UpdateTick();

        /// <summary>
        /// Opdaterer vinduet fra download-tråden via Invoke
        /// </summary>
        UpdateTick g_dgUpdateTick;

        /// <summary>
        /// Håndtere WebDownloaderens HttpDownload
        /// </summary>
        private WebDownloader gWebDownloader;

        private void InitializeComponent()
        {
            this.gWebBrowser = new System.Windows.Forms.WebBrowser();
            this.bCancel = new System.Windows.Forms.Button();
            this.lNewVersion = new System.Windows.Forms.Label();
            this.g_bUpdateNow = new System.Windows.Forms.Button();
            this.bChangeSaveLocation = new System.Windows.Forms.Button();
            this.lNewVersionNum = new System.Windows.Forms.Label();
            this.lDwnSpeed = new System.Windows.Forms.Label();
            this.lUpdateSize = new System.Windows.Forms.Label();
            this.lTimeLeft = new System.Windows.Forms.Label();
            this.bIngoreVersion = new System.Windows.Forms.Button();
            this.pbDownloadProgress = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // gWebBrowser
            // 
            this.gWebBrowser.Location = new System.Drawing.Point(12, 12);
            this.gWebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
            this.gWebBrowser.Name = "g_WebBrowser";
            this.gWebBrowser.ScrollBarsEnabled = false;
            this.gWebBrowser.Size = new System.Drawing.Size(497, 210);
            this.gWebBrowser.TabIndex = 0;
            // 
            // bCancel
            // 
            this.bCancel.Location = new System.Drawing.Point(441, 345);
            this.bCancel.Name = "bCancel";
            this.bCancel.Size = new System.Drawing.Size(68, 26);
            this.bCancel.TabIndex = 1;
            this.bCancel.Text = "&Cancel";
            this.bCancel.UseVisualStyleBackColor = true;
            this.bCancel.Click += new System.EventHandler(this.g_bCancel_Click);
            // 
            // lNewVersion
            // 
            this.lNewVersion.AutoSize = true;
            this.lNewVersion.Location = new System.Drawing.Point(9, 238);
            this.lNewVersion.Name = "lNewVersion";
            this.lNewVersion.Size = new System.Drawing.Size(69, 13);
            this.lNewVersion.TabIndex = 2;
            this.lNewVersion.Text = "New version:";
            // 
            // g_bUpdateNow
            // 
            this.g_bUpdateNow.Location = new System.Drawing.Point(123, 345);
            this.g_bUpdateNow.Name = "g_bUpdateNow";
            this.g_bUpdateNow.Size = new System.Drawing.Size(68, 26);
            this.g_bUpdateNow.TabIndex = 3;
            this.g_bUpdateNow.Text = "Update";
            this.g_bUpdateNow.UseVisualStyleBackColor = true;
            this.g_bUpdateNow.Click += new System.EventHandler(this.g_bUpdateNow_Click);
            // 
            // bChangeSaveLocation
            // 
            this.bChangeSaveLocation.Location = new System.Drawing.Point(12, 345);
            this.bChangeSaveLocation.Name = "bChangeSaveLocation";
            this.bChangeSaveLocation.Size = new System.Drawing.Size(105, 26);
            this.bChangeSaveLocation.TabIndex = 4;
            this.bChangeSaveLocation.Text = "Change location";
            this.bChangeSaveLocation.UseVisualStyleBackColor = true;
            this.bChangeSaveLocation.Click += new System.EventHandler(this.bChangeSaveLocation_Click);
            // 
            // lNewVersionNum
            // 
            this.lNewVersionNum.AutoSize = true;
            this.lNewVersionNum.Location = new System.Drawing.Point(9, 225);
            this.lNewVersionNum.Name = "lNewVersionNum";
            this.lNewVersionNum.Size = new System.Drawing.Size(81, 13);
            this.lNewVersionNum.TabIndex = 5;
            this.lNewVersionNum.Text = "Current version:";
            // 
            // lDwnSpeed
            // 
            this.lDwnSpeed.AutoSize = true;
            this.lDwnSpeed.Location = new System.Drawing.Point(9, 271);
            this.lDwnSpeed.Name = "lDwnSpeed";
            this.lDwnSpeed.Size = new System.Drawing.Size(90, 13);
            this.lDwnSpeed.TabIndex = 6;
            this.lDwnSpeed.Text = "Download speed:";
            // 
            // lUpdateSize
            // 
            this.lUpdateSize.AutoSize = true;
            this.lUpdateSize.Location = new System.Drawing.Point(9, 284);
            this.lUpdateSize.Name = "lUpdateSize";
            this.lUpdateSize.Size = new System.Drawing.Size(66, 13);
            this.lUpdateSize.TabIndex = 7;
            this.lUpdateSize.Text = "Update size:";
            // 
            // lTimeLeft
            // 
            this.lTimeLeft.AutoSize = true;
            this.lTimeLeft.Location = new System.Drawing.Point(9, 300);
            this.lTimeLeft.Name = "lTimeLeft";
            this.lTimeLeft.Size = new System.Drawing.Size(47, 13);
            this.lTimeLeft.TabIndex = 8;
            this.lTimeLeft.Text = "Timeleft:";
            // 
            // bIngoreVersion
            // 
            this.bIngoreVersion.Location = new System.Drawing.Point(330, 345);
            this.bIngoreVersion.Name = "bIngoreVersion";
            this.bIngoreVersion.Size = new System.Drawing.Size(105, 26);
            this.bIngoreVersion.TabIndex = 9;
            this.bIngoreVersion.Text = "Ignore version";
            this.bIngoreVersion.UseVisualStyleBackColor = true;
            this.bIngoreVersion.Click += new System.EventHandler(this.g_bIngoreVersion_Click);
            // 
            // pbDownloadProgress
            // 
            this.pbDownloadProgress.Location = new System.Drawing.Point(12, 316);
            this.pbDownloadProgress.Name = "pbDownloadProgress";
            this.pbDownloadProgress.Size = new System.Drawing.Size(179, 23);
            this.pbDownloadProgress.TabIndex = 10;
            // 
            // UpdateForm
            // 
            this.ClientSize = new System.Drawing.Size(521, 383);
            this.Controls.Add(this.pbDownloadProgress);
            this.Controls.Add(this.bIngoreVersion);
            this.Controls.Add(this.lTimeLeft);
            this.Controls.Add(this.lUpdateSize);
            this.Controls.Add(this.lDwnSpeed);
            this.Controls.Add(this.lNewVersionNum);
            this.Controls.Add(this.bChangeSaveLocation);
            this.Controls.Add(this.g_bUpdateNow);
            this.Controls.Add(this.lNewVersion);
            this.Controls.Add(this.bCancel);
            this.Controls.Add(this.gWebBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "UpdateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
