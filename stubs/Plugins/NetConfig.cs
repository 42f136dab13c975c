// Stand-in for the EvvoVo networking library's NetConfig (the library is not available here): the
// settings the game fills in before it opens the network (game id, protocol versions, the master,
// reply and chat servers, LAN discovery time, logging).
namespace EvvoVo
{
	public static class NetConfig
	{
		public static DebugLevel debugLevel;
		/// <summary>Logs the library's own events: sessions formed, joined and left, host changes, errors.</summary>
		public static bool debugInternalLog;
		/// <summary>True: the log goes to UnityEngine.Debug; false: to the console.</summary>
		public static bool outputToDefaultLog;

		public static string gameID;
		/// <summary>Only sessions with the same game id and version are listed and joined.</summary>
		public static short gameProtocolVersion;
		public static short gameProtocolVersionOnLAN;

		public static string masterIPReplyHost;
		public static int masterIPReplyPort;
		public static string masterIPReplySecondHost;
		public static int masterIPReplySecondPort;
		public static string masterSessionsHost;
		public static int masterSessionsPort;

		public static string chatHost;
		public static int[] chatRoomPorts;
		public static string[] chatRoomNames;

		public static int defaultLanDiscoveryTimeoutMs;

		/// <summary>
		/// Puts every setting back to its default: no logging, no game id, every server on
		/// loopback with no port, no chat rooms.
		/// </summary>
		public static void Initialize()
		{
			debugLevel = DebugLevel.DebugLevel_None;
			debugInternalLog = false;
			outputToDefaultLog = true;
			gameID = string.Empty;
			gameProtocolVersion = 0;
			gameProtocolVersionOnLAN = 0;
			masterIPReplyHost = "127.0.0.1";
			masterIPReplyPort = 0;
			masterIPReplySecondHost = "127.0.0.1";
			masterIPReplySecondPort = 0;
			masterSessionsHost = "127.0.0.1";
			masterSessionsPort = 0;
			chatHost = "127.0.0.1";
			chatRoomPorts = new int[0];
			chatRoomNames = new string[0];
			defaultLanDiscoveryTimeoutMs = 5000;
		}
	}
}
