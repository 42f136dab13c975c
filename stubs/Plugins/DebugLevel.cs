// Stand-in for the EvvoVo networking library's DebugLevel (the library is not available here):
// how much of the library's per-packet detail is logged.
namespace EvvoVo
{
	public enum DebugLevel
	{
		DebugLevel_None,
		DebugLevel_Errors,
		DebugLevel_All
	}
}
