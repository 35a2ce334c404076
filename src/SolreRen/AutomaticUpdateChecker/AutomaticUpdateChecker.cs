/*
 * Decides whether a newer program or beta build is available. WebUpdateCheck downloads a text file
 * from the first address in UpdateURLs and moves to the next address after each transfer error. On
 * success it parses the file with WebTextFileParser as 'name: value' lines. The 'Program Version'
 * and 'Beta Program Version' values are compared with CurrentVersionNumber through Utils, and one
 * outcome is reported through eDoneWithCheck. UpdateURLs, CurrentVersionNumber and a handler for
 * eDoneWithCheck must be set before StartUpdateCheck, since the callbacks use them without null
 * checks.
 */
using System;
using System.Windows.Forms;

using HttpDownload;
namespace SolreRen.AutomaticUpdateChecker
{
    //---------------------------------------------------------
    //                  UTILS
    //---------------------------------------------------------
    public class Utils
    {
        /// <summary>
        /// Private so the class is only used through its static methods.
        /// </summary>
        private Utils()
        {
        }

        /// <summary>
        /// Determine the signifigance of the changes between two version numbers.
        /// </summary>
        /// <param name="NewVersion">The new version to compare.</param>
        /// <param name="CurrentVersion">The original version to compare to.</param>
        /// <returns>True if the new version is newer than the current one.</returns>
        public static bool IsNewerVersion(string NewVersion, string CurrentVersion)
        {
            //Fastest way
            if (NewVersion.Equals(CurrentVersion))
            {
                // Identical strings are never newer; this is also how an invalid beta version,
                // replaced by the current one, comes out false.
                return false;
            }

            string[] NewVersionNumbers = NewVersion.Split('.');
            string[] CurrentVersions = CurrentVersion.Split('.');

            // Only the new version's part count is checked, so a new value without four parts
            // reports an update.
            if (NewVersionNumbers.Length != 4)
            {
                //sVersion number is completely wrong, we need to update so users get it fixed
                return true;
            }


            int[] iNewVersionNumbers = new int[NewVersionNumbers.Length];
            int[] iCurrentVersions = new int[CurrentVersions.Length];
            for (int i = 0; i < NewVersionNumbers.Length; i++)
            {
                // Any part that is not an integer, in either version, makes the result false.
                if (!int.TryParse(NewVersionNumbers[i], out iNewVersionNumbers[i]))
                {
                    return false;
                }
                if (!int.TryParse(CurrentVersions[i], out iCurrentVersions[i]))
                {
                    return false;
                }
            }

            //Check if the new version number is greater due to build.
            bool isNew = false;
            if (!isNew && iCurrentVersions[3] < iNewVersionNumbers[3])
            {
                isNew = true;
            }
            //Check for a new revision.
            if (!isNew && iCurrentVersions[2] < iNewVersionNumbers[2])
            {
                isNew = true;
            }
            else if (isNew && iCurrentVersions[2] > iNewVersionNumbers[2])
            {
                isNew = false;
            }

            //Check if the new version number is greater due to minor version.
            if (!isNew && iCurrentVersions[1] < iNewVersionNumbers[1])
            {
                isNew = true;
            }
            else if (isNew && iCurrentVersions[1] > iNewVersionNumbers[1])
            {
                isNew = false;
            }


            //Check if the new version number is greater due to major version.
            if (isNew && iNewVersionNumbers[0] < iCurrentVersions[0])
            {
                isNew = false;
            }
            else if (iNewVersionNumbers[0] > iCurrentVersions[0])
            {
                isNew = true;
            }

            return isNew;
        }


