using System;
using System.Data.SQLite;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Framework
{
	// All tables need to have a .Name in its Enum class
	public abstract class Table
	{
		/// <summary>
		/// The type name text after the last dot is taken; for a nested type this still holds the
		/// "+" and the outer type name.
		/// </summary>
		public static string GetTableName<T>() where T : Table { 
			int pos = typeof(T).ToString().LastIndexOf(".");
			if (pos != 0) pos++;
			return typeof(T).ToString().Substring(pos);
		}
	}
}
