// Stand-in for the stats server that takes published logs and bad logs, which these machines
// lack. It is not the real server: it speaks the program's protocol over the project's own
// DTServer, checks the least version and the accounts it was started with, reads published logs
// with the project's LogStorage, prints what it read and writes a plain page for each event, and
// writes the bad logs it gets to a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using AoCLogParser;
using DataTransfer.Server;

namespace StatsServer
{
    public class StatsServer
    {
        private DTServer gServer;
        private Dictionary<int, AoCConstants.eClientStatus> gClientStatus;
        private Dictionary<int, string> gClientEvent;
        // user name -> password and guild ("" for none)
        private Dictionary<string, string[]> gAccounts;
        private string gLeastVersion;
        private string gBadLogsFile;
        private string gEventsFolder;
        private string gEventsURL;

        public StatsServer(string LeastVersion, string BadLogsFile, string EventsFolder, string EventsURL)
        {
            gLeastVersion = LeastVersion;
            gBadLogsFile = BadLogsFile;
            gEventsFolder = EventsFolder;
            gEventsURL = EventsURL;
            gAccounts = new Dictionary<string, string[]>();
            gClientStatus = new Dictionary<int, AoCConstants.eClientStatus>();
            gClientEvent = new Dictionary<int, string>();
        }

        /// <summary>
        /// Account is "user:password:guild"; with no guild the account has no data base.
        /// </summary>
        public void AddAccount(string Account)
        {
            string[] Parts = Account.Split(':');
            gAccounts[Parts[0]] = new string[] { Parts[1], Parts.Length > 2 ? Parts[2] : "" };
        }

        public void Start(string IP, int Port)
        {
            gServer = new DTServer();
            gServer.UseUTF8Strings = true;
            gServer.CallBackOnConnect = OnConnect;
            gServer.CallBackOnDisconnect = OnDisconnect;
            gServer.CallBackOnError = OnError;
            gServer.CallbackDataRecived = OnData;
            gServer.ListenForConnections(IP, Port);
        }

        public void Stop()
        {
            gServer.CloseConnection();
        }

        private void OnConnect(int ClientID, string EndPoint)
        {
            Console.WriteLine("Client " + ClientID + " connected from " + EndPoint);
            lock (gClientStatus)
                gClientStatus[ClientID] = AoCConstants.eClientStatus.NewClient;
        }

        private void OnDisconnect(int ClientID, string EndPoint)
        {
            Console.WriteLine("Client " + ClientID + " disconnected");
            lock (gClientStatus)
                gClientStatus.Remove(ClientID);
        }

        private void OnError(int ClientID, DTServer.stErrorDetail TheError)
        {
            Console.WriteLine("Client " + ClientID + " error: " + TheError.Details + " " + TheError.ExtraInformation);
        }

        private void OnData(int ClientID, byte[] Data)
        {
            AoCConstants.eClientStatus Status;
            lock (gClientStatus)
                gClientStatus.TryGetValue(ClientID, out Status);

            switch (Status)
            {
                case AoCConstants.eClientStatus.NewClient:
                    Status = OnCommand(ClientID, Encoding.UTF8.GetString(Data));
                    break;
                case AoCConstants.eClientStatus.UserNameOk:
                    OnLogs(ClientID, Data);
                    Status = AoCConstants.eClientStatus.Disconnecting;
                    break;
                case AoCConstants.eClientStatus.SendingBadLogs:
                    OnBadLogs(ClientID, Data);
                    Status = AoCConstants.eClientStatus.Disconnecting;
                    break;
                default:
                    return;
            }

            lock (gClientStatus)
                gClientStatus[ClientID] = Status;
            if (Status == AoCConstants.eClientStatus.VersionOutDated)
                gServer.DisconnectClient(ClientID);
        }

        /// <summary>
        /// "version:version|user|password|event|guild only" or "BadLogs|version".
        /// </summary>
        private AoCConstants.eClientStatus OnCommand(int ClientID, string Command)
        {
            string[] Parts = Command.Split('|');
            bool IsBadLogs = Parts[0] == "BadLogs";
            string Version = IsBadLogs ? Parts[1] : Parts[0].Substring("version:".Length);
            Console.WriteLine("Client " + ClientID + " sent " + (IsBadLogs ? Command : Parts[0] + "|" + Parts[1] + "|…"));

            if (SolreRen.AutomaticUpdateChecker.Utils.IsNewerVersion(gLeastVersion, Version))
            {
                gServer.SendString(ClientID, "VersionOutDated");
                return AoCConstants.eClientStatus.VersionOutDated;
            }

            if (IsBadLogs)
            {
                gServer.SendString(ClientID, "SendBadLogs");
                return AoCConstants.eClientStatus.SendingBadLogs;
            }

            string[] Account;
            if (Parts.Length < 5 || !gAccounts.TryGetValue(Parts[1], out Account) || Account[0] != Parts[2])
            {
                gServer.SendString(ClientID, "UserNameBad");
                return AoCConstants.eClientStatus.NewClient;
            }
            if (Account[1].Length == 0)
            {
                gServer.SendString(ClientID, "UserNameOkNoDataBase");
                return AoCConstants.eClientStatus.NewClient;
            }

            lock (gClientEvent)
                gClientEvent[ClientID] = Parts[3] + (Parts[4] == "True" ? " (guild " + Account[1] + " only)" : "");
            gServer.SendString(ClientID, "UserNameOk");
            return AoCConstants.eClientStatus.UserNameOk;
        }

