// Stand-in for the EvvoVo networking library's network thread (the library is not available here):
// one background thread that waits on every open socket and moves each datagram into that socket's
// inbox, so nothing waits in the system buffers while the game runs its frames.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace EvvoVo
{
	public static class NetThread_Generic
	{
		static Thread thread;

		/// <summary>Starts the network thread once; later calls leave it running.</summary>
		public static void Initialize()
		{
			lock (NetUdpSocket_Generic.sync)
			{
				if (thread != null) return;
				thread = new Thread(Run);
				thread.IsBackground = true;
				thread.Name = "EvvoVo network";
				thread.Start();
			}
		}

		static void Run()
		{
			byte[] buffer = new byte[65536];
			var ready = new List<Socket>();
			var owners = new Dictionary<Socket, NetUdpSocket_Generic>();
			while (true)
			{
				ready.Clear();
				owners.Clear();
				lock (NetUdpSocket_Generic.sync)
				{
					if (NetUdpSocket_Generic.openSockets != null)
						foreach (NetUdpSocket_Generic s in NetUdpSocket_Generic.openSockets)
						{
							ready.Add(s.socket);
							owners[s.socket] = s;
						}
				}
				if (ready.Count == 0)
				{
					Thread.Sleep(10);
					continue;
				}
				try
				{
					Socket.Select(ready, null, null, 20000);
				}
				catch (Exception)
				{
					// A socket closed while waiting; the next round takes the current list.
					continue;
				}
				foreach (Socket socket in ready)
				{
					try
					{
						while (socket.Available > 0)
						{
							EndPoint from = new IPEndPoint(IPAddress.Any, 0);
							int n = socket.ReceiveFrom(buffer, ref from);
							byte[] data = new byte[n];
							Array.Copy(buffer, data, n);
							owners[socket].inbox.Enqueue(new KeyValuePair<IPEndPoint, byte[]>((IPEndPoint)from, data));
						}
					}
					catch (ObjectDisposedException)
					{
					}
					catch (SocketException)
					{
						// An unreachable peer reported by the system; the datagram is lost as on a network.
					}
				}
			}
		}
	}
}
