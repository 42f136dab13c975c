// Stand-in for the EvvoVo networking library's NetAddress (the library is not available here):
// parsing of "host:port" settings and the endpoints the library sends to.
using System.Net;

namespace EvvoVo
{
	public static class NetAddress
	{
		/// <summary>
		/// Splits "host:port" at its last ':'. Returns false and leaves both values as they were
		/// when there is no ':' or the port is not a number.
		/// </summary>
		public static bool GetIPPortFromString(string text, ref string host, ref int port)
		{
			if (string.IsNullOrEmpty(text)) return false;
			int colon = text.LastIndexOf(':');
			int parsed;
			if (colon <= 0 || !int.TryParse(text.Substring(colon + 1), out parsed)) return false;
			host = text.Substring(0, colon).Trim();
			port = parsed;
			return true;
		}

		/// <summary>The endpoint of a numeric IPv4 host and port, or null when it is not one.</summary>
		internal static IPEndPoint ToEndPoint(string host, int port)
		{
			IPAddress address;
			if (string.IsNullOrEmpty(host) || port <= 0 || port > 65535 || !IPAddress.TryParse(host, out address)) return null;
			return new IPEndPoint(address, port);
		}
	}
}
