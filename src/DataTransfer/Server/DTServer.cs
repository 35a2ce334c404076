using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.Text;

namespace DataTransfer.Server
{
    /// <summary>
    /// Serves TCP clients that each run their own reader thread. A single listen thread accepts
    /// connections and a single clean-up thread drops idle ones. Every message on the wire is its
    /// length in ASCII decimal, a '!', and then the payload.
    /// </summary>
    public class DTServer
    {
        #region Define Enum
        /// <summary>
        /// Each value is a key size in bits, passed as an int to the Cryptography constructor.
        /// </summary>
        public enum enBitStrength : int
        {
            Strength_NONE = 0,
            Strength_384Bit = 384,
            Strength_448Bit = 448,
            Strength_512Bit = 512,
            Strength_1024Bit = 1024,
            Strength_2048Bit = 2048,
            Strength_4096Bit = 4096
        }

        /// <summary>
        /// Call Back when data recived from client
        /// </summary>
        /// <param name="ClientID">
        /// The ID identefying the client in the client list (Not same as the client IP adress)
        /// </param>
        /// <param name="RecData">
        /// The data that was recived from the client as an byte array
        /// </param>
        public delegate void DataRecived(int ClientID, byte[] RecData);

        /// <summary>
        /// Execption handling for the class, to give detailed information 
        /// about why the exeption happend.
        /// </summary>
        public enum enErrorDetails : int
        {
            UnknownError = 0,          //An exeption not handled by the class
            MessageError = 1,          //An error occured while recving or sending an message from or to the client
            ConnectionClosed = 2,      /* When an Read or write is called while Connection was closed       Most likely because the client closed the Connection */
            NotAllCallbacksSetup = 3,  // Not all of the needed callbacks have been setup
            TimeOut = 4,               // The connection timed out when sending or recving data
            ClientToSlow = 5,          /* The Client was to slow at sending the same of bytes it declaired it's messagesize as*/
            PortAllreadyInUse = 6,     // The port could not be connected to, most likley because the port is already in use.
            NicIndexNotValid = 7,      // When listening with an NicIndex and the Index was not a valid NetworkCard Index
            NotValidClientID = 8,
            ClientIdleToLong = 9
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
        /// Delegate for OnConnect and OnDisconnect events from the server
        /// </summary>
        /// <param name="ClientID">
        /// the id of the client connecting or disconnecting
        /// </param>
        /// <param name="EndPoint">
        ///  Ip and port of the client
        /// </param>
        public delegate void OnConnectDisconnect(int ClientID, string EndPoint);

        /// <summary>
        /// Delegate for the OnError event
        /// </summary>
        /// <param name="TheError">
        /// detiled information about the error, as an stErrorDetail structure
        /// </param>
        public delegate void OnError(int ClientID, stErrorDetail TheError);
        #endregion


        TcpListener g_TcpListener;

        internal event DataRecived g_DataRecivedCallback;
        private event OnConnectDisconnect g_OnConnectCallback;
        private event OnConnectDisconnect g_OnDisconnectCallback;
        private event OnError g_OnErrorCallback;

        ArrayList g_ClientList;
        Thread g_ListenThread;
        Thread g_CleanIdleThread;

        Crypt.Cryptography  g_CryptService;
        bool g_UseEncryption;


        int g_LastClientId;
        int g_IdleCleanWaitTime;
        int g_MaxWaitTime;
        bool g_UseUTF8Strings;

        /// <summary>
        /// Put in ExtraInformation when an error has nothing more to say.
        /// </summary>
        internal const string g_NoExtraInfo = "NoExtraInformation"; 

        /// <summary>
        /// Static members such as RecivedData reach the server through this field, so they serve
        /// only the most recently constructed instance.
        /// </summary>
        internal static DTServer g_DTServerInstance;

        #region Create_Listen_and_Connect

