/*
 * Serves one accepted TCP connection. A thread started in the constructor reads length-prefixed
 * messages and passes each complete one to DTServer.RecivedData, and SendBytes writes messages in
 * the same framing: the payload length as ASCII decimal digits, a '!', then that many payload
 * bytes. GetDataFromBuffer fills the shared g_ConstBuffer and records the count in g_BytesRec,
 * which WaitForData reads straight after each call. When a read fails, a header is bad or the
 * stream closes, the server is asked to disconnect this client and the thread ends. Reads and
 * sends both refresh LastWorkTime, which the server's idle cleanup checks.
 */
using System;
using System.Net.Sockets;
using System.Threading;

namespace DataTransfer.Server
{
    class SrvClient
    {
        TcpClient g_Client;
        NetworkStream g_NetworkStream;
        Thread g_ListenForData;
        /// <summary>
        /// Replaced by DTServer.RecivedData with an engine built from the key the client sends in
        /// its handshake; until then the server's own key decrypts incoming data.
        /// </summary>
        Crypt.SymEncryptionEngine g_SymCrypt;
        /// <summary>
        /// Refreshed on every read and every send; the server's idle cleanup disconnects the client
        /// once this is at least MaxIdleTime seconds old.
        /// </summary>
        DateTime g_LastWorkTime;

        /// <summary>
        /// False until the client answers the handshake with "ok:" and its key; while false, the
        /// server sends data unencrypted and decrypts incoming data with its own key.
        /// </summary>
        bool g_ClientIsSetup;

        int g_ClientID;
        string g_RemoteEndpoint;

        /// <summary>
        /// Collects one message's payload across several reads. It grows as needed up to the
        /// announced size and is passed by reference to RecivedData, which may replace it.
        /// </summary>
        byte[] g_TempBuffer;
        /// <summary>
        /// Reused as the target of every socket read and sized to the socket's receive buffer;
        /// every read request is capped at its length.
        /// </summary>
        byte[] g_ConstBuffer;

        /// <summary>
        /// Byte count of the most recent read, set by GetDataFromBuffer and used by WaitForData
        /// straight after each call.
        /// </summary>
        int g_BytesRec;

        #region methods

        #region Constructor
        public SrvClient(TcpClient pClient, NetworkStream pStream, int ClientID)
        {
            g_ConstBuffer = new byte[pClient.Client.ReceiveBufferSize];
            g_Client = pClient;
            g_NetworkStream = pStream;
            g_ClientIsSetup = false;
            g_ClientID = ClientID;

            // Captured once, so the endpoint text is still available for the disconnect callback
            // after the socket is closed.
            g_RemoteEndpoint = g_Client.Client.RemoteEndPoint.ToString();

            g_ListenForData = new Thread(WaitForData);
            g_ListenForData.Name = "Wait for data: " + g_Client.Client.RemoteEndPoint.ToString();
            g_ListenForData.Start();

            g_SymCrypt = new Crypt.SymEncryptionEngine(80);

            g_LastWorkTime = DateTime.Now;
        }
        #endregion

        #region Disconnect
        public void Disconnect()
        {
            // Closed also when the remote side has already gone, so the socket is released.
            g_NetworkStream.Close();
            g_Client.Close();
        }
        #endregion


        #region Get Set
        public Crypt.SymEncryptionEngine Crypt
        {
            get { return g_SymCrypt; }
            set { g_SymCrypt = value; }
        }

        public int ClientID
        {
            get { return g_ClientID; }
        }

        public DateTime LastWorkTime
        {
            get { return g_LastWorkTime; }

            set { g_LastWorkTime = value ; }
        }

        public bool IsConnected
        {
            get
            {
                // A missing socket counts as disconnected. Socket.Connected reflects only the last
                // I/O operation, so a peer that dropped silently still shows as connected until a
                // read or write fails.
                if (g_Client.Client == null) return (false);
                return g_Client.Client.Connected;
                
            }
        }

        public string RemoteEndPoint
        {
            get { return this.g_RemoteEndpoint; }
        }
        public bool ClientIsSetup
        {
            get { return g_ClientIsSetup; }

            set { g_ClientIsSetup = value; }
        }
        #endregion

        #region Send
        /// <summary>
        /// Frames the payload as its length in ASCII digits, then '!', then the bytes: a 5-byte
        /// payload goes out as '5', '!' and the five bytes, which is the format WaitForData parses.
        /// Refreshing the work time makes sends count as activity for idle cleanup.
        /// </summary>
        public void SendBytes(byte[] pData)
        {
            g_LastWorkTime = DateTime.Now;

            System.Text.Encoding asci = System.Text.Encoding.ASCII;

            int MsgSize = pData.Length;
            byte[] MsgBuffer = asci.GetBytes(MsgSize.ToString() + "!");

            g_NetworkStream.Write(MsgBuffer, 0, MsgBuffer.Length);
            g_NetworkStream.Write(pData, 0, pData.Length);
        }
        #endregion

