/*
 * Dialog that uploads the parsed logs to a stats server over a DTClient connection and steps
 * through a short text exchange with it. A click on Publish checks the entered fields, fills the
 * LogStorage from the main window's parser once, and connects. OnConnect then sends a login line,
 * and each server reply handled in OnRecievedData decides the next step, from sending the
 * compressed logs to offering to open the published event's page. Client callbacks may arrive off
 * the UI thread, so each handler re-invokes itself on the form's thread before it touches
 * controls.
 */
using DataTransfer.Client;
using AoCLogParser;

namespace Conan_Stats
{
    public class PublishLogs : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// One client serves every attempt made in this dialog; its callbacks are all wired in the
        /// constructor, before any Connect call.
        /// </summary>
        private DataTransfer.Client.DTClient gDTClient;
        /// <summary>
        /// The server address and port are set once in the constructor, and nothing in the form
        /// changes them.
        /// </summary>
        private string gServerIP;
        private int gServerPort;

        /// <summary>
        /// Characters refused in the user name, password and event name; '|' separates the fields
        /// of the login line built in OnConnect, so letting it through would shift those fields.
        /// </summary>
        private char[] gBadChars = new char[] { '|', '\'', '\\' };

        private System.Windows.Forms.Button bPublish;
        private System.Windows.Forms.MaskedTextBox mtbPassword;
        private System.Windows.Forms.TextBox tbUserName;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel lToolTipStatus;
        private System.Windows.Forms.CheckBox cbGuildOnly;
        private System.Windows.Forms.TextBox tbGuildEventName;

        /// <summary>
        /// gEventName, gEventGuildOnly, gUserName and gPassword are copies of the form fields taken
        /// when Publish is clicked, so OnConnect sends the values as they were at that moment.
        /// </summary>
        private string gEventName;
        /// <summary>
        /// Set once the form starts closing; OnTransferError checks it so that errors arriving
        /// during teardown do not update controls on a closing form.
        /// </summary>
        private bool gIsClosing;
        private bool gEventGuildOnly;
        private string gUserName;
        private string gPassword;
        /// <summary>
        /// Filled from the parser only on the first publish, so a retry in the same dialog resends
        /// the items already stored.
        /// </summary>
        private LogStorage gLogStorage;

        public PublishLogs()
        {
            InitializeComponent();

            gDTClient = new DataTransfer.Client.DTClient();
            gLogStorage = new LogStorage();
            gServerIP = "127.0.0.1";
            gServerPort = 4800;
            gIsClosing = false;

            // OnRecievedData decodes replies as UTF-8 as well.
            gDTClient.UseUTF8Strings = true;
            gDTClient.CallBackOnConnect = new DataTransfer.Client.DTClient.OnConnectDisconnect(OnConnect);
            gDTClient.CallbackDataRecived = new DataTransfer.Client.DTClient.DataRecived(OnRecievedData);
            gDTClient.CallBackOnError = new DataTransfer.Client.DTClient.OnError(OnTransferError);
            gDTClient.CallBackOnDisconnect = new DataTransfer.Client.DTClient.OnConnectDisconnect(OnDisconnect);

            // Closing the form also drops any open connection.
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(PublishLogs_FormClosing);
        }