        /// <summary>
        /// Constructor method for the DTServer class
        /// </summary>
        public DTServer()
        {
            // The listen and clean-up threads change the list while others read it.
            g_ClientList = ArrayList.Synchronized(new ArrayList());
            // A second DTServer replaces this one for every client's static callbacks, including
            // clients of the first server.
            g_DTServerInstance = this;
            g_CryptService = new DataTransfer.Crypt.Cryptography((int)enBitStrength.Strength_1024Bit);
            g_UseEncryption = true;
            // In milliseconds. Each client polls in 10 ms steps, so 500 gives 500 / 10 = 50 steps.
            g_MaxWaitTime = 500;
            // In seconds. This is both the pause between idle checks and how long a client may
            // stay idle.
            g_IdleCleanWaitTime = 15;
            g_UseUTF8Strings = false;
        }

        /// <summary>
        /// Listen for socket connections on a specific IP address and port number
        /// </summary>
        /// <param name="IP"> An IP address </param>
        /// <param name="Port"> A port that is not in use by another service</param>
        public void ListenForConnections(string IP, int Port)
        {
            // All four callbacks must be set before listening. Without OnError this throws;
            // otherwise the problem is reported through OnError and nothing starts.
            if (g_DataRecivedCallback == null || g_OnConnectCallback == null ||
                g_OnDisconnectCallback == null || g_OnErrorCallback == null)
            {
                stErrorDetail Error = new stErrorDetail();
                Error.ExtraInformation = g_NoExtraInfo;
                Error.Details = enErrorDetails.NotAllCallbacksSetup;

                if (g_OnErrorCallback == null)
                {
                    throw new Exception("Setup all the callback before calling Connect");
                }

                // A ClientID of -1 marks an error that belongs to no client.
                g_OnErrorCallback(-1, Error);
                return;
            }

            try
            {
                // A listener from an earlier call is stopped after its thread, so its socket is
                // released.
                if (g_TcpListener != null)
                {
                    if (g_ListenThread != null && g_ListenThread.IsAlive)
                    {
                        g_ListenThread.Abort();
                        g_ListenThread.Join();
                    }
                    g_TcpListener.Stop();
                }

                // A malformed IP raises a FormatException, which is not a SocketException and so
                // is not caught below.
                IPAddress TheAddress = IPAddress.Parse(IP);
                g_TcpListener = new TcpListener(TheAddress, Port);
                g_TcpListener.Start();
            }
            catch (SocketException e)
            {
                stErrorDetail Error = new stErrorDetail();
                // Only AddressAlreadyInUse gets its own code. Other socket errors carry the
                // message and socket error code as UnknownError.
                if (e.SocketErrorCode == SocketError.AddressAlreadyInUse)
                {
                    Error.Details = enErrorDetails.PortAllreadyInUse;
                    Error.ExtraInformation = g_NoExtraInfo;
                    g_OnErrorCallback(-1, Error);
                }
                else
                {
                    Error.Details = enErrorDetails.UnknownError;
                    Error.ExtraInformation = e.Message +
                        "(Socket error: " + e.SocketErrorCode.ToString() + " )";
                    g_OnErrorCallback(-1, Error);
                }

                return;
            }

            // Threads from an earlier call are aborted before new ones start, so each server runs
            // one listen thread and one clean-up thread.
            if (g_ListenThread != null)
            {
                if (g_ListenThread.IsAlive == true)
                    g_ListenThread.Abort();
            }

            if (g_CleanIdleThread != null)
            {
                if (g_CleanIdleThread.IsAlive == true)
                    g_CleanIdleThread.Abort();
            }

            // Client IDs keep counting up from g_LastClientId across calls and are never reused.
            g_ListenThread = new Thread(ListenForNewClients);
            g_ListenThread.Name = "DTServer - Listen for new Clients";
            g_ListenThread.Start();

            g_CleanIdleThread = new Thread(CleanIdleConnections);
            g_CleanIdleThread.Name = "DTServer - Clean idle connections";
            g_CleanIdleThread.Start();
        }

