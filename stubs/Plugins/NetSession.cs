// Stand-in for the EvvoVo networking library's session (the library is not available here): the
// players of one game over loopback UDP. The host numbers the players (from 1), admits joins,
// keeps the session on the master list and tells everyone who is in; messages go straight from
// player to player; every player pings every other one each second (round-trip times, and a
// player silent for 6 s is gone); when the host goes, the remaining player with the lowest number
// becomes the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace EvvoVo
{
	public enum NetSessionState
	{
		Connecting,
		Connected,
		Failed,
		Closed
	}

	public class NetSession
	{
		public const int RefuseFullOrClosed = 1;
		public const int RefuseWrongGameVersion = 2;
		public const int RefuseNoSession = 3;
		public const int FailedNoAnswer = 4;

		const long pingIntervalMs = 1000;
		const long silentTimeoutMs = 6000;
		const long masterRefreshMs = 2000;
		const long connectTimeoutMs = 5000;

		class Member
		{
			public int num;
			public IPEndPoint endPoint; // null for the local player
			public long lastHeard;
			public int rtt;
		}

		readonly ZENMERONet net;
		readonly SortedDictionary<int, Member> members = new SortedDictionary<int, Member>();
		readonly Queue<KeyValuePair<int, KeyValuePair<int, string[]>>> toSelf = new Queue<KeyValuePair<int, KeyValuePair<int, string[]>>>();
		int nextNum;
		IPEndPoint joinEndPoint;
		long startTime;
		long lastPing;
		long lastMasterRegister = long.MinValue / 2;
		long lastJoinRequest = long.MinValue / 2;
		long clockOffset;

		public int sessionId;
		public int localPlayerNum;
		public int hostPlayerNum;
		public int maxPlayers;
		public bool isOpen = true;
		public string[] customParams = new string[0];
		public NetSessionState state = NetSessionState.Connecting;
		/// <summary>Why joining or creating failed (Refuse*/FailedNoAnswer), 0 otherwise.</summary>
		public int failReason;

		/// <summary>Connected: the session is on the master (host) or joined (client).</summary>
		public Action onConnected;
		/// <summary>Creating or joining failed, with failReason.</summary>
		public Action<int> onFailed;
		public Action<int> onPlayerJoined;
		public Action<int> onPlayerLeft;
		/// <summary>The host changed (host migration), with the new host's number.</summary>
		public Action<int> onHostChanged;
		/// <summary>A message: sender's number, message id, its texts.</summary>
		public Action<int, int, string[]> onMessage;
		/// <summary>The local player was removed by the host.</summary>
		public Action onClosed;

		internal NetSession(ZENMERONet net)
		{
			this.net = net;
			startTime = ZENMERONet.Now();
		}

		internal static NetSession Create(ZENMERONet net, int maxPlayers, string[] customParams)
		{
			var s = new NetSession(net);
			s.maxPlayers = maxPlayers;
			s.customParams = customParams != null ? (string[])customParams.Clone() : new string[0];
			s.localPlayerNum = s.hostPlayerNum = 1;
			s.nextNum = 2;
			s.members[1] = new Member { num = 1, lastHeard = s.startTime };
			s.RegisterOnMaster(s.startTime);
			NetLog.Internal("creating a session for " + maxPlayers + " players");
			return s;
		}

		internal static NetSession Join(ZENMERONet net, NetHostInfo host)
		{
			var s = new NetSession(net);
			s.sessionId = host.localUID;
			s.maxPlayers = host.maxPlayers;
			s.customParams = (string[])host.customParams.Clone();
			s.joinEndPoint = NetAddress.ToEndPoint(host.address, host.port);
			if (s.joinEndPoint == null) s.Fail(RefuseNoSession);
			NetLog.Internal("joining session " + host.localUID + " at " + host.address + ":" + host.port);
			return s;
		}

		public bool IsHost() { return state == NetSessionState.Connected && localPlayerNum == hostPlayerNum; }

		public bool IsConnected() { return state == NetSessionState.Connected; }

		/// <summary>The numbers of the players in the session, the local one included, lowest first.</summary>
		public List<int> GetPlayerNums() { return new List<int>(members.Keys); }

		/// <summary>The last measured round-trip time to that player in ms (at least 1), 0 if not measured or the local player.</summary>
		public int GetPlayerRTT(int num)
		{
			Member m;
			return members.TryGetValue(num, out m) ? m.rtt : 0;
		}

		/// <summary>
		/// The session's clock in ms: the host's clock, which every other player follows through
		/// the pings (a new host keeps it going), so stamps from different players compare.
		/// </summary>
		public int GetNetworkTimeMs() { return (int)(ZENMERONet.Now() + clockOffset); }

		/// <summary>
		/// Sets one published text (the array grows as needed); the host publishes it on the master
		/// at once. A client keeps it for the day it becomes the host.
		/// </summary>
		public void UpdateCustomParams(int index, string value)
		{
			if (index < 0) return;
			if (index >= customParams.Length) Array.Resize(ref customParams, index + 1);
			for (int i = 0; i < customParams.Length; i++) if (customParams[i] == null) customParams[i] = string.Empty;
			customParams[index] = value ?? string.Empty;
			if (IsHost()) RegisterOnMaster(ZENMERONet.Now());
		}

		/// <summary>Host: open sessions are listed on the master and admit joins; closed ones do neither.</summary>
		public void SetOpen(bool open)
		{
			isOpen = open;
			if (IsHost()) RegisterOnMaster(ZENMERONet.Now());
		}

		/// <summary>
		/// Sends a message to one player, or with to = -1 to every player; the local player gets
		/// its own (sent to itself or to all) in the next update, as the others do.
		/// </summary>
		public void Send(int to, int msgId, params string[] args)
		{
			if (state != NetSessionState.Connected) return;
			BinaryWriter w = NetPacket.Begin(NetPacket.Message);
			w.Write(sessionId);
			w.Write(localPlayerNum);
			w.Write(msgId);
			NetPacket.WriteStrings(w, args);
			byte[] data = NetPacket.End(w);
			foreach (Member m in members.Values)
			{
				if (to >= 0 && m.num != to) continue;
				if (m.endPoint == null) toSelf.Enqueue(new KeyValuePair<int, KeyValuePair<int, string[]>>(msgId, new KeyValuePair<int, string[]>(localPlayerNum, args ?? new string[0])));
				else net.socket.Send(m.endPoint, data);
			}
			NetLog.Packet("message " + msgId + " to " + to);
		}

		/// <summary>Host: takes a player out of the session; that player's session closes.</summary>
		public void RemovePlayer(int num)
		{
			if (!IsHost() || num == localPlayerNum || !members.ContainsKey(num)) return;
			SendLeave(num);
			RemoveMember(num);
			SendMembers();
		}

		internal void Leave()
		{
			if (state == NetSessionState.Connected)
			{
				SendLeave(localPlayerNum);
				if (IsHost()) Unregister();
			}
			state = NetSessionState.Closed;
			NetLog.Internal("left session " + sessionId);
		}

		// ---- inside ----

		void Fail(int reason)
		{
			if (state != NetSessionState.Connecting) return;
			state = NetSessionState.Failed;
			failReason = reason;
			NetLog.Internal("session failed, reason " + reason);
			if (onFailed != null) onFailed(reason);
		}

		void Connected()
		{
			state = NetSessionState.Connected;
			NetLog.Internal("in session " + sessionId + " as player " + localPlayerNum + " (host " + hostPlayerNum + ")");
			if (onConnected != null) onConnected();
		}

		void RegisterOnMaster(long now)
		{
			lastMasterRegister = now;
			IPEndPoint master = NetAddress.ToEndPoint(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort);
			if (master == null) return;
			BinaryWriter w = NetPacket.Begin(NetPacket.MasterRegister);
			w.Write(sessionId);
			w.Write(NetConfig.gameID ?? string.Empty);
			w.Write(NetConfig.gameProtocolVersion);
			w.Write(members.Count);
			w.Write(maxPlayers);
			w.Write(isOpen && members.Count < maxPlayers);
			NetPacket.WriteStrings(w, customParams);
			net.socket.Send(master, NetPacket.End(w));
		}

		void Unregister()
		{
			IPEndPoint master = NetAddress.ToEndPoint(NetConfig.masterSessionsHost, NetConfig.masterSessionsPort);
			if (master == null || sessionId == 0) return;
			BinaryWriter w = NetPacket.Begin(NetPacket.MasterUnregister);
			w.Write(sessionId);
			net.socket.Send(master, NetPacket.End(w));
		}

		void SendLeave(int num)
		{
			BinaryWriter w = NetPacket.Begin(NetPacket.Leave);
			w.Write(sessionId);
			w.Write(num);
			byte[] data = NetPacket.End(w);
			foreach (Member m in members.Values) if (m.endPoint != null) net.socket.Send(m.endPoint, data);
		}

		void WriteMembers(BinaryWriter w)
		{
			w.Write(hostPlayerNum);
			w.Write(members.Count);
			foreach (Member m in members.Values)
			{
				IPEndPoint ep = m.endPoint ?? new IPEndPoint(System.Net.IPAddress.Loopback, net.socket.localPort);
				w.Write(m.num);
				w.Write(ep.Address.ToString());
				w.Write(ep.Port);
			}
		}

		void SendMembers()
		{
			BinaryWriter w = NetPacket.Begin(NetPacket.Members);
			w.Write(sessionId);
			WriteMembers(w);
			byte[] data = NetPacket.End(w);
			foreach (Member m in members.Values) if (m.endPoint != null) net.socket.Send(m.endPoint, data);
			RegisterOnMaster(ZENMERONet.Now());
		}

		/// <summary>Takes the member list a host sent: new players join, missing ones leave, the host may change.</summary>
		void ReadMembers(BinaryReader r, long now)
		{
			int host = r.ReadInt32();
			int n = r.ReadInt32();
			var seen = new Dictionary<int, IPEndPoint>();
			for (int i = 0; i < n; i++)
			{
				int num = r.ReadInt32();
				string ip = r.ReadString();
				int port = r.ReadInt32();
				seen[num] = NetAddress.ToEndPoint(ip, port);
			}
			if (!seen.ContainsKey(localPlayerNum)) return;
			var joined = new List<int>();
			foreach (var pair in seen)
			{
				if (pair.Key == localPlayerNum || members.ContainsKey(pair.Key)) continue;
				members[pair.Key] = new Member { num = pair.Key, endPoint = pair.Value, lastHeard = now };
				joined.Add(pair.Key);
			}
			var left = new List<int>();
			foreach (int num in members.Keys) if (!seen.ContainsKey(num)) left.Add(num);
			int oldHost = hostPlayerNum;
			hostPlayerNum = host;
			foreach (int num in left) RemoveMember(num);
			foreach (int num in joined)
			{
				NetLog.Internal("player " + num + " joined");
				if (state == NetSessionState.Connected && onPlayerJoined != null) onPlayerJoined(num);
			}
			if (oldHost != hostPlayerNum && state == NetSessionState.Connected && onHostChanged != null) onHostChanged(hostPlayerNum);
		}

		void RemoveMember(int num)
		{
			if (!members.Remove(num)) return;
			NetLog.Internal("player " + num + " left");
			if (state == NetSessionState.Connected && onPlayerLeft != null) onPlayerLeft(num);
		}

		/// <summary>The host is gone: the remaining player with the lowest number takes over.</summary>
		void MigrateHost(long now)
		{
			int oldHost = hostPlayerNum;
			RemoveMember(oldHost);
			if (state != NetSessionState.Connected) return;
			foreach (int num in members.Keys) { hostPlayerNum = num; break; }
			NetLog.Internal("host " + oldHost + " is gone, new host " + hostPlayerNum);
			if (IsHost())
			{
				foreach (int num in members.Keys) nextNum = Math.Max(nextNum, num + 1);
				SendMembers();
			}
			if (onHostChanged != null) onHostChanged(hostPlayerNum);
		}

		Member FindByEndPoint(IPEndPoint ep)
		{
			foreach (Member m in members.Values) if (m.endPoint != null && m.endPoint.Equals(ep)) return m;
			return null;
		}

		internal void Update(long now)
		{
			while (toSelf.Count > 0 && state == NetSessionState.Connected)
			{
				var item = toSelf.Dequeue();
				if (onMessage != null) onMessage(item.Value.Key, item.Key, item.Value.Value);
			}
			if (state == NetSessionState.Connecting)
			{
				if (now - startTime > connectTimeoutMs) { Fail(FailedNoAnswer); return; }
				if (joinEndPoint != null && now - lastJoinRequest >= 1000)
				{
					lastJoinRequest = now;
					BinaryWriter w = NetPacket.Begin(NetPacket.JoinRequest);
					w.Write(sessionId);
					w.Write(NetConfig.gameID ?? string.Empty);
					w.Write(NetConfig.gameProtocolVersion);
					net.socket.Send(joinEndPoint, NetPacket.End(w));
				}
				else if (joinEndPoint == null && now - lastMasterRegister >= 1000) RegisterOnMaster(now);
				return;
			}
			if (state != NetSessionState.Connected) return;
			if (now - lastPing >= pingIntervalMs)
			{
				lastPing = now;
				BinaryWriter w = NetPacket.Begin(NetPacket.Ping);
				w.Write(sessionId);
				w.Write(localPlayerNum);
				w.Write(now);
				byte[] data = NetPacket.End(w);
				foreach (Member m in members.Values) if (m.endPoint != null) net.socket.Send(m.endPoint, data);
			}
			if (IsHost() && now - lastMasterRegister >= masterRefreshMs) RegisterOnMaster(now);
			var silent = new List<int>();
			foreach (Member m in members.Values) if (m.endPoint != null && now - m.lastHeard > silentTimeoutMs) silent.Add(m.num);
			foreach (int num in silent)
			{
				if (!members.ContainsKey(num) || state != NetSessionState.Connected) continue;
				if (IsHost())
				{
					SendLeave(num);
					RemoveMember(num);
					SendMembers();
				}
				else if (num == hostPlayerNum) MigrateHost(now);
			}
		}

		internal void Handle(byte kind, BinaryReader r, IPEndPoint from, long now)
		{
			if (kind == NetPacket.MasterRegistered)
			{
				int id = r.ReadInt32();
				if (joinEndPoint != null || state != NetSessionState.Connecting || net.leftSessionIds.Contains(id)) return;
				sessionId = id;
				Connected();
				return;
			}
			int sid = r.ReadInt32();
			if (sid != sessionId) return;
			Member sender = FindByEndPoint(from);
			if (sender != null) sender.lastHeard = now;
			switch (kind)
			{
			case NetPacket.JoinRequest:
				HandleJoinRequest(r, from, now);
				break;
			case NetPacket.JoinAccept:
				if (state != NetSessionState.Connecting || !from.Equals(joinEndPoint)) return;
				localPlayerNum = r.ReadInt32();
				maxPlayers = r.ReadInt32();
				members[localPlayerNum] = new Member { num = localPlayerNum, lastHeard = now };
				ReadMembers(r, now);
				Connected();
				break;
			case NetPacket.JoinRefuse:
				if (state == NetSessionState.Connecting && from.Equals(joinEndPoint)) Fail(r.ReadInt32());
				break;
			case NetPacket.Members:
				if (state == NetSessionState.Connected && sender != null) ReadMembers(r, now);
				break;
			case NetPacket.Leave:
			{
				if (state != NetSessionState.Connected || sender == null) return;
				int num = r.ReadInt32();
				if (num == localPlayerNum)
				{
					state = NetSessionState.Closed;
					NetLog.Internal("removed from session " + sessionId);
					if (onClosed != null) onClosed();
				}
				else if (num == hostPlayerNum) MigrateHost(now);
				else
				{
					RemoveMember(num);
					if (IsHost()) SendMembers();
				}
				break;
			}
			case NetPacket.Ping:
			{
				int fromNum = r.ReadInt32();
				long stamp = r.ReadInt64();
				BinaryWriter w = NetPacket.Begin(NetPacket.Pong);
				w.Write(sessionId);
				w.Write(localPlayerNum);
				w.Write(stamp);
				w.Write(now + clockOffset);
				net.socket.Send(from, NetPacket.End(w));
				break;
			}
			case NetPacket.Pong:
			{
				int fromNum = r.ReadInt32();
				long stamp = r.ReadInt64();
				long theirTime = r.ReadInt64();
				Member m;
				if (members.TryGetValue(fromNum, out m) && m.endPoint != null)
				{
					m.rtt = (int)Math.Max(1, now - stamp);
					if (fromNum == hostPlayerNum && !IsHost()) clockOffset = theirTime + (now - stamp) / 2 - now;
				}
				break;
			}
			case NetPacket.Message:
			{
				if (state != NetSessionState.Connected) return;
				int fromNum = r.ReadInt32();
				int msgId = r.ReadInt32();
				string[] args = NetPacket.ReadStrings(r);
				if (onMessage != null) onMessage(fromNum, msgId, args);
				break;
			}
			}
		}

		void HandleJoinRequest(BinaryReader r, IPEndPoint from, long now)
		{
			if (!IsHost()) return;
			string gameID = r.ReadString();
			short version = r.ReadInt16();
			Member known = FindByEndPoint(from);
			int refuse = 0;
			if (gameID != (NetConfig.gameID ?? string.Empty) || version != NetConfig.gameProtocolVersion) refuse = RefuseWrongGameVersion;
			else if (known == null && (!isOpen || members.Count >= maxPlayers)) refuse = RefuseFullOrClosed;
			if (refuse != 0)
			{
				BinaryWriter rw = NetPacket.Begin(NetPacket.JoinRefuse);
				rw.Write(sessionId);
				rw.Write(refuse);
				net.socket.Send(from, NetPacket.End(rw));
				return;
			}
			bool isNew = known == null;
			if (isNew)
			{
				known = new Member { num = nextNum++, endPoint = from, lastHeard = now };
				members[known.num] = known;
			}
			BinaryWriter w = NetPacket.Begin(NetPacket.JoinAccept);
			w.Write(sessionId);
			w.Write(known.num);
			w.Write(maxPlayers);
			WriteMembers(w);
			net.socket.Send(from, NetPacket.End(w));
			if (!isNew) return;
			SendMembers();
			NetLog.Internal("player " + known.num + " joined");
			if (onPlayerJoined != null) onPlayerJoined(known.num);
		}
	}
}