        void PublishLogs_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // The flag is raised before CloseConnection, so any error callback arriving from then
            // on is dropped by OnTransferError.
            gIsClosing = true;
            gDTClient.CloseConnection();
        }

        public void OnConnect()
        {
            // When called from another thread, the method runs itself again through Invoke on the
            // UI thread, which waits until that run has finished.
            if (!InvokeRequired)
            {
                // we are connected
                string strVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();

                lToolTipStatus.Text = "Verifying username and password";
                // Login line of the form version:<assembly version>|name|password|event|True,
                // where the last field is True or False from the guild-only box; bPublish_Click
                // has already refused '|' in the user-entered fields.
                gDTClient.SendString("version:" + strVersion + "|" + gUserName + "|" + gPassword + "|" + gEventName + "|" + gEventGuildOnly.ToString());
            }
            else
            {
                NoParms d = new NoParms(OnConnect);
                this.Invoke(d);
            }
        }

        public void OnDisconnect()
        {
            if (!InvokeRequired)
            {
                lToolTipStatus.Text = "Disconnected";
                // Re-enabling the button lets the user try again after the session ends.
                bPublish.Enabled = true;
            }
            else
            {
                NoParms d = new NoParms(OnDisconnect);
                this.Invoke(d);
            }
        }

        private void OnTransferError(DTClient.stErrorDetail TheError)
        {
            // Returning before the InvokeRequired check also means no Invoke is attempted on a
            // form that is being torn down.
            if (gIsClosing)
                return;

            if (InvokeRequired)
            {
                this.Invoke(new DTClient.OnError(OnTransferError), new object[] { TheError });
                return;
            }

            // Any transfer error ends the attempt, so Publish becomes usable again.
            bPublish.Enabled = true;

            // The three connection-failure kinds share one message; UnknownError and any kind not
            // listed show the client's own ExtraInformation text.
            switch (TheError.Details)
            {
                case DTClient.enErrorDetails.ConnectionRefused:
                case DTClient.enErrorDetails.ConnectionClosed:
                case DTClient.enErrorDetails.TimeOut:
                    AddMessage("The connection to the server was closed unexpectedly, perhaps there are connection problems between you and the server. It could also be you have the wrong password setup");
                    break;
                case DTClient.enErrorDetails.MessageError:
                    AddMessage("There was a communication error with the server, most likely client and server are running different versions of the software");
                    break;
                case DTClient.enErrorDetails.NotAllCallbacksSetup:
                    AddMessage("Not all callbacks are setup, this basically means your application is broke. Update it");
                    break;
                case DTClient.enErrorDetails.UnknownError:
                    AddMessage(TheError.ExtraInformation);
                    break;
                default:
                    AddMessage(TheError.ExtraInformation);
                    break;
            }
        }

        private void OnTransferDone()
        {
        }

        private delegate void DataRecoived(byte[] DataRec);
        /// <summary>
        /// Handles every server reply; the reply's command word chooses the next step of the
        /// exchange.
        /// </summary>
        private void OnRecievedData(byte[] RecData)
        {
            if (InvokeRequired)
            {
                DataRecoived d = new DataRecoived(OnRecievedData);
                this.Invoke(d, new object[] { RecData });
                return;
            }

            int DataSize = RecData.Length;
            // An empty payload is ignored and gets no response.
            if (DataSize > 0)
            {
                string ResultString = System.Text.Encoding.UTF8.GetString(RecData, 0, DataSize);
                // A reply is a command word, optionally followed by '|' and an argument, and only
                // the first bar splits it; for example, DataProcessed|<page address> gives Cmd
                // DataProcessed, with everything after the bar as the argument. A reply with no
                // bar is used whole as the command.
                int Seperator = ResultString.IndexOf('|');

                string Cmd;
                if (Seperator != -1)
                    Cmd = ResultString.Substring(0, Seperator);
                else
                    Cmd = ResultString;

                string strMessage;
                string strCaption;
                switch (Cmd)
                {
                    case "VersionOutDated":
                        lToolTipStatus.Text = "";
                        strCaption = "ConanStats outdated";
                        strMessage = "Your ConanStats client is outdated you have to update it before you can publish logs";
                        System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                        break;
                    case "DataProcessed":
                        lToolTipStatus.Text = "Done";
                        string URL = ResultString.Substring(Seperator + 1);

                        strCaption = "Event published";
                        strMessage = "Your event named " + gEventName + " has been published, do you want to open a web browser and view it?";
                        System.Windows.Forms.DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(strMessage, strCaption, 
                            System.Windows.Forms.MessageBoxButtons.YesNo);
                        if (dialogResult == System.Windows.Forms.DialogResult.Yes)
                        {
                            System.Uri EventUri;
                            // The page is opened only if the text parses as an absolute http or
                            // https URI, so no other scheme from the server reaches Process.Start.
                            if (System.Uri.TryCreate(URL, System.UriKind.Absolute, out EventUri) &&
                                (EventUri.Scheme == System.Uri.UriSchemeHttp || EventUri.Scheme == System.Uri.UriSchemeHttps))
                            {
                                System.Diagnostics.Process.Start(EventUri.AbsoluteUri);
                            }
                        }

                        // Success ends the session: the connection is closed and the dialog is
                        // dismissed, whichever answer was given.
                        gDTClient.CloseConnection();
                        Close();
                        break;
                    case "LogsGottenOK":
                        lToolTipStatus.Text = "Server is processing logs";
                        // Repaints the status label at once, because nothing more happens until
                        // the server's next message arrives.
                        Update();
                        System.Windows.Forms.Application.DoEvents();
                        break;
                    case "UserNameOk":

                        // Login accepted: the stored logs are compressed and sent in a single
                        // SendBytes call, and the status shows their size; for example, 2048 bytes
                        // displays as 2 Kb`s.
                        byte[] ToSend = gLogStorage.GetCompressedLogs();

                        lToolTipStatus.Text = "Sending log data - " + Utils.GetDataSizeString(ToSend.Length);
                        System.Windows.Forms.Application.DoEvents();
                        gDTClient.SendBytes(ToSend);

                        break;
                    case "UserNameOkNoDataBase":
                        lToolTipStatus.Text = "";
                        strCaption = "No guild database";
                        strMessage = "Your account is not attached to a guild, so you cannot upload logs. If you are a guild master or office go to http://www.guildstats.example and register your guild";
                        System.Windows.Forms.MessageBox.Show(strMessage, strCaption);

                        break;
                    case "DataProcessingFailed":
                        lToolTipStatus.Text = "";
                        // A processing failure leaves the connection to the server but lets the
                        // user press Publish again.
                        bPublish.Enabled = true;

                        strCaption = "Data processing failed";
                        strMessage = "This is one of those fun messages, something went wrong.";
                        System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                        break;
                    case "UserNameBad":
                        lToolTipStatus.Text = "";
                        bPublish.Enabled = true;
                        strCaption = "Bad username or password";
                        strMessage = "You entered a bad username or password";
                        System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                        break;
                    default:
                        strCaption = "Server sent a unkown string";
                        strMessage = "The server sent a unkown string, there could be several reasons for this. Perhaps you client is outdated, but we are disconnecting";
                        System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                        // An unrecognised reply closes the connection rather than guessing the
                        // next step.
                        gDTClient.CloseConnection();
                        break;
                }
            }
        }

        private delegate void SetTextCallback(string NewMsg);
        /// <summary>
        /// Shows a message in the status label, marshalling to the UI thread when it is called from
        /// the client's thread.
        /// </summary>
        private void AddMessage(string NewMsg)
        {
            if (!InvokeRequired)
            {
                lToolTipStatus.Text = NewMsg;
            }
            else
            {
                SetTextCallback d = new SetTextCallback(AddMessage);
                this.Invoke(d, new object[] { NewMsg });
            }
        }

        private bool StringHasBadChars(string TheText)
        {
            // An empty string counts as bad, so a blank user name, password or event name is
            // refused before any connection is made.
            if (TheText.Length == 0)
                return true;

            // Checks each character against each entry of gBadChars; for example, "a|b" returns
            // true when the loop reaches the bar.
            foreach (char c in TheText)
            {
                foreach (char c2 in gBadChars)
                {
                    if (c == c2)
                        return true;
                }
            }

            return false;
        }

        private void bPublish_Click(object sender, System.EventArgs e)
        {
            gUserName = tbUserName.Text;
            gPassword = mtbPassword.Text;
            gEventName = tbGuildEventName.Text;
            gEventGuildOnly = cbGuildOnly.Checked;

            if (StringHasBadChars(gUserName) || StringHasBadChars(gPassword) )
            {
                string strMessage = "You entered a bad username or password";
                string strCaption = "Bad username or password";
                System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                return;
            }

            if (StringHasBadChars(gEventName))
            {
                string strMessage = "The event name you have entered contains bad characters";
                string strCaption = "Bad event name";
                System.Windows.Forms.MessageBox.Show(strMessage, strCaption);
                return;
            }

            // Disabled for the whole session so that a second click cannot start another
            // connection; the disconnect, error, failed-processing and bad-login paths enable it
            // again.
            bPublish.Enabled = false;

            // Only the first publish copies the parser's log list; if the storage already holds
            // items, a retry goes straight to connecting.
            if (gLogStorage.LogList.Count == 0)
            {
                lToolTipStatus.Text = "Making log data ready for transfer";
                Update();
                System.Windows.Forms.Application.DoEvents();

                // Each item is copied into a local variable and then passed to AddItem by ref.
                for (int i = 0; i < MainWindow.gAoCLogParser.FullLogList.Count; i++)
                {
                    AoCLogParser.AoCConstants.stLogItem LogItem = MainWindow.gAoCLogParser.FullLogList[i];
                    gLogStorage.AddItem(ref LogItem);
                }
            }

            lToolTipStatus.Text = "Connecting";
            // Update and DoEvents repaint the status before Connect runs.
            Update();
            System.Windows.Forms.Application.DoEvents();
            // From here on the session is driven only by the OnConnect, OnRecievedData,
            // OnTransferError and OnDisconnect callbacks.
            gDTClient.Connect(gServerIP, gServerPort);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.bPublish = new System.Windows.Forms.Button();
            this.mtbPassword = new System.Windows.Forms.MaskedTextBox();
            this.tbUserName = new System.Windows.Forms.TextBox();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.lToolTipStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.cbGuildOnly = new System.Windows.Forms.CheckBox();
            this.tbGuildEventName = new System.Windows.Forms.TextBox();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // bPublish
            // 
            this.bPublish.Location = new System.Drawing.Point(161, 12);
            this.bPublish.Name = "bPublish";
            this.bPublish.Size = new System.Drawing.Size(102, 43);
            this.bPublish.TabIndex = 0;
            this.bPublish.Text = "Publish";
            this.bPublish.UseVisualStyleBackColor = true;
            this.bPublish.Click += new System.EventHandler(this.bPublish_Click);
            // 
            // mtbPassword
            // 
            this.mtbPassword.Location = new System.Drawing.Point(12, 38);
            this.mtbPassword.Name = "mtbPassword";
            this.mtbPassword.PasswordChar = '*';
            this.mtbPassword.Size = new System.Drawing.Size(143, 20);
            this.mtbPassword.TabIndex = 1;
            this.mtbPassword.Text = "PASSWORD_PLACEHOLDER";
            // 
            // tbUserName
            // 
            this.tbUserName.Location = new System.Drawing.Point(12, 12);
            this.tbUserName.Name = "tbUserName";
            this.tbUserName.Size = new System.Drawing.Size(143, 20);
            this.tbUserName.TabIndex = 2;
            this.tbUserName.Text = "exampleuser";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.lToolTipStatus});
            this.statusStrip1.Location = new System.Drawing.Point(0, 127);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(274, 22);
            this.statusStrip1.TabIndex = 3;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // lToolTipStatus
            // 
            this.lToolTipStatus.Name = "lToolTipStatus";
            this.lToolTipStatus.Size = new System.Drawing.Size(0, 17);
            // 
            // cbGuildOnly
            // 
            this.cbGuildOnly.AutoSize = true;
            this.cbGuildOnly.Location = new System.Drawing.Point(12, 64);
            this.cbGuildOnly.Name = "checkBox1";
            this.cbGuildOnly.Size = new System.Drawing.Size(102, 17);
            this.cbGuildOnly.TabIndex = 4;
            this.cbGuildOnly.Text = "Guild only event";
            this.cbGuildOnly.UseVisualStyleBackColor = true;
            // 
            // tbGuildEventName
            // 
            this.tbGuildEventName.Location = new System.Drawing.Point(12, 87);
            this.tbGuildEventName.Name = "tbGuildEventName";
            this.tbGuildEventName.Size = new System.Drawing.Size(251, 20);
            this.tbGuildEventName.TabIndex = 5;
            // 
            // PublishLogs
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(274, 149);
            this.Controls.Add(this.tbGuildEventName);
            this.Controls.Add(this.cbGuildOnly);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tbUserName);
            this.Controls.Add(this.mtbPassword);
            this.Controls.Add(this.bPublish);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PublishLogs";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Publish logs";
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// Signature used to re-invoke OnConnect and OnDisconnect on the UI thread.
        /// </summary>
        private delegate void NoParms();
        private delegate void SetRetryButtonCallback(bool Visible);
    }
}
