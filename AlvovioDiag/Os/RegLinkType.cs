namespace Alvovio.Diag.Os
{
	/// <summary>
	/// How a collected registry key is linked to the key it stands for (StRegKey.LinkType).
	/// </summary>
	public enum RegLinkType
	{
		/// <summary>
		/// An ordinary key; LinkUID is its own UID.
		/// </summary>
		None = 0,
		/// <summary>
		/// A symbolic link key (REG_LINK); LinkUID is the target's UID.
		/// </summary>
		Symlink = 1,
		/// <summary>
		/// A key reflected between the 64-bit and 32-bit views; LinkUID is the other view's key.
		/// </summary>
		Reflection = 2
	}
}