        /// <summary>
        /// Listen for socket connections on a specific network card and port number
        /// </summary>
        /// <param name="NicIndex"> 
        /// A 0 based index for a network card, forLANconnections this is normally 0, 
        /// If there are more they can be viwed by an ipconfig on the commandline
        /// </param>
        /// <param name="Port"> A port that is not in use by another service</param>
        public void ListenForConnections(int NicIndex, int Port)
        {
            // The index picks from the local host's DNS address list. With two addresses, only 0
            // and 1 are accepted.
            IPHostEntry HostEntry = Dns.GetHostEntry("");
            if (NicIndex >= HostEntry.AddressList.Length || NicIndex < 0)
            {
                if (g_OnErrorCallback == null)
                {
                    throw new Exception("Setup all the callback before calling Connect");
                }

                stErrorDetail Error = new stErrorDetail();
                Error.Details = enErrorDetails.NicIndexNotValid;
                Error.ExtraInformation = g_NoExtraInfo;
                g_OnErrorCallback(-1, Error);
                return;
            }

            ListenForConnections(HostEntry.AddressList[NicIndex].ToString(), Port);
        }

        /// <summary>
        /// close Connection To All Clients, Stops Listening for incomming connections and disposes of all internal objects
        /// </summary>
        public void CloseConnection()
        {
            // The listen thread stops first, so no new client is added while the list is being
            // disconnected and cleared.
            if (g_ListenThread != null)
            {
                if (g_ListenThread.IsAlive)
                    g_ListenThread.Abort();

            }

            if (g_CleanIdleThread != null)
            {
                if (g_CleanIdleThread.IsAlive)
                    g_CleanIdleThread.Abort();

            }

            // Clients dropped here raise no OnDisconnect callback.
            for (int Count = 0; Count < g_ClientList.Count; Count++)
            {
                ((SrvClient)g_ClientList[Count]).Disconnect();
            }

            if (g_TcpListener != null)
            {
                if (g_TcpListener.Server.IsBound)
                {
                    g_TcpListener.Server.Close();
                    g_TcpListener.Stop();
                }
            }

            g_ClientList.Clear();
       
            // Cleared so IsListening reports false and the next ListenForConnections has no old
            // listener to stop.
            g_TcpListener = null;
            g_CleanIdleThread = null;
            g_ListenThread = null;
        }
       /// <summary>
        /// Disconnect a client from the server
        /// </summary>
        /// <param name="ClientID">The ID of the client (zero based)</param>
        public void DisconnectClient(int ClientID)
        {
            // An unknown ID returns without any callback. Once a client is removed, repeated calls
            // for its ID find nothing, so a sequence of calls raises OnDisconnect once.
            SrvClient Client = null;

            bool ClientFound = false;

            for (int Count = 0; Count < g_ClientList.Count; Count++)
            {
                Client = ((SrvClient)g_ClientList[Count]);
                if (Client.ClientID == ClientID)
                {
                    ClientFound = true;
                    break;
                }
            }

            if (ClientFound == false)
                return;

            // OnDisconnect runs before the client is removed and its socket closed.
            g_OnDisconnectCallback(Client.ClientID, Client.RemoteEndPoint);
            g_ClientList.Remove(Client);
            Client.Disconnect();
                      
        }
        #endregion
        
        #region Send
        /// <summary>
        /// Send an array of bytes to a client
        /// </summary>
        /// <param name="ClientID">The ID of the client (zero based)</param>
        /// <param name="pData"> The array of bytes to send to the client</param>
        public void SendBytes(int ClientID, byte[] pData)
        {
            SrvClient Client = GetSrvClient(ClientID);
            if (Client == null)
            {
                // The bad ID goes in ExtraInformation; the callback's ClientID is -1.
                stErrorDetail Error = new stErrorDetail();
                Error.Details = enErrorDetails.NotValidClientID;
                Error.ExtraInformation = "ClientID passed was: " + ClientID;
                g_OnErrorCallback(-1, Error);
                return;
            }

            // Before the handshake completes, data goes out unencrypted; after it, the client's
            // symmetric engine encrypts it.
            if (g_UseEncryption == true && Client.ClientIsSetup == true)
                pData = Client.Crypt.Encrypt(ref pData);
           
            Client.SendBytes(pData);
        }

