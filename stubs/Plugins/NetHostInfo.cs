// Stand-in for the EvvoVo networking library's master-list entry (the library is not available
// here): one session offered on the master server, as the master returned it.
namespace EvvoVo
{
	public class NetHostInfo
	{
		/// <summary>The session's id on the master; it names the session when joining.</summary>
		public int localUID;
		/// <summary>The texts the host published with its session (UpdateCustomParams).</summary>
		public string[] customParams = new string[0];
		public string address = string.Empty;
		public int port;
		public int playersCount;
		public int maxPlayers;
	}
}
