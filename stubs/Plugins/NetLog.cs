// Part of the EvvoVo networking library's stand-in (the library is not available here): its log,
// following NetConfig's logging settings.
using System;

namespace EvvoVo
{
	internal static class NetLog
	{
		/// <summary>The library's own events (sessions, hosts), shown with debugInternalLog.</summary>
		public static void Internal(string text)
		{
			if (NetConfig.debugInternalLog || NetConfig.debugLevel == DebugLevel.DebugLevel_All) Write(text, false);
		}

		/// <summary>Per-packet detail, shown only at DebugLevel_All.</summary>
		public static void Packet(string text)
		{
			if (NetConfig.debugLevel == DebugLevel.DebugLevel_All) Write(text, false);
		}

		public static void Error(string text)
		{
			if (NetConfig.debugInternalLog || NetConfig.debugLevel != DebugLevel.DebugLevel_None) Write(text, true);
		}

		static void Write(string text, bool error)
		{
			text = "EvvoVo: " + text;
			if (!NetConfig.outputToDefaultLog) Console.WriteLine(text);
			else if (error) UnityEngine.Debug.LogError(text);
			else UnityEngine.Debug.Log(text);
		}
	}
}