        /// <summary>
        /// Determine if the VersionNumber is valid in the "Major.Minor.Revision.Build" format.
        /// </summary>
        /// <param name="sVersionNumber">The string to check.</param>
        /// <returns>True if it's a valid version number, false otherwise.</returns>
        public static bool IsValidVersionNumber(string sVersionNumber)
        {
            if (sVersionNumber == null || sVersionNumber.Length <= 4)
            {
                return false;
            }

            string[] sVersionNumbers = sVersionNumber.Split('.');
            if (sVersionNumbers.Length != 4)
            {
                return false;
            }

            int[] iVersionNumbers = new int[sVersionNumbers.Length];
            for (int n = 0; n < sVersionNumbers.Length; n++)
            {
                if (!int.TryParse(sVersionNumbers[n], out iVersionNumbers[n]))
                {
                    return false;
                }
            }

            return true;
        }
    }
    

    //---------------------------------------------------------
    //                  WEB UPDATE CHECK
    //---------------------------------------------------------
    public class WebUpdateCheck
    {
        #region "Delegates"
        private delegate void UpdateTick();
        private delegate void ProgressUpdate(int NewValue);

        public delegate void DoneWithCheck(UpdateCheckDone CurStatus);

        /// <summary>
        /// Outcome passed to eDoneWithCheck; a stable update is reported ahead of a beta one.
        /// </summary>
        public enum UpdateCheckDone
        {
            NewExeUpdate,
            NewBetaExeUpdate,
            NoUpdates,
            ErrorCheckForUpdate
        }
        #endregion

        #region "Memeber Delegates"
        public event DoneWithCheck eDoneWithCheck;
        #endregion

        #region "Memeber Vars"
        private bool gCheckForBeta;
        /// <summary>
        /// Index of the next address to try in gUpdateURLs. StartDownload advances it after
        /// starting a transfer, and success or final failure resets it to 0.
        /// </summary>
        private int gLastUpdateUrlIndex;
        /// <summary>
        /// Created on the first StartDownload and reused for every later attempt.
        /// </summary>
        private HttpDownload.WebDownloader gWebDownloader;
        private WebTextFileParser gWTFP;

        private string[] gUpdateURLs; 
        private string gCurrentVersionNum;
        #endregion


        #region "Constructor"
        public WebUpdateCheck()
        {
            gLastUpdateUrlIndex = 0;
        }
        #endregion


        #region "Public Functions"
        public void StartUpdateCheck()
        {
            StartDownload();
        }
        #endregion


        #region "Public Properties"
        public string CurrentVersionNumber
        {
            get { return gCurrentVersionNum; }
            set { gCurrentVersionNum = value; }
        }

        public string[] UpdateURLs
        {
            get { return gUpdateURLs; }
            set { gUpdateURLs = value; }
        }

        public bool CheckForBeta
        {
            get { return gCheckForBeta; }
            set { gCheckForBeta = value; }
        }

        /// <summary>
        /// Exposes the event's delegate directly, so assigning a value replaces every handler
        /// already subscribed.
        /// </summary>
        public DoneWithCheck cbDoneWithCheck
        {
            get { return eDoneWithCheck; }
            set { eDoneWithCheck = value; }
        }

        /// <summary>
        /// Holds the parser of the last downloaded file, so callers can read other entries from it
        /// after the check finishes.
        /// </summary>
        public WebTextFileParser UpdateInformation
        {
            get { return gWTFP; }
            set { gWTFP = value; }
        }

        #endregion


