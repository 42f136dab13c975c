// Stand-in for the EvvoVo networking library's ZENMERONet (the library is not available here): the
// network object of a game. It owns one loopback UDP socket (NetUdpSocket_Generic) and, on the
// main thread in its Update, handles what came in: the master's session list, the address reply,
// the chat rooms of the chat server and the game session (NetSession).
//
// Public API of the stand-in library (namespace EvvoVo, assembly Plugins):
// - Setup, in this order: MultiplayerConfig.StartupIninitialize() (NetConfig.Initialize + logging),
//   MultiplayerConfig.SetupEvvoVoConfig() (game id, version, server addresses from GameConfig),
//   EvvoVoInitialize.Initialize() (NetThread_Generic/NetUdpSocket_Generic.Initialize), then
//   `new GameObject("ZENMERONet").AddComponent<ZENMERONet>()` once: Awake sets ZENMERONet.Instance and
//   keeps the object across scenes (DontDestroyOnLoad); destroying it closes everything. A second
//   ZENMERONet (e.g. a test's second player) works alike on its own socket; Instance stays the first.
// - Chat: ConnectToChatRoom(port, playerId, name, countCb(port, players), lineCb(port, playerId,
//   name, text)) (own lines come back too), SendTextToChatRoom(port, text), DisconnectFromChat(port).
// - Master list: RequestHostsFromMaster(maxCount, cb(List<NetHostInfo>)): open sessions of the same
//   NetConfig.gameID and gameProtocolVersion; null when the master did not answer within 3 s.
//   NetHostInfo: localUID (the session's id), customParams (string[] the host published),
//   address, port, playersCount, maxPlayers.
// - Sessions (one at a time): CreateSession(maxPlayers, customParams) (this game hosts it; listed on
//   the master while open and not full), JoinSession(NetHostInfo), GetSession(), LeaveSession().
//   NetSession: state (Connecting, Connected, Failed, Closed), failReason (Refuse*/FailedNoAnswer),
//   sessionId, localPlayerNum, hostPlayerNum (players are numbered from 1), maxPlayers,
//   customParams; IsHost(), IsConnected(), GetPlayerNums(), GetPlayerRTT(num) (ms, 0 unknown/self),
//   GetNetworkTimeMs() (the host's clock, shared), UpdateCustomParams(index, text) (re-published at once), SetOpen(bool) (host:
//   listed/joinable or not), Send(to or -1 for all, msgId, params string[] texts) (to -1 or to itself
//   also reaches the sender, in the next Update), RemovePlayer(num) (host). Callbacks (fields, main
//   thread): onConnected(), onFailed(reason), onPlayerJoined(num), onPlayerLeft(num),
//   onHostChanged(newHostNum) (host migration: the lowest remaining number takes over and keeps the
//   session on the master), onMessage(fromNum, msgId, texts), onClosed() (removed by the host).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using UnityEngine;

namespace EvvoVo
{
	public class ZENMERONet : MonoBehaviour
	{
		public static ZENMERONet Instance;

		class ChatRoom
		{
			public int port;
			public IPEndPoint endPoint;
			public uint playerId;
			public string playerName;
			public bool joined;
			public long lastSent;
			public Action<int, int> playersCountCallback;
			public Action<int, uint, string, string> chatCallback;
		}

		const long masterListTimeoutMs = 3000;
		const long chatJoinRetryMs = 1000;
		const long chatKeepAliveMs = 2000;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

		internal NetUdpSocket_Generic socket;
		readonly Dictionary<int, ChatRoom> chatRooms = new Dictionary<int, ChatRoom>();
		NetSession session;
		// Sessions this game left: a late reply of the master about one of them is not about the next.
		internal readonly List<int> leftSessionIds = new List<int>();
		Action<List<NetHostInfo>> hostsCallback;
		long hostsRequestTime;
		long whoAmITime;
		bool whoAmISecond;

		/// <summary>This game's address as the reply server saw it ("ip:port"), empty until it answered.</summary>
		public string publicAddress = string.Empty;

