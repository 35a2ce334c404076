/*
 * Uploads the log lines the parser could not read to a stats server through a DTClient connection,
 * showing progress in one status label. When the form is shown it connects, and OnConnect sends
 * the client version. The server answers with short strings that OnRecievedData handles: one asks
 * for the data, which is sent compressed, and another confirms that it was received, after which
 * the form closes. DTClient callbacks may arrive off the GUI thread, so each handler that touches
 * the form calls Invoke to run itself again on the GUI thread. gIsClosing and gSendtLogs keep
 * error messages from showing after the user closes the form or after a successful upload.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.IO;


namespace Conan_Stats
{
    public partial class SendBadLogs : Form
    {
        /// <summary>
        /// These delegate types let callbacks hand themselves to Invoke with matching signatures.
        /// </summary>
        private delegate void NoParms();
        private delegate void DataRecoived(byte[] DataRec);
        private delegate void SetTextCallback(string NewMsg);
        private delegate void SetRetryButtonCallback(bool Visible);

        private DataTransfer.Client.DTClient gDTClient;
        private string gServerIP;
        private int gServerPort;
        private bool gIsClosing;
        /// <summary>
        /// Becomes true only when the server answers "BadLogsOk".
        /// </summary>
        private bool gSendtLogs;

        public SendBadLogs()
        {
            InitializeComponent();

            gServerIP = Properties.Settings.Default.BadLogsServerIP;
            // The server address comes from application settings, while the port is fixed in code.
            gServerPort = 4800;
            gIsClosing = false;
            gSendtLogs = false;

            this.FormClosing += new FormClosingEventHandler(SendBadLogs_FormClosing);
            this.Shown += new EventHandler(SendBadLogs_Shown);

            gDTClient = new DataTransfer.Client.DTClient();

            // All four callbacks are assigned here, before SendBadLogs_Shown calls Connect.
            gDTClient.UseUTF8Strings = true;
            gDTClient.CallBackOnConnect = new DataTransfer.Client.DTClient.OnConnectDisconnect(OnConnect);
            gDTClient.CallbackDataRecived = new DataTransfer.Client.DTClient.DataRecived(OnRecievedData);
            gDTClient.CallBackOnError = new DataTransfer.Client.DTClient.OnError(OnTransferError);
            gDTClient.CallBackOnDisconnect = new DataTransfer.Client.DTClient.OnConnectDisconnect(OnDisconnect);
        }

        void SendBadLogs_Shown(object sender, EventArgs e)
        {
            // Connecting only once the form is visible means the status label already exists on
            // screen when the callbacks update it.
            gDTClient.Connect(gServerIP, gServerPort);
        }

        void SendBadLogs_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Set before closing the connection so the disconnect and error callbacks this may
            // raise return early.
            gIsClosing = true;
            gDTClient.CloseConnection();
        }

        public void OnConnect()
        {
            // Is this the gui thread?
            if (this.InvokeRequired == false)
            {
                lToolTipStatus.Text = "Connected";

                string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // The server receives a string of the form "BadLogs|" followed by the four-part
                // assembly version.
                gDTClient.SendString("BadLogs|" + Version);
            }
            else
            {
                // Marshalling to the GUI thread required
                NoParms callback = new NoParms(OnConnect);
                // Invoke blocks the calling thread until OnConnect has run again on the GUI
                // thread.
                this.Invoke(callback);
            }
        }

        /// <summary>
        /// Any disconnect before "BadLogsOk" was received counts as a failed send. gSendtLogs stops
        /// the error box from appearing after a successful upload, and gIsClosing when the user
        /// closed the window.
        /// </summary>
        public void OnDisconnect()
        {
            // Checked before any marshalling, so nothing is invoked onto the form once closing has
            // begun.
            if (gIsClosing == true)
                return;

            // Is this the gui thread?
            if (this.InvokeRequired == false)
            {
                // A disconnect after a confirmed upload is expected and shows nothing.
                if (gSendtLogs)
                    return;

                // Ok we are supposed to of sent logs if we disconnected without being told that logs were accepted
                // this is a error...
                string WindowTitle = "Error sending logs";
                string Message = "There was a error sending the logs, please try again later";
                MessageBox.Show(Message, WindowTitle);
            }
            else
            {
                // Marshalling to the GUI thread required
                NoParms callback = new NoParms(OnDisconnect);
                this.Invoke(callback);
            }
        }

        private void OnTransferError(DataTransfer.Client.DTClient.stErrorDetail TheError)
        {
            if (gIsClosing == true)
                return;

            // Refused, closed and timed-out connections share one message, while unknown and
            // unlisted errors show the text that came with the error.
            switch (TheError.Details)
            {
                case DataTransfer.Client.DTClient.enErrorDetails.ConnectionRefused:
                case DataTransfer.Client.DTClient.enErrorDetails.ConnectionClosed:
                case DataTransfer.Client.DTClient.enErrorDetails.TimeOut:
                    AddMessage("The connection to the server was closed unexpectedly, perhaps there are connection problems between you and the server. It could also be you have the wrong password setup");
                    break;

                case DataTransfer.Client.DTClient.enErrorDetails.MessageError:
                    AddMessage("There was a communication error with the server, most likely client and server are running different versions of the software");
                    break;

                case DataTransfer.Client.DTClient.enErrorDetails.NotAllCallbacksSetup:
                    AddMessage("Not all callbacks are setup, this basically means your application is broke. Update it");
                    break;
                case DataTransfer.Client.DTClient.enErrorDetails.UnknownError:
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

        private void OnRecievedData(byte[] RecData)
        {
            if (this.InvokeRequired == true)
            {
                DataRecoived callback = new DataRecoived(OnRecievedData);
                this.Invoke(callback, new Object[] { RecData });
            }
            else
            {
                // An empty message is ignored.
                int RecLen = RecData.Length;

                if (RecLen > 0)
                {
                    // The whole payload is decoded as one UTF-8 string and compared exactly,
                    // including case, with the commands below.
                    string DataType = Encoding.UTF8.GetString(RecData, 0, RecLen);
                    switch (DataType)
                    {
                        case "SendBadLogs":
                            lToolTipStatus.Text = "Sending bad logs";

                            MemoryStream NewDataMem = new MemoryStream();
                            // Every failed line is written with a trailing newline into one
                            // buffer, so two lines "a" and "b" become "a", newline, "b", newline.
                            for (int Line = 0; Line < MainWindow.gAoCLogParser.FailedLines.Count; ++Line)
                            {
                                string TxtString = MainWindow.gAoCLogParser.FailedLines[Line] + System.Environment.NewLine;
                                byte[] DataArray = Encoding.UTF8.GetBytes(TxtString);
                                NewDataMem.Write(DataArray, 0, DataArray.Length);
                            }

                            byte[] Data = NewDataMem.ToArray();
                            // The buffer is compressed at the maximum level and sent as a single
                            // byte message.
                            byte[] CompressedData = Aced.Compression.AcedDeflator.Instance.Compress(Data, 0, Data.Length, Aced.Compression.AcedCompressionLevel.Maximum, 0, 0);
                            gDTClient.SendBytes(CompressedData);
                            break;

                        case "BadLogsOk":
                            // Set before the connection is closed so that OnDisconnect treats the
                            // disconnect as a success.
                            gSendtLogs = true;
                            string WindowTitle = "Thank you";
                            string Message = "Thank you for taking the time to send us the log files that failed to parse on your client";
                            MessageBox.Show(Message, WindowTitle);
                            gDTClient.CloseConnection();
                            // Closing raises FormClosing, which sets gIsClosing and calls
                            // CloseConnection again.
                            this.Close();
                            break;

                        case "VersionOutDated":
                            lToolTipStatus.Text = "";

                            WindowTitle = "ConanStats outdated";
                            Message = "Your ConanStats client is outdated you have to update it before you can publish logs";
                            MessageBox.Show(Message, WindowTitle);
                            break;

                        default:
                            WindowTitle = "Server sent a unkown string";
                            Message = "The server sent a unkown string, there could be several reasons for this. Perhaps you client is outdated, but we are disconnecting";
                            MessageBox.Show(Message, WindowTitle);
                            // An unexpected reply ends the session without any retry.
                            gDTClient.CloseConnection();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the label text rather than adding to it, and the error callbacks can call it
        /// from any thread.
        /// </summary>
        private void AddMessage(string NewMsg)
        {
            if (this.InvokeRequired == false)
            {
                lToolTipStatus.Text = NewMsg;
            }
            else
            {
                SetTextCallback callback = new SetTextCallback(AddMessage);
                this.Invoke(callback, new Object[] { NewMsg });
            }
        }
    }
}
