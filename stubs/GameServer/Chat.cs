// Stand-in for the game's chat server (not rebuilt): chat rooms over UDP, one room per port
// (option chatrooms=7773 or "7773,7774,.."; the game reads the ports from GameConfig
// MultiplayerServer). A player joins with its account id and name, its lines go to everyone in
// the room (itself too) with that id and name, everyone is told the number of players whenever
// it changes; a player silent for 10 s leaves. Kinds as in stubs/Plugins/NetPacket.cs: 20 join,
// 21 leave, 22 text, 23 count, 24 line, 25 keep-alive.
//
// For the other parts of Api (under lock (Api.Sync)): Api.ChatRooms, the rooms by port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace GameServer
{
    public static partial class Api
    {
        public class ChatMember
        {
            public uint PlayerId;
            public string Name = string.Empty;
            public DateTime LastSeen;
        }

        public class ChatRoom
        {
            public int Port;
            public readonly Dictionary<IPEndPoint, ChatMember> Members = new Dictionary<IPEndPoint, ChatMember>();
            public readonly List<string> Lines = new List<string>();
        }

        public static readonly Dictionary<int, ChatRoom> ChatRooms = new Dictionary<int, ChatRoom>();

        const double chatMemberTimeoutSec = 10;
        static readonly List<UdpService> chatServices = new List<UdpService>();

        static void Start_Chat()
        {
            string ports;
            if (!Options.TryGetValue("chatrooms", out ports))
            {
                ports = "7773";
            }
            lock (Sync)
            {
                ChatRooms.Clear();
            }
            foreach (string p in ports.Split(','))
            {
                int port;
                if (!int.TryParse(p.Trim(), out port))
                {
                    continue;
                }
                UdpService service = new UdpService("chat " + port, port, HandleChat, DropSilentChatMembers);
                lock (Sync)
                {
                    ChatRooms[service.Port] = new ChatRoom { Port = service.Port };
                }
                chatServices.Add(service);
            }
        }

        static void Stop_Chat()
        {
            foreach (UdpService s in chatServices)
            {
                s.Stop();
            }
            chatServices.Clear();
        }

        static void SendChatCount(UdpService service, ChatRoom room)
        {
            foreach (IPEndPoint ep in room.Members.Keys)
            {
                BinaryWriter w = UdpService.Begin(23);
                w.Write(room.Members.Count);
                service.Send(ep, w);
            }
        }

        static void DropSilentChatMembers(UdpService service)
        {
            ChatRoom room;
            if (!ChatRooms.TryGetValue(service.Port, out room))
            {
                return;
            }
            List<IPEndPoint> silent = new List<IPEndPoint>();
            foreach (KeyValuePair<IPEndPoint, ChatMember> m in room.Members)
            {
                if ((DateTime.UtcNow - m.Value.LastSeen).TotalSeconds > chatMemberTimeoutSec)
                {
                    silent.Add(m.Key);
                }
            }
            foreach (IPEndPoint ep in silent)
            {
                room.Members.Remove(ep);
            }
            if (silent.Count > 0)
            {
                SendChatCount(service, room);
            }
        }

        static void HandleChat(UdpService service, IPEndPoint from, BinaryReader r)
        {
            ChatRoom room;
            if (!ChatRooms.TryGetValue(service.Port, out room))
            {
                return;
            }
            byte kind = r.ReadByte();
            ChatMember member;
            room.Members.TryGetValue(from, out member);
            if (kind == 20)
            {
                if (member == null)
                {
                    member = new ChatMember();
                    room.Members[from] = member;
                }
                member.PlayerId = r.ReadUInt32();
                member.Name = r.ReadString();
                member.LastSeen = DateTime.UtcNow;
                SendChatCount(service, room);
            }
            else if (kind == 21 && member != null)
            {
                room.Members.Remove(from);
                SendChatCount(service, room);
            }
            else if (kind == 22 && member != null)
            {
                string text = r.ReadString();
                member.LastSeen = DateTime.UtcNow;
                room.Lines.Add(member.Name + ": " + text);
                foreach (IPEndPoint ep in room.Members.Keys)
                {
                    BinaryWriter w = UdpService.Begin(24);
                    w.Write(member.PlayerId);
                    w.Write(member.Name);
                    w.Write(text);
                    service.Send(ep, w);
                }
            }
            else if (kind == 25 && member != null)
            {
                member.LastSeen = DateTime.UtcNow;
            }
        }
    }
}