        private void OnLogs(int ClientID, byte[] Data)
        {
            string EventName;
            lock (gClientEvent)
                EventName = gClientEvent[ClientID];

            LogStorage Logs = new LogStorage();
            try
            {
                Logs.SetLogData(Data);
            }
            catch (Exception e)
            {
                Console.WriteLine("Client " + ClientID + " sent logs that could not be read: " + e.Message);
                gServer.SendString(ClientID, "DataProcessingFailed");
                return;
            }

            gServer.SendString(ClientID, "LogsGottenOK");
            Console.WriteLine("Event " + EventName + ": " + Logs.HumansList.Count + " humans, " + Logs.NPCList.Count + " NPCs, " +
                Logs.AbilityList.Count + " abilities, " + Logs.LogList.Count + " log lines, " + Logs.LogTotalsList.Count + " totals");

            // Damage done by each human, for the event's page.
            int[] Damage = new int[Logs.HumansList.Count];
            foreach (LogStorage.stSqlLogItem Item in Logs.LogList)
            {
                if (Item.AttackerType == LogStorage.eSqlEntityType.Human &&
                    (Item.ActionType == AoCConstants.eActionType.Damage || Item.ActionType == AoCConstants.eActionType.WhiteDamage ||
                     Item.ActionType == AoCConstants.eActionType.OffHandDamage || Item.ActionType == AoCConstants.eActionType.Debuff))
                    Damage[Item.AttackerIndex] += Item.ActionValue;
            }

            StringBuilder Page = new StringBuilder("<html><body><h1>" + System.Net.WebUtility.HtmlEncode(EventName) + "</h1><table>");
            for (int i = 0; i < Logs.HumansList.Count; i++)
            {
                Console.WriteLine("  " + Logs.HumansList[i].Name + " (" + Logs.HumansList[i].Class + "): " + Damage[i] + " damage");
                Page.Append("<tr><td>" + System.Net.WebUtility.HtmlEncode(Logs.HumansList[i].Name) + "</td><td>" + Logs.HumansList[i].Class + "</td><td>" + Damage[i] + "</td></tr>");
            }
            Page.Append("</table></body></html>");

            string FileName = Uri.EscapeDataString(EventName) + ".html";
            Directory.CreateDirectory(gEventsFolder);
            File.WriteAllText(Path.Combine(gEventsFolder, FileName), Page.ToString());
            gServer.SendString(ClientID, "DataProcessed|" + gEventsURL + Uri.EscapeDataString(FileName));
        }

        private void OnBadLogs(int ClientID, byte[] Data)
        {
            byte[] Lines = Aced.Compression.AcedInflator.Instance.Decompress(Data, 0, 0, 0);
            File.AppendAllText(gBadLogsFile, Encoding.UTF8.GetString(Lines));
            Console.WriteLine("Client " + ClientID + " sent " + Lines.Length + " bytes of bad logs, written to " + gBadLogsFile);
            gServer.SendString(ClientID, "BadLogsOk");
        }

        /// <summary>
        /// StatsServer [--port 4800] [--least-version 1.0.0.0] [--account user:password:guild]...
        /// [--bad-logs file] [--events folder] [--events-url url]
        /// </summary>
        static void Main(string[] args)
        {
            Dictionary<string, string> Options = new Dictionary<string, string>();
            List<string> Accounts = new List<string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--account")
                    Accounts.Add(args[i + 1]);
                else
                    Options[args[i]] = args[i + 1];
            }

            string Value;
            StatsServer Server = new StatsServer(
                Options.TryGetValue("--least-version", out Value) ? Value : "1.0.0.0",
                Options.TryGetValue("--bad-logs", out Value) ? Value : "BadLogs.txt",
                Options.TryGetValue("--events", out Value) ? Value : "events",
                Options.TryGetValue("--events-url", out Value) ? Value : "http://127.0.0.1:8000/events/");
            foreach (string Account in Accounts)
                Server.AddAccount(Account);

            int Port = Options.TryGetValue("--port", out Value) ? int.Parse(Value) : 4800;
            Server.Start("127.0.0.1", Port);
            Console.WriteLine("Stats server stand-in listening on 127.0.0.1:" + Port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
