// Part of the EvvoVo networking library's stand-in (the library is not available here): the
// datagram kinds and their encoding. A datagram is one kind byte and then its fields, written with
// BinaryWriter (strings length-prefixed UTF-8). The server stand-in (stubs/GameServer) reads and
// writes the same kinds for the master list, the address reply and the chat rooms.
using System.IO;

namespace EvvoVo
{
	internal static class NetPacket
	{
		// Master list (sessions host).
		public const byte MasterRegister = 1;      // sessionId (0 = new), gameID, version, players, maxPlayers, open, params[]
		public const byte MasterRegistered = 2;    // sessionId
		public const byte MasterUnregister = 3;    // sessionId
		public const byte MasterListRequest = 4;   // gameID, version, maxCount
		public const byte MasterList = 5;          // count, then per session: sessionId, ip, port, players, maxPlayers, params[]
		// Address reply hosts.
		public const byte WhoAmI = 10;
		public const byte YouAre = 11;             // ip, port
		// Chat rooms (one room per port of the chat host).
		public const byte ChatJoin = 20;           // playerId, name
		public const byte ChatLeave = 21;
		public const byte ChatText = 22;           // text
		public const byte ChatCount = 23;          // players in the room
		public const byte ChatLine = 24;           // playerId, name, text
		public const byte ChatKeepAlive = 25;
		// Between the players of a session.
		public const byte JoinRequest = 40;        // sessionId, gameID, version
		public const byte JoinAccept = 41;         // sessionId, yourNum, maxPlayers, members
		public const byte JoinRefuse = 42;         // sessionId, reason
		public const byte Members = 43;            // sessionId, members (host first)
		public const byte Leave = 44;              // sessionId, num
		public const byte Ping = 45;               // sessionId, fromNum, stamp
		public const byte Pong = 46;               // sessionId, fromNum, stamp, responder's session clock
		public const byte Message = 47;            // sessionId, fromNum, msgId, args[]

		public static BinaryWriter Begin(byte kind)
		{
			var w = new BinaryWriter(new MemoryStream());
			w.Write(kind);
			return w;
		}

		public static byte[] End(BinaryWriter w)
		{
			w.Flush();
			return ((MemoryStream)w.BaseStream).ToArray();
		}

		public static void WriteStrings(BinaryWriter w, string[] values)
		{
			w.Write(values == null ? 0 : values.Length);
			if (values != null) foreach (string v in values) w.Write(v ?? string.Empty);
		}

		public static string[] ReadStrings(BinaryReader r)
		{
			int n = r.ReadInt32();
			if (n < 0 || n > 4096) throw new InvalidDataException("bad string count");
			var values = new string[n];
			for (int i = 0; i < n; i++) values[i] = r.ReadString();
			return values;
		}
	}
}