		internal static long Now() { return clock.ElapsedMilliseconds; }

		public virtual void Awake()
		{
			// The first one is the game's; another one (a test's second player) works the same on
			// its own socket.
			if (!Instance) Instance = this;
			DontDestroyOnLoad(gameObject);
			socket = NetUdpSocket_Generic.Open();
			NetLog.Internal("network open on 127.0.0.1:" + socket.localPort);
			AskAddress(NetConfig.masterIPReplyHost, NetConfig.masterIPReplyPort);
		}

		public virtual void OnDestroy()
		{
			LeaveSession();
			foreach (int port in new List<int>(chatRooms.Keys)) DisconnectFromChat(port);
			if (socket != null) socket.Close();
			socket = null;
			if (Instance == this) Instance = null;
		}

		public virtual void OnApplicationQuit()
		{
			LeaveSession();
			foreach (int port in new List<int>(chatRooms.Keys)) DisconnectFromChat(port);
		}

		void AskAddress(string host, int port)
		{
			whoAmITime = Now();
			socket.Send(NetAddress.ToEndPoint(host, port), NetPacket.End(NetPacket.Begin(NetPacket.WhoAmI)));
		}

		// ---- chat ----

		/// <summary>
		/// Enters the chat room on that port of the chat host. countCallback(port, players) follows
		/// the number of players in the room, chatCallback(port, playerId, name, text) gets every
		/// line said there (own lines too).
		/// </summary>
		public virtual void ConnectToChatRoom(int port, uint playerId, string playerName, Action<int, int> countCallback, Action<int, uint, string, string> chatCallback)
		{
			IPEndPoint ep = NetAddress.ToEndPoint(NetConfig.chatHost, port);
			if (ep == null)
			{
				NetLog.Error("no chat room at " + NetConfig.chatHost + ":" + port);
				return;
			}
			if (chatRooms.ContainsKey(port)) DisconnectFromChat(port);
			var room = new ChatRoom { port = port, endPoint = ep, playerId = playerId, playerName = playerName ?? string.Empty, playersCountCallback = countCallback, chatCallback = chatCallback };
			chatRooms[port] = room;
			SendChatJoin(room);
		}

		public virtual void DisconnectFromChat(int port)
		{
			ChatRoom room;
			if (!chatRooms.TryGetValue(port, out room)) return;
			chatRooms.Remove(port);
			socket.Send(room.endPoint, NetPacket.End(NetPacket.Begin(NetPacket.ChatLeave)));
		}

		public virtual void SendTextToChatRoom(int port, string text)
		{
			ChatRoom room;
			if (string.IsNullOrEmpty(text) || !chatRooms.TryGetValue(port, out room)) return;
			BinaryWriter w = NetPacket.Begin(NetPacket.ChatText);
			w.Write(text);
			socket.Send(room.endPoint, NetPacket.End(w));
			room.lastSent = Now();
		}

		void SendChatJoin(ChatRoom room)
		{
			BinaryWriter w = NetPacket.Begin(NetPacket.ChatJoin);
			w.Write(room.playerId);
			w.Write(room.playerName);
			socket.Send(room.endPoint, NetPacket.End(w));
			room.lastSent = Now();
		}

		// ---- master list and sessions ----

		/// <summary>
		/// Asks the master for up to maxCount open sessions of this game and version; the callback
		/// gets them (none: an empty list), or null when the master did not answer in 3 s. A new
		/// request replaces one still waiting.
		/// </summary>
		public virtual void RequestHostsFromMaster(int maxCount, Action<List<NetHostInfo>> callback)
		{
			IPEndPoint master = NetAddress.ToEndPoint(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort);
			hostsCallback = callback;
			hostsRequestTime = Now();
			BinaryWriter w = NetPacket.Begin(NetPacket.MasterListRequest);
			w.Write(NetConfig.gameID ?? string.Empty);
			w.Write(NetConfig.gameProtocolVersion);
			w.Write(maxCount);
			socket.Send(master, NetPacket.End(w));
		}

