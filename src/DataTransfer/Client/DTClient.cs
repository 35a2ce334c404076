using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Security.Cryptography;

namespace DataTransfer.Client
{
    public class DTClient
    {
        #region Define Enum
        /// <summary>
        /// Call Back when data recived from the server
        /// </summary>
        /// <param name="RecData">
        /// The data that was recived from the server as an byte array, decrypted
        /// </param>
        public delegate void DataRecived(byte[] RecData);

        /// <summary>
        /// Execption handling for the class, to give detailed information 
        /// about why the exeption happend.
        /// </summary>
        public enum enErrorDetails : int
        {
            UnknownError = 0,          //An exeption not handled by the class
            MessageError = 1,          //An error occured while recving or sending an message from or to the server
            ConnectionClosed = 2,      // When an Read or write is called while Connection was closed
            NotAllCallbacksSetup = 3,  // Not all of the needed callbacks have been setup
            TimeOut = 4,               // The connection timed out when connecting to the server
            ConnectionRefused = 5      // Nothing listens on the port the client connected to
        }

        /// <summary>
        /// A detailed structure cintaining information about an error, recived by the OnError callback
        /// </summary>
        public struct stErrorDetail
        {
            public enErrorDetails Details;
            public string ExtraInformation;
        }

        /// <summary>
        /// Delegate for OnConnect and OnDisconnect events from the client
        /// </summary>
        public delegate void OnConnectDisconnect();

        /// <summary>
        /// Delegate for the OnError event
        /// </summary>
        /// <param name="TheError">
        /// detiled information about the error, as an stErrorDetail structure
        /// </param>
        public delegate void OnError(stErrorDetail TheError);
        #endregion

        TcpClient g_Client;
        NetworkStream g_NetworkStream;
        Thread g_ListenThread;
        Crypt.SymEncryptionEngine g_SymCrypt;

        private event DataRecived g_DataRecivedCallback;
        private event OnConnectDisconnect g_OnConnectCallback;
        private event OnConnectDisconnect g_OnDisconnectCallback;
        private event OnError g_OnErrorCallback;

        string g_ServerIP;
        int g_ServerPort;
        int g_ConnectTimeOut;
        bool g_UseUTF8Strings;

        const string g_NoExtraInfo = "NoExtraInformation";

        /// <summary>
        /// Constructor method for the DTClient class
        /// </summary>
        public DTClient()
        {
            g_ConnectTimeOut = 10000;
            g_UseUTF8Strings = false;
        }

        #region Connect
        /// <summary>
        /// Connects to a DTServer. The connection, the handshake and the messages that follow
        /// are handled by a thread of the client's own, and every callback comes from it.
        /// </summary>
        /// <param name="IP"> The IP address of the server </param>
        /// <param name="Port"> The port the server listens on</param>
        public void Connect(string IP, int Port)
        {
            if (g_DataRecivedCallback == null || g_OnConnectCallback == null ||
                g_OnDisconnectCallback == null || g_OnErrorCallback == null)
            {
                if (g_OnErrorCallback == null)
                {
                    throw new Exception("Setup all the callback before calling Connect");
                }

                CallError(enErrorDetails.NotAllCallbacksSetup, g_NoExtraInfo);
                return;
            }

            CloseConnection();

            g_ServerIP = IP;
            g_ServerPort = Port;
            g_Client = new TcpClient();

            g_ListenThread = new Thread(ConnectAndListen);
            g_ListenThread.Name = "DTClient - " + IP + ":" + Port;
            g_ListenThread.IsBackground = true;
            g_ListenThread.Start(g_Client);
        }

        /// <summary>
        /// Closes the connection to the server. No callback is raised for it, and the receiving
        /// thread is not waited for.
        /// </summary>
        public void CloseConnection()
        {
            TcpClient Client = g_Client;
            g_Client = null;
            g_NetworkStream = null;

            if (Client != null)
                Client.Close();
        }
        #endregion

        #region Send
        /// <summary>
        /// Send an array of bytes to the server
        /// </summary>
        public void SendBytes(byte[] pData)
        {
            NetworkStream Stream = g_NetworkStream;
            if (Stream == null)
            {
                CallError(enErrorDetails.ConnectionClosed, g_NoExtraInfo);
                return;
            }

            if (g_SymCrypt != null)
                pData = g_SymCrypt.Encrypt(ref pData);

            try
            {
                WriteMessage(Stream, pData);
            }
            catch (Exception e)
            {
                CallError(enErrorDetails.ConnectionClosed, e.Message);
            }
        }

        /// <summary>
        /// Send a string to the server
        /// </summary>
        public void SendString(string TheString)
        {
            if (g_UseUTF8Strings == true)
                SendBytes(System.Text.Encoding.UTF8.GetBytes(TheString));
            else
                SendBytes(System.Text.Encoding.ASCII.GetBytes(TheString));
        }
        #endregion

        /// <summary>
        /// Set to true to enable UTF8 strings to be transfers, the default value is false
        /// </summary>
        public bool UseUTF8Strings
        {
            get { return g_UseUTF8Strings; }
            set { g_UseUTF8Strings = value; }
        }

        /// <summary>
        /// Set a new value for the DataRecived Callback
        /// </summary>
        public DataRecived CallbackDataRecived
        {
            set { g_DataRecivedCallback = value; }
        }

        /// <summary>
        /// Set a new value for the OnConnect Callback
        /// </summary>
        public OnConnectDisconnect CallBackOnConnect
        {
            set { g_OnConnectCallback = value; }
        }

        /// <summary>
        /// Set a new value for the OnDisConnect Callback
        /// </summary>
        public OnConnectDisconnect CallBackOnDisconnect
        {
            set { g_OnDisconnectCallback = value; }
        }

