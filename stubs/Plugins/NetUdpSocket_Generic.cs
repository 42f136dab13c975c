// Stand-in for the EvvoVo networking library's UDP socket (the library is not available here): one
// UDP socket bound to 127.0.0.1 on a free port; the network thread (NetThread_Generic) fills its
// inbox, the main thread reads it and sends.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace EvvoVo
{
	public class NetUdpSocket_Generic
	{
		internal static readonly object sync = new object();
		/// <summary>The open sockets the network thread reads; null until Initialize.</summary>
		internal static List<NetUdpSocket_Generic> openSockets;

		internal readonly Socket socket;
		internal readonly ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>> inbox = new ConcurrentQueue<KeyValuePair<IPEndPoint, byte[]>>();
		public readonly int localPort;
		bool closed;

		/// <summary>Makes the socket layer ready; sockets can be opened only after it. Calling it again keeps the open sockets.</summary>
		public static void Initialize()
		{
			lock (sync)
			{
				if (openSockets == null) openSockets = new List<NetUdpSocket_Generic>();
			}
		}

		NetUdpSocket_Generic()
		{
			socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
			localPort = ((IPEndPoint)socket.LocalEndPoint).Port;
		}

		/// <summary>Opens a socket on 127.0.0.1 (a free port); the network thread reads it from then on.</summary>
		public static NetUdpSocket_Generic Open()
		{
			lock (sync)
			{
				if (openSockets == null) throw new InvalidOperationException("EvvoVo: NetUdpSocket_Generic.Initialize was not called");
				var s = new NetUdpSocket_Generic();
				openSockets.Add(s);
				return s;
			}
		}

		public void Send(IPEndPoint to, byte[] data)
		{
			if (closed || to == null) return;
			try
			{
				socket.SendTo(data, to);
			}
			catch (SocketException e)
			{
				NetLog.Error("send to " + to + " failed: " + e.SocketErrorCode);
			}
		}

		/// <summary>The next received datagram, false when none is waiting.</summary>
		public bool Receive(out IPEndPoint from, out byte[] data)
		{
			KeyValuePair<IPEndPoint, byte[]> item;
			if (inbox.TryDequeue(out item))
			{
				from = item.Key;
				data = item.Value;
				return true;
			}
			from = null;
			data = null;
			return false;
		}

		public void Close()
		{
			lock (sync)
			{
				if (closed) return;
				closed = true;
				if (openSockets != null) openSockets.Remove(this);
				socket.Close();
			}
		}
	}
}
