// Part of the stand-in for the game's servers: a UDP socket on 127.0.0.1 with its own thread, as
// the multiplayer services use them (master list, address reply, chat rooms). Each datagram is one
// kind byte and its fields written with BinaryWriter, as the game's networking library (the
// stand-in in stubs/Plugins, NetPacket.cs) writes them.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    public static partial class Api
    {
        public sealed class UdpService
        {
            readonly Socket socket;
            readonly Thread thread;
            readonly Action<UdpService, IPEndPoint, BinaryReader> handle;
            readonly Action<UdpService> tick;
            volatile bool stopped;

            public readonly int Port;

            /// <summary>
            /// Binds 127.0.0.1:port and hands each datagram (after its kind byte is peeked by the
            /// handler) to handle; tick runs about once a second, both under lock (Api.Sync).
            /// </summary>
            public UdpService(string name, int port, Action<UdpService, IPEndPoint, BinaryReader> handle, Action<UdpService> tick)
            {
                this.handle = handle;
                this.tick = tick;
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                socket.Bind(new IPEndPoint(IPAddress.Loopback, port));
                socket.ReceiveTimeout = 1000;
                Port = ((IPEndPoint)socket.LocalEndPoint).Port;
                thread = new Thread(Run) { IsBackground = true, Name = "GameServer " + name };
                thread.Start();
            }

            void Run()
            {
                byte[] buffer = new byte[65536];
                while (!stopped)
                {
                    EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                    int n = -1;
                    try
                    {
                        n = socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        // a receive timeout (or an unreachable client): only the tick runs
                    }
                    catch (ObjectDisposedException)
                    {
                        return;
                    }
                    lock (Sync)
                    {
                        if (stopped)
                        {
                            return;
                        }
                        if (n > 0)
                        {
                            try
                            {
                                handle(this, (IPEndPoint)from, new BinaryReader(new MemoryStream(buffer, 0, n)));
                            }
                            catch (Exception e) when (e is EndOfStreamException || e is InvalidDataException || e is IOException)
                            {
                                Console.WriteLine("GameServer: bad datagram from " + from);
                            }
                        }
                        if (tick != null)
                        {
                            tick(this);
                        }
                    }
                }
            }

            public static BinaryWriter Begin(byte kind)
            {
                BinaryWriter w = new BinaryWriter(new MemoryStream());
                w.Write(kind);
                return w;
            }

            public void Send(IPEndPoint to, BinaryWriter w)
            {
                w.Flush();
                try
                {
                    socket.SendTo(((MemoryStream)w.BaseStream).ToArray(), to);
                }
                catch (SocketException)
                {
                    // the client is gone; it is dropped when it stays silent
                }
            }

            public void Stop()
            {
                stopped = true;
                socket.Close();
                thread.Join();
            }
        }

        public static void WriteStrings(BinaryWriter w, string[] values)
        {
            w.Write(values.Length);
            foreach (string v in values)
            {
                w.Write(v ?? string.Empty);
            }
        }

        public static string[] ReadStrings(BinaryReader r)
        {
            int n = r.ReadInt32();
            if (n < 0 || n > 4096)
            {
                throw new InvalidDataException("bad string count");
            }
            string[] values = new string[n];
            for (int i = 0; i < n; i++)
            {
                values[i] = r.ReadString();
            }
            return values;
        }
    }
}
