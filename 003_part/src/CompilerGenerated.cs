/// <summary>
/// Callback types of the message boxes, named as the game's callers name them.
/// </summary>
public static class CompilerGenerated
{
	/// <summary>
	/// Answer of a yes/no box: true for yes.
	/// </summary>
	public delegate void MessageBoxAnswer(bool yes);
}