        /// <summary>
        /// Set a new value for the OnError Callback
        /// </summary>
        public OnError CallBackOnError
        {
            set { g_OnErrorCallback = value; }
        }

        #region Support_methods
        void ConnectAndListen(object ThreadClient)
        {
            TcpClient Client = (TcpClient)ThreadClient;
            NetworkStream Stream;

            try
            {
                IAsyncResult Connecting = Client.BeginConnect(g_ServerIP, g_ServerPort, null, null);
                if (!Connecting.AsyncWaitHandle.WaitOne(g_ConnectTimeOut))
                {
                    Client.Close();
                    if (Client == g_Client)
                        CallError(enErrorDetails.TimeOut, g_NoExtraInfo);
                    return;
                }
                Client.EndConnect(Connecting);
                Stream = Client.GetStream();
            }
            catch (SocketException e)
            {
                if (Client != g_Client)
                    return;

                if (e.SocketErrorCode == SocketError.ConnectionRefused)
                    CallError(enErrorDetails.ConnectionRefused, g_NoExtraInfo);
                else if (e.SocketErrorCode == SocketError.TimedOut)
                    CallError(enErrorDetails.TimeOut, g_NoExtraInfo);
                else
                    CallError(enErrorDetails.UnknownError, e.Message + "(Socket error: " + e.SocketErrorCode.ToString() + " )");
                return;
            }
            catch (Exception)
            {
                // Closed by the program while connecting
                return;
            }

            try
            {
                // The server starts by sending its public key, or that it does not encrypt
                byte[] Hello = ReadMessage(Stream);
                if (Hello == null)
                {
                    Disconnected(Client);
                    return;
                }

                string HelloText = System.Text.Encoding.ASCII.GetString(Hello);
                if (HelloText.StartsWith("Encrypted:"))
                {
                    Crypt.Cryptography RSA = new Crypt.Cryptography((int)Server.DTServer.enBitStrength.Strength_1024Bit);
                    RSA.KeyRemotePublic = HelloText.Remove(0, "Encrypted:".Length);

                    Crypt.SymEncryptionEngine SymCrypt = new Crypt.SymEncryptionEngine(80);
                    byte[] KeyMessage = System.Text.Encoding.ASCII.GetBytes("ok:" + SymCrypt.Key);
                    WriteMessage(Stream, RSA.Encrypt(ref KeyMessage));
                    g_SymCrypt = SymCrypt;
                }
                else if (HelloText == "NoEncryption")
                {
                    g_SymCrypt = null;
                }
                else
                {
                    MessageError(Client, "Server did not start with a key");
                    return;
                }

                if (Client != g_Client)
                    return;

                g_NetworkStream = Stream;
                g_OnConnectCallback();

                while (true)
                {
                    byte[] Data = ReadMessage(Stream);
                    if (Data == null)
                    {
                        Disconnected(Client);
                        return;
                    }

                    if (g_SymCrypt != null)
                        Data = g_SymCrypt.Decrypt(Data);

                    if (Client != g_Client)
                        return;

                    g_DataRecivedCallback(Data);
                }
            }
            catch (InvalidDataException e)
            {
                MessageError(Client, e.Message);
            }
            catch (CryptographicException e)
            {
                MessageError(Client, e.Message);
            }
            catch (IOException)
            {
                Disconnected(Client);
            }
            catch (ObjectDisposedException)
            {
                Disconnected(Client);
            }
        }

        /// <summary>
        /// Reads one message: its size in ASCII digits, a '!' and then the bytes.
        /// Returns null when the server closed the connection.
        /// </summary>
        byte[] ReadMessage(NetworkStream Stream)
        {
            int MessageSize = 0;
            int Digits = 0;
            while (true)
            {
                int Byte = Stream.ReadByte();
                if (Byte == -1)
                    return null;
                if (Byte == '!' && Digits > 0)
                    break;
                // The server takes at most 9 digits, as its size buffer is 10 bytes
                if (Byte < '0' || Byte > '9' || Digits == 9)
                    throw new InvalidDataException("Server did not send a proper message size");

                MessageSize = MessageSize * 10 + (Byte - '0');
                Digits++;
            }

            byte[] Data = new byte[MessageSize];
            int BytesRead = 0;
            while (BytesRead < MessageSize)
            {
                int Count = Stream.Read(Data, BytesRead, MessageSize - BytesRead);
                if (Count == 0)
                    return null;
                BytesRead += Count;
            }
            return Data;
        }

        void WriteMessage(NetworkStream Stream, byte[] pData)
        {
            byte[] MsgBuffer = System.Text.Encoding.ASCII.GetBytes(pData.Length.ToString() + "!");

            lock (Stream)
            {
                Stream.Write(MsgBuffer, 0, MsgBuffer.Length);
                Stream.Write(pData, 0, pData.Length);
            }
        }

        /// <summary>
        /// The server closed the connection; the program is told unless it closed it itself.
        /// </summary>
        void Disconnected(TcpClient Client)
        {
            if (Client != g_Client)
                return;

            CloseConnection();
            g_OnDisconnectCallback();
        }

        void MessageError(TcpClient Client, string ExtraInformation)
        {
            if (Client != g_Client)
                return;

            CloseConnection();
            CallError(enErrorDetails.MessageError, ExtraInformation);
        }

        void CallError(enErrorDetails Details, string ExtraInformation)
        {
            stErrorDetail Error = new stErrorDetail();
            Error.Details = Details;
            Error.ExtraInformation = ExtraInformation;
            g_OnErrorCallback(Error);
        }
        #endregion
    }
}