        #endregion

        #region Wait For Client Methodes
        /// <summary>
        /// Handles one message per pass: it reads the header up to '!', parses the size, then reads
        /// that many bytes in chunks of at most g_ConstBuffer.Length and delivers them. Every early
        /// return first asks the server to disconnect this client.
        /// </summary>
        void WaitForData()
        {
            while (true)
            {
                // Two bytes is the shortest possible header: one digit and '!'.
                if (GetDataFromBuffer(2) == false)
                {
                    DTServer.DisconnectClient(this);
                    return;
                }

                // The scan runs before each new byte is appended, so '!' must be within the first
                // nine bytes, which allows at most eight digits. With '!' at index 9, pCount
                // reaches 10 and the loop ends before that byte is scanned, so the header is
                // rejected.
                byte[] MsgSizeBuffer = new byte[10];
                MsgSizeBuffer[0] = g_ConstBuffer[0];
                MsgSizeBuffer[1] = g_ConstBuffer[1];

                // The first read can return a single byte.
                int pCount = g_BytesRec;
             
                //get command data
                bool FoundSizeEnd;
                int Count;
                do
                {
                    FoundSizeEnd = false;
                    // After the first read, bytes are added one at a time, so a '!' that is found
                    // is the last byte read and the digits are the pCount - 1 bytes before it.
                    for (Count = 0; Count < pCount; Count++)
                    {
                        if (MsgSizeBuffer[Count] == '!')
                        {
                            FoundSizeEnd = true;
                            break;
                        }
                    }
                    if (FoundSizeEnd) break;
                    
                    
                    if (!GetDataFromBuffer(1))
                    {
                        DTServer.DisconnectClient(this);
                        return;
                    }

                    MsgSizeBuffer[pCount] = g_ConstBuffer[0];

                    pCount++;

                } while (pCount != MsgSizeBuffer.Length);

                // pCount equals ten only when no '!' was found, so a header that is too long or
                // has no terminator ends the connection.
                if (pCount == MsgSizeBuffer.Length)
                {
                    DTServer.stErrorDetail e;
                    e = new DTServer.stErrorDetail();
                    e.Details = DTServer.enErrorDetails.MessageError;
                    e.ExtraInformation = DTServer.g_NoExtraInfo;
                    DTServer.CallSrvError(ClientID, e);

                    DTServer.DisconnectClient(this);
                    return;
                }

                //get the message size send
                int MessageSize = 0;
                // Sets the number of 10 ms polls between chunks. With the default MaxWaitTime of
                // 500 this is 50, and the poll loop below runs up to 51 times, about half a
                // second.
                int MillSecWaitTotal = (DTServer.g_DTServerInstance.MaxWaitTime / 10);
                int WaitCount = 0;

                // pCount - 1 leaves out the '!': for the header "123!" pCount is 4 and the text
                // parsed is "123".
                MessageSize = GetIntFromString(ref MsgSizeBuffer, (pCount - 1));
                if (MessageSize == -1)
                {
                    DTServer.DisconnectClient(this);
                    return;
                }
                // The bytes read so far were the size; none of the message has been read yet.
                g_BytesRec = 0;

                // Starts no larger than one read buffer, so a large announced size does not
                // allocate the whole payload before any of it arrives.
                g_TempBuffer = new byte[Math.Min(MessageSize, g_ConstBuffer.Length)];
               
                // g_BytesRec was just set to zero, so this branch is skipped only when MessageSize
                // is 0.
                if (g_BytesRec != MessageSize)
                {
                    //Read the rest of the data
                    while (g_NetworkStream.DataAvailable || WaitCount != MessageSize)
                    {
                        // Requests only the bytes still missing, so the read cannot take in the
                        // next message's header.
                        if ((MessageSize - WaitCount) < g_ConstBuffer.Length)
                        {
                            if (!GetDataFromBuffer((MessageSize - WaitCount)))
                            {
                                DTServer.DisconnectClient(this);
                                return;
                            }
                        }
                        else
                        {
                            if (!GetDataFromBuffer(g_ConstBuffer.Length))
                            {
                                DTServer.DisconnectClient(this);
                                return;
                            }
                        }
                        
                        if (WaitCount + g_BytesRec > g_TempBuffer.Length)
                        {
                            // Doubles the buffer but never beyond MessageSize. With an 8192-byte
                            // read buffer and a 20000-byte message, it grows from 8192 to 16384 on
                            // the second chunk and to 20000 on the third, which is 3616 bytes.
                            Array.Resize(ref g_TempBuffer, Math.Min(MessageSize, Math.Max(g_TempBuffer.Length * 2, WaitCount + g_BytesRec)));
                        }

                        Array.Copy(g_ConstBuffer, 0, g_TempBuffer, WaitCount, g_BytesRec);
                        WaitCount += g_BytesRec;

                        if (WaitCount == MessageSize) break;

                        // Waits up to about MaxWaitTime for more bytes before the next read, and
                        // stops waiting as soon as any are available.
                        for (int WaitLoop = 0; WaitLoop <= MillSecWaitTotal; WaitLoop++)
                        {
                            if (g_NetworkStream.DataAvailable == true)
                                break;

                            System.Threading.Thread.Sleep(10);
                        }

                    }
                }
                else
                {
                    // Only a zero-size message reaches this branch, so it builds an empty array
                    // and delivers that.
                    if (WaitCount == 0)
                    {
                        g_TempBuffer = new byte[g_BytesRec];
                        Array.Copy(g_ConstBuffer, g_TempBuffer, g_BytesRec);
                    }

                    DTServer.RecivedData(this, ref g_TempBuffer);
                    continue;
                }


                if (WaitCount != MessageSize)
                {
                   
                    DTServer.stErrorDetail Error = new DTServer.stErrorDetail();
                    Error.Details = DTServer.enErrorDetails.ClientToSlow;
                    Error.ExtraInformation = "Sent " + WaitCount + " of " + MessageSize;
                    DTServer.CallSrvError(ClientID, Error);

                    DTServer.DisconnectClient(this);
                    return;
                }

                DTServer.RecivedData(this, ref g_TempBuffer);

                // A new buffer is allocated at the start of each message. This step only releases
                // whatever RecivedData left here early when it is over 10000 bytes, so it is not
                // held while the thread waits for the next header.
                if (g_TempBuffer.Length > 10000)
                {
                    g_TempBuffer = new byte[0];
                    System.GC.Collect();
                }
            }
        }