        /// <summary>
        /// Send a string to a client
        /// </summary>
        /// <param name="ClientID">The ID of the client (zero based)</param>
        /// <param name="TheString"> The string to send to the client</param>
        public void SendString(int ClientID, string TheString)
        {
            SrvClient Client = GetSrvClient(ClientID);
            if (Client == null)
            {
                stErrorDetail Error = new stErrorDetail();
                Error.Details = enErrorDetails.NotValidClientID;
                Error.ExtraInformation = "ClientID passed was: " + ClientID;
                g_OnErrorCallback(-1, Error);
                return;
            }

            byte[] Buffer;

            // Both ends must agree on the encoding. ASCII turns characters it cannot represent
            // into '?'.
            if (g_UseUTF8Strings == true)
                Buffer = System.Text.Encoding.UTF8.GetBytes(TheString);
            else
                Buffer = System.Text.Encoding.ASCII.GetBytes(TheString);
                        
            if (g_UseEncryption == true && Client.ClientIsSetup == true)
                Buffer = Client.Crypt.Encrypt(ref Buffer);

            Client.SendBytes(Buffer);
        }
        #endregion

        /// <summary>
        /// Returns true if the server is listening for clients
        /// </summary>
        public bool IsListening
        {
            get
            {
                // Listening needs both a live accept thread and a bound socket.
                return g_ListenThread != null && g_ListenThread.IsAlive && g_TcpListener != null && g_TcpListener.Server.IsBound;
            }
        }

        /// <summary>
        /// Set to true to enable UTF8 strings to be transfers, the default value is false
        /// </summary>
        public bool UseUTF8Strings
        {
            get { return g_UseUTF8Strings; }
            set { g_UseUTF8Strings = value;}
        }

        /// <summary>
        /// How often in seconds the server should check for idle connections (default 15s)
        /// </summary>
        public int MaxIdleTime
        {
            // The same value sets the check interval and the idle limit. With 15, an idle client
            // goes after between 15 and about 30 seconds.
            get { return g_IdleCleanWaitTime; }
            set { g_IdleCleanWaitTime = value;}
        }

