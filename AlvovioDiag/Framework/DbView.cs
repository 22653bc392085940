using System.Data.SQLite;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Framework
{
	// All views need sql.View
	public interface IDbView
	{
		string ViewSql { get; }
	}

	// All views need sql.View
	public abstract class DbView : IDbView
	{
		/// <summary>
		/// Derived views supply the SQL text that defines them.
		/// </summary>
		public abstract string ViewSql { get; }
	}
}
