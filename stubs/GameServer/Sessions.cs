// Stand-in for the game's multiplayer master server (not rebuilt): the list of open game sessions
// (UDP, option sessions=7772) and the two address-reply hosts that tell a game its address as seen
// from the server (options reply=7770, reply2=7771). A session's host registers it every few
// seconds (id, game, protocol version, players, open, published texts); games ask for the open
// sessions of their game and version; a session not refreshed for 10 s is dropped. Kinds as in
// stubs/Plugins/NetPacket.cs: 1 register, 2 registered, 3 unregister, 4 list request, 5 list,
// 10 who-am-I, 11 you-are.
//
// For the other parts of Api (under lock (Api.Sync)): Api.MasterSessions, the listed sessions by id;
// Api.SessionsPort, ReplyPort, Reply2Port: where they listen (options 0 pick free ports).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace GameServer
{
    public static partial class Api
    {
        public class MasterSession
        {
            public int Id;
            public string GameId = string.Empty;
            public short Version;
            public IPEndPoint Host;
            public int Players;
            public int MaxPlayers;
            public bool Open;
            public string[] Params = new string[0];
            public DateTime LastSeen;
        }

        public static readonly SortedDictionary<int, MasterSession> MasterSessions = new SortedDictionary<int, MasterSession>();

        const double masterSessionTimeoutSec = 10;
        static int nextMasterSessionId;
        static UdpService masterService;
        static UdpService replyService;
        static UdpService reply2Service;

        /// <summary>The ports the master list and the two address-reply hosts listen on (0 while stopped).</summary>
        public static int SessionsPort { get { return masterService != null ? masterService.Port : 0; } }
        public static int ReplyPort { get { return replyService != null ? replyService.Port : 0; } }
        public static int Reply2Port { get { return reply2Service != null ? reply2Service.Port : 0; } }

        static void Start_MasterSessions()
        {
            lock (Sync)
            {
                MasterSessions.Clear();
                nextMasterSessionId = 1;
            }
            masterService = new UdpService("sessions", Option("sessions", 7772), HandleMaster, DropSilentSessions);
            replyService = new UdpService("reply", Option("reply", 7770), HandleReply, null);
            reply2Service = new UdpService("reply2", Option("reply2", 7771), HandleReply, null);
        }

        static void Stop_MasterSessions()
        {
            foreach (UdpService s in new UdpService[] { masterService, replyService, reply2Service })
            {
                if (s != null)
                {
                    s.Stop();
                }
            }
            masterService = replyService = reply2Service = null;
        }

        static void HandleReply(UdpService service, IPEndPoint from, BinaryReader r)
        {
            if (r.ReadByte() != 10)
            {
                return;
            }
            BinaryWriter w = UdpService.Begin(11);
            w.Write(from.Address.ToString());
            w.Write(from.Port);
            service.Send(from, w);
        }

        static void DropSilentSessions(UdpService service)
        {
            List<int> silent = new List<int>();
            foreach (MasterSession s in MasterSessions.Values)
            {
                if ((DateTime.UtcNow - s.LastSeen).TotalSeconds > masterSessionTimeoutSec)
                {
                    silent.Add(s.Id);
                }
            }
            foreach (int id in silent)
            {
                MasterSessions.Remove(id);
            }
        }

        static void HandleMaster(UdpService service, IPEndPoint from, BinaryReader r)
        {
            byte kind = r.ReadByte();
            if (kind == 1)
            {
                // Register or refresh; a known id from another address is the same session under
                // a new host (host migration).
                int id = r.ReadInt32();
                MasterSession s;
                if (id <= 0 || !MasterSessions.TryGetValue(id, out s))
                {
                    if (id <= 0)
                    {
                        id = nextMasterSessionId++;
                    }
                    else
                    {
                        nextMasterSessionId = Math.Max(nextMasterSessionId, id + 1);
                    }
                    s = new MasterSession { Id = id };
                    MasterSessions[id] = s;
                }
                s.GameId = r.ReadString();
                s.Version = r.ReadInt16();
                s.Players = r.ReadInt32();
                s.MaxPlayers = r.ReadInt32();
                s.Open = r.ReadBoolean();
                s.Params = ReadStrings(r);
                s.Host = from;
                s.LastSeen = DateTime.UtcNow;
                BinaryWriter w = UdpService.Begin(2);
                w.Write(id);
                service.Send(from, w);
            }
            else if (kind == 3)
            {
                int id = r.ReadInt32();
                MasterSession s;
                if (MasterSessions.TryGetValue(id, out s) && s.Host.Equals(from))
                {
                    MasterSessions.Remove(id);
                }
            }
            else if (kind == 4)
            {
                string gameId = r.ReadString();
                short version = r.ReadInt16();
                int maxCount = r.ReadInt32();
                List<MasterSession> found = new List<MasterSession>();
                foreach (MasterSession s in MasterSessions.Values)
                {
                    if (found.Count >= maxCount)
                    {
                        break;
                    }
                    if (s.Open && s.GameId == gameId && s.Version == version && !s.Host.Equals(from)
                        && (DateTime.UtcNow - s.LastSeen).TotalSeconds <= masterSessionTimeoutSec)
                    {
                        found.Add(s);
                    }
                }
                BinaryWriter w = UdpService.Begin(5);
                w.Write(found.Count);
                foreach (MasterSession s in found)
                {
                    w.Write(s.Id);
                    w.Write(s.Host.Address.ToString());
                    w.Write(s.Host.Port);
                    w.Write(s.Players);
                    w.Write(s.MaxPlayers);
                    WriteStrings(w, s.Params);
                }
                service.Send(from, w);
            }
        }
    }
}