        /// <summary>
        ///  How long the server will wait in miliseconds, before beliving that there
        /// was a failed connection
        /// </summary>
        public int MaxWaitTime
        {
            // Converted to MaxWaitTime / 10 polls of 10 ms each time a message body is read.
            get { return g_MaxWaitTime; }
            set { g_MaxWaitTime = value; }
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
        void CleanIdleConnections()
        {
            bool ClientsDeleted;
            while (true)
            {
                ClientsDeleted = false;

                // With no clients the thread sleeps an extra interval before the normal one.
                if (g_ClientList.Count == 0)
                {
                    Thread.Sleep(g_IdleCleanWaitTime * 1000);
                }

                //We need to copy tho list, cause we can't alter the collection we are currently enumerating
                SrvClient[] TempList;
                // Sizing and copying happen under SyncRoot, so a concurrent Add or Remove cannot
                // change the count between the two steps.
                lock (g_ClientList.SyncRoot)
                {
                    TempList = new SrvClient[g_ClientList.Count];
                    g_ClientList.CopyTo(TempList);
                }
                

                foreach (SrvClient Client in TempList)
                {
                    System.TimeSpan TheTime = DateTime.Now - Client.LastWorkTime;

                    // Removed when the socket is closed or the time since last activity reaches
                    // the limit. With a limit of 15, a client last active 15.0 s ago goes.
                    if (Client.IsConnected == false || TheTime.TotalSeconds >= g_IdleCleanWaitTime)
                    {
                        stErrorDetail Error = new stErrorDetail();
                        Error.ExtraInformation = g_NoExtraInfo;
                        if(Client.IsConnected == false)
                            Error.Details = enErrorDetails.ConnectionClosed;
                        else
                            Error.Details = enErrorDetails.ClientIdleToLong;
                        
                        // OnError is raised before OnDisconnect for the same client.
                        g_OnErrorCallback(Client.ClientID, Error);

                        g_OnDisconnectCallback(Client.ClientID, Client.RemoteEndPoint);
                        g_ClientList.Remove(Client);
                        Client.Disconnect();
                   
                        ClientsDeleted = true;
                    }
                }

                if (ClientsDeleted)
                    GC.Collect();


                Thread.Sleep(g_IdleCleanWaitTime * 1000);
            }
        }

        void ListenForNewClients()
        {
            while (true)
            {
                // Blocks until a client connects; the loop ends only when the thread is aborted.
                TcpClient NewClient = g_TcpListener.AcceptTcpClient();
                NetworkStream DataStream = NewClient.GetStream();

                // The client's reader thread starts inside this constructor, before the client is
                // added to the list.
                SrvClient Client = new SrvClient(NewClient, DataStream, g_LastClientId);
                g_LastClientId++;

                g_ClientList.Add(Client);

                // This greeting is sent before the handshake, so it goes out unencrypted. With
                // encryption it carries the server's public key.
                if (g_UseEncryption == true)
                    SendString(Client.ClientID, "Encrypted:" + g_CryptService.KeyLocalPublic);
                else
                    SendString(Client.ClientID, "NoEncryption");
                
            }
        }

        /// <summary>
        /// Returns null for an unknown ID.
        /// </summary>
        SrvClient GetSrvClient(int ClientID)
        {
            lock (g_ClientList.SyncRoot)
            {
                foreach (SrvClient Client in g_ClientList)
                {
                    if (Client.ClientID == ClientID)
                    return Client;
                }
            }

            return null;
        }

        #endregion

       /// <summary>
       /// Runs on the client's reader thread. The first message must be "ok:" plus a key, encrypted
       /// with the server's key pair. "ok:abc" gives the key "abc", and only then is OnConnect
       /// raised.
       /// </summary>
       internal static void RecivedData(SrvClient pClient, ref byte[] DataBuff)
        {
            // Every received message restarts the client's idle time.
            pClient.LastWorkTime = DateTime.Now;

            if (pClient.ClientIsSetup == false)
            {
                DataBuff = g_DTServerInstance.g_CryptService.Decrypt(ref DataBuff);
                string ClientData = System.Text.Encoding.ASCII.GetString(DataBuff);

                if (ClientData.StartsWith("ok:") == true)
                {
                    ClientData = ClientData.Remove(0, 3);
                    pClient.Crypt = new DataTransfer.Crypt.SymEncryptionEngine(ClientData);
                    pClient.ClientIsSetup = true;
                    // This setting is server-wide, so it affects every client.
                    g_DTServerInstance.g_UseEncryption = true;

                    g_DTServerInstance.g_OnConnectCallback(pClient.ClientID, pClient.RemoteEndPoint);
                    return;
                }

                // Any other first message is a MessageError and ends the connection.
                stErrorDetail Error = new stErrorDetail();
                Error.Details = enErrorDetails.MessageError;
                Error.ExtraInformation = g_NoExtraInfo;
                g_DTServerInstance.g_OnErrorCallback(pClient.ClientID, Error);
                
                DTServer.DisconnectClient(pClient);
                return;
            }

            // After the handshake, each message is decrypted with that client's own symmetric
            // engine.
            if (g_DTServerInstance.g_UseEncryption == true)
                    DataBuff = pClient.Crypt.Decrypt(DataBuff);

            g_DTServerInstance.g_DataRecivedCallback(pClient.ClientID, DataBuff);

        }

       internal static void DisconnectClient(SrvClient pClient)
       {
           g_DTServerInstance.DisconnectClient(pClient.ClientID);
       }

       internal static void CallSrvError(int ClientID, stErrorDetail TheError)
       {
           g_DTServerInstance.g_OnErrorCallback(ClientID, TheError);
       }
    }
}
