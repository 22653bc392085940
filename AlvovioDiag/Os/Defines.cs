namespace Alvovio.Diag.Os
{
	/// <summary>
	/// Windows limits the native calls of this part size their buffers with.
	/// </summary>
	public static class Defines
	{
		/// <summary>
		/// Longest path, in characters, that the classic Windows API accepts.
		/// </summary>
		public const int MAX_PATH = 260;
	}
}