		/// <summary>Offers a new session on the master with this game as its host (leaving any other session).</summary>
		public virtual NetSession CreateSession(int maxPlayers, string[] customParams)
		{
			LeaveSession();
			session = NetSession.Create(this, maxPlayers, customParams);
			return session;
		}

		/// <summary>Joins a session of the master's list (leaving any other session).</summary>
		public virtual NetSession JoinSession(NetHostInfo host)
		{
			LeaveSession();
			session = NetSession.Join(this, host);
			return session;
		}

		public virtual NetSession GetSession() { return session; }

		public virtual void LeaveSession()
		{
			if (session == null) return;
			leftSessionIds.Add(session.sessionId);
			session.Leave();
			session = null;
		}

		// ---- receiving ----

		public virtual void Update()
		{
			if (socket == null) return;
			IPEndPoint from;
			byte[] data;
			while (socket.Receive(out from, out data))
			{
				if (data.Length == 0) continue;
				try
				{
					Handle(from, new BinaryReader(new MemoryStream(data)));
				}
				catch (Exception e)
				{
					if (e is EndOfStreamException || e is InvalidDataException || e is IOException) NetLog.Error("bad datagram from " + from);
					else throw;
				}
			}
			long now = Now();
			if (hostsCallback != null && now - hostsRequestTime > masterListTimeoutMs)
			{
				Action<List<NetHostInfo>> cb = hostsCallback;
				hostsCallback = null;
				NetLog.Error("the master did not answer");
				cb(null);
			}
			if (publicAddress.Length == 0 && !whoAmISecond && now - whoAmITime > 2000)
			{
				whoAmISecond = true;
				AskAddress(NetConfig.masterIPReplySecondHost, NetConfig.masterIPReplySecondPort);
			}
			foreach (ChatRoom room in chatRooms.Values)
			{
				if (!room.joined && now - room.lastSent >= chatJoinRetryMs) SendChatJoin(room);
				else if (room.joined && now - room.lastSent >= chatKeepAliveMs)
				{
					socket.Send(room.endPoint, NetPacket.End(NetPacket.Begin(NetPacket.ChatKeepAlive)));
					room.lastSent = now;
				}
			}
			if (session != null) session.Update(now);
		}

		void Handle(IPEndPoint from, BinaryReader r)
		{
			byte kind = r.ReadByte();
			ChatRoom room;
			switch (kind)
			{
			case NetPacket.MasterList:
			{
				int n = r.ReadInt32();
				var list = new List<NetHostInfo>();
				for (int i = 0; i < n; i++)
				{
					var h = new NetHostInfo();
					h.localUID = r.ReadInt32();
					h.address = r.ReadString();
					h.port = r.ReadInt32();
					h.playersCount = r.ReadInt32();
					h.maxPlayers = r.ReadInt32();
					h.customParams = NetPacket.ReadStrings(r);
					list.Add(h);
				}
				if (hostsCallback == null) return;
				Action<List<NetHostInfo>> cb = hostsCallback;
				hostsCallback = null;
				cb(list);
				break;
			}
			case NetPacket.YouAre:
				publicAddress = r.ReadString() + ":" + r.ReadInt32();
				break;
			case NetPacket.ChatCount:
				if (!chatRooms.TryGetValue(from.Port, out room)) return;
				room.joined = true;
				if (room.playersCountCallback != null) room.playersCountCallback(room.port, r.ReadInt32());
				break;
			case NetPacket.ChatLine:
				if (!chatRooms.TryGetValue(from.Port, out room)) return;
				uint id = r.ReadUInt32();
				string name = r.ReadString();
				string text = r.ReadString();
				if (room.chatCallback != null) room.chatCallback(room.port, id, name, text);
				break;
			default:
				if (session != null && (kind == NetPacket.MasterRegistered || kind >= NetPacket.JoinRequest)) session.Handle(kind, r, from, Now());
				break;
			}
		}
	}
}