        /// <summary>
        /// Parses the first Length header bytes as a decimal int. Convert.ToInt32 throws on empty
        /// or non-numeric text, and both that case and a negative value are reported as
        /// MessageError and returned as -1, which makes the caller disconnect.
        /// </summary>
        int GetIntFromString(ref byte[] NewMsgSizeBuffer, int Length)
        {
            int MessageSize;

            try
            {
                MessageSize = Convert.ToInt32(System.Text.Encoding.ASCII.GetString(NewMsgSizeBuffer, 0, Length));
            }
            catch
            {
                DTServer.stErrorDetail Error = new DTServer.stErrorDetail();
                Error.Details = DTServer.enErrorDetails.MessageError;
                Error.ExtraInformation = "Client did not send a proper message size";
                DTServer.CallSrvError(ClientID, Error);
                return -1;

            }

            if (MessageSize < 0)
            {
                DTServer.stErrorDetail Error = new DTServer.stErrorDetail();
                Error.Details = DTServer.enErrorDetails.MessageError;
                Error.ExtraInformation = "Client did not send a proper message size";
                DTServer.CallSrvError(ClientID, Error);
                return -1;
            }

            return MessageSize;
        }

        /// <summary>
        /// Reads up to MaxSize bytes into the start of g_ConstBuffer and stores the count in
        /// g_BytesRec; true means at least one byte arrived. A missing or unreadable stream, a
        /// failed read, or a zero-byte read (the peer closed the connection) returns false.
        /// </summary>
        bool GetDataFromBuffer(int MaxSize)
        {
            try
            {
                if (g_NetworkStream == null) return (false);
                if (!g_NetworkStream.CanRead) return (false);
                try
                {
                    g_BytesRec = g_NetworkStream.Read(g_ConstBuffer, 0, MaxSize);
                }
                catch (System.IO.IOException e) when (e.InnerException is SocketException)
                {
                    // Unwraps the socket error so the outer handler can tell an aborted connection
                    // from other failures; an exception thrown inside a catch clause is not caught
                    // by the sibling catch below.
                    throw e.InnerException;
                }
                catch
                {
                    return false;
                }

                g_LastWorkTime = DateTime.Now;

                if (g_BytesRec == 0) return (false);

                return (true);
            }
            catch(ThreadAbortException) 
            {
                // The runtime raises ThreadAbortException again when this block ends, so the
                // thread still stops.
                g_BytesRec = 0;
                return (false);
            }
            catch (SocketException e)
            {
                DTServer.stErrorDetail Error = new DTServer.stErrorDetail();

                if (e.SocketErrorCode == SocketError.ConnectionAborted)
                {
                    Error.ExtraInformation = DTServer.g_NoExtraInfo;
                    Error.Details = DTServer.enErrorDetails.ConnectionClosed;
                }
                else
                {
                    Error.ExtraInformation = e.Message;
                    Error.Details = DTServer.enErrorDetails.UnknownError;
                }
                DTServer.CallSrvError(ClientID, Error);
                // The client is disconnected here as well. When the caller then calls
                // DisconnectClient after getting false, the ID is no longer in the list, so that
                // call returns without a second disconnect callback.
                DTServer.g_DTServerInstance.DisconnectClient(this.ClientID);

                return false;
            }

        }
     
        #endregion
    }
}