        #region "Private Functions"
        /// <summary>
        /// Runs when a transfer finishes: the downloaded bytes are read as UTF-8 and split into
        /// entries on ':'. A missing or empty 'Program Version' is reported as an error. An invalid
        /// beta value falls back to the current version, so it cannot count as newer. The beta
        /// result is reported only when CheckForBeta is set and no stable update was found.
        /// </summary>
        private void cbOnDownloadCompelete(int ClientID)
        {
            // The next check starts again at the first address.
            gLastUpdateUrlIndex = 0;
            gWTFP = new WebTextFileParser(System.Text.Encoding.UTF8.GetString(gWebDownloader.GetMemoryBuffer()), ':');

            string NewVer = gWTFP.GetItemString("Program Version");
            string BetaVer = gWTFP.GetItemString("Beta Program Version");
           
            if (String.IsNullOrEmpty(NewVer))//Just incase
            {
                eDoneWithCheck(UpdateCheckDone.ErrorCheckForUpdate);
                return;
            }


            if (!Utils.IsValidVersionNumber(BetaVer))
                BetaVer = gCurrentVersionNum;


            if (Utils.IsNewerVersion(NewVer, gCurrentVersionNum))
            {
                eDoneWithCheck(UpdateCheckDone.NewExeUpdate);
                return;
            }

            if ((Utils.IsNewerVersion(BetaVer, gCurrentVersionNum)) && gCheckForBeta)
            {
                eDoneWithCheck(UpdateCheckDone.NewBetaExeUpdate);
                return;
            }

            eDoneWithCheck(UpdateCheckDone.NoUpdates);
        }


        
        /// <summary>
        /// Tries the next address while any remain, otherwise reports the error. Example with two
        /// addresses: the first fails with the index at 1, so address 1 is tried and the index
        /// becomes 2; if that fails too, 2 is not below 2 and ErrorCheckForUpdate is sent.
        /// </summary>
        private void OnDownloadError()
        {
            if (gLastUpdateUrlIndex < gUpdateURLs.Length)
            { StartDownload(); return; }

            gLastUpdateUrlIndex = 0;
            eDoneWithCheck(UpdateCheckDone.ErrorCheckForUpdate);
        }

        private void StartDownload()
        {
            // The callbacks are wired only once. The no-cache policy makes each check fetch the
            // file from the server rather than from a cached copy.
            if (gWebDownloader == null)
            {
                gWebDownloader = new WebDownloader();
                gWebDownloader.CallbackProgress = cbUpdateProgress;
                gWebDownloader.CallbackDownloadComplete = cbOnDownloadCompelete;
                gWebDownloader.CallbackDownloadError = cbOnTransferError;
                gWebDownloader.CachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
            }

            // UpdateURLs must hold at least one address, since index 0 is read on the first
            // attempt.
            gWebDownloader.StartDownload(gUpdateURLs[gLastUpdateUrlIndex]);
            gLastUpdateUrlIndex++;
        }

        private void cbUpdateProgress(int ClientID, long BytesRead, long TotalBytes)
        {

        }

        /// <summary>
        /// Every error type is handled the same way, by moving on to the next address.
        /// </summary>
        private void cbOnTransferError(int ClientID, WebDownloader.eErrorTypes Error)
        {
            OnDownloadError();
        }
        #endregion
    }

    //---------------------------------------------------------
    //                  FILE PARSER
    //---------------------------------------------------------
    public class WebTextFileParser
    {
        /// <summary>
        /// Parallel arrays with one slot per input line; a line without the separator leaves both
        /// of its slots null.
        /// </summary>
        private string[] gItemName;
        private string[] gItemText;

        public WebTextFileParser(string RawContent, char Seperator)
        {
            string RemovedReturns = RawContent.Replace("\r", "");
            string[] RawItemText = RemovedReturns.Split('\n');
            gItemName = new string[RawItemText.Length];
            gItemText = new string[RawItemText.Length];


            int SeperatorPos = 0;
            for (int i = 0; i < RawItemText.Length; i++ )
            {
                SeperatorPos = RawItemText[i].IndexOf(Seperator);
                if (SeperatorPos != -1)
                {
                    gItemName[i] = (RawItemText[i].Substring(0, SeperatorPos)).Trim();
                    gItemText[i] = (RawItemText[i].Substring(SeperatorPos + 1)).Trim();
                }
            }
        }//End WebTextFileParser

        /// <summary>
        /// Returns the text of the first line whose trimmed name matches exactly, case included, or
        /// null when none does.
        /// </summary>
        public string GetItemString(string ItemName)
        {
            for (int i = 0; i < gItemName.Length; i++)
            {
                if (gItemName[i] == ItemName)
                    return gItemText[i];
            }

            return null;
        }

        /// <summary>
        /// Counts every input line, including empty ones and those without a separator.
        /// </summary>
        public int GetItemCount()
        {
            return gItemText.Length;
        }
    }//END WebTextFileParser class
}//END Namespace
