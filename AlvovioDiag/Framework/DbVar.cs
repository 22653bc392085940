/*
 * Stores named values as text in the SdVarTbl table and reads them back converted to a requested
 * type, and also keeps a plain in-memory name-to-object store. DbVar.Set turns the value into
 * text, counts rows with that name, then updates or inserts. Get runs a scalar select and converts
 * the text with SdConvert.ChangeType. The static overloads wrap a temporary DbVar around the given
 * Db, and the defaulted Get turns any exception into the default. Var keeps a Dictionary where Add
 * overwrites a duplicate name and Get throws on a missing one.
 */
using System;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
	// DbVar uses one table with 5 columns.
	// WARNING: Uses a special Get and Set through a Sql Object
	public class DbVar
	{
		/// <summary>
		/// Null after the parameterless constructor; Set, Get and TryGet throw DbException until
		/// the write-only Db property assigns it.
		/// </summary>
		Db _Db;

		public DbVar() { }
		public DbVar(Db db) { _Db = db; }

		public Db Db { set { _Db = value; } }

		/// <summary>
		/// Doubles each single quote so the name fits inside the quoted literal of the hand-built
		/// select strings, e.g. it's becomes it''s; a null name stays null.
		/// </summary>
		static string EscapeName(string name)
		{
			return name == null ? null : name.Replace("'", "''");
		}

		// Store a value in db table
		public static void Set<T>(Db db, string name, T value, ObjectName source)
		{
			DbVar dbVar = new DbVar(db);
			dbVar.Set(name, value, source);
		}

		/// <summary>
		/// value.ToString() and source.Name run before any query, so a null value or source throws
		/// NullReferenceException at once.
		/// </summary>
		public void Set<T>(string name, T value, ObjectName source)
		{
			DbException err;
			if (_Db == null)
			{
				err = new DbException("Null database.");
                throw err;
			}
			Sql sql = new Sql(_Db, "SdVarTbl");
			sql.AddField("Name", name);
			sql.AddField("Value", value.ToString ());
			sql.AddField("VarTypeI", "0");
			sql.AddField("VarTypeStr", "DbVar");
			sql.AddField("Source", source.Name);
			try
			{
                // Any DbException from this check, the update or the insert is caught below and
                // dropped, so the caller gets no sign of it.
                if (Sql.IsRowsReturned(_Db, string.Format("Select count(*) from SdVarTbl WHERE name='{0}'", EscapeName(name))))
				{
					// Only the update needs a where; the insert writes all five fields as a new
					// row.
					sql.Where.And("Name", SqlWhere.Operator.Equal, name);
					sql.Update(DbException.Throw.Yes);
				}
				else
				{
					sql.Insert(DbException.Throw.Yes);
				}
            }
            catch (DbException) { }
        }

		public static T Get<T>(Db db, string name)
		{
			DbVar dbVar = new DbVar(db);
			return dbVar.Get<T>(name);
		}

		static bool TryGet<T>(Db db, string name, out T value)
		{
			return new DbVar(db).TryGet(name, out value);
		}

		/// <summary>
		/// Returns defaultValue when the lookup yields null or when anything throws, including a
		/// null Db or a failed conversion.
		/// </summary>
		public static T Get<T>(Db db, string name, T defaultValue)
		{
			try
			{
				T value;
				if (TryGet<T>(db, name, out value))
				    return value;
			}
			catch (Exception) { }
			return defaultValue;
		}

	    /// <summary>
	    /// Unlike TryGet, a null result goes straight to SdConvert.ChangeType, so what a missing
	    /// name gives depends on that conversion.
	    /// </summary>
	    public T Get<T>(string name)
	    {
		    DbException err;
		    if (_Db == null)
		    {
			    err = new DbException("Null database.");
			    throw err;
		    }
		    var value = Sql.ExecuteScalar<string>(_Db, string.Format("select Value from SdVarTbl where name = '{0}'", EscapeName(name)));
		    return SdConvert.ChangeType<T>(value);
	    }

		/// <summary>
		/// Returns false with default(T) when the select yields null, otherwise true with the
		/// converted text.
		/// </summary>
		bool TryGet<T>(string name, out T value)
		{
			DbException err;
			if (_Db == null)
			{
				err = new DbException("Null database.");
				throw err;
			}
			var strValue = Sql.ExecuteScalar<string>(_Db, string.Format("select Value from SdVarTbl where name = '{0}'", EscapeName(name)));
			if (strValue == null)
			{
				value = default(T);
				return false;
			}
			value = SdConvert.ChangeType<T>(strValue);
			return true;
		}

		/// <summary>
		/// Builds an unexecuted Sql selecting Value for the name, for callers that run or embed it
		/// themselves.
		/// </summary>
		public static Sql SqlForGet(Db db, string name)
		{
			Sql sql = new Sql(db, "SdVarTbl");
			sql.AddField("Value");
			sql.Where.And("name", SqlWhere.Operator.Equal, name);
			return sql;
		}
    }

    // Simple string:object database
	public class Var
	{
		private bool _IsDisplayError;
	    public Dictionary<string, object> List { get; private set; }

	    public Var()
	    {
		    List = new Dictionary<string, object>();
	    }

	    /// <summary>
	    /// Each string is stored under itself as both name and value; a repeated string just comes
	    /// back as Updated.
	    /// </summary>
	    public void Add(List<string> strList)
		{
			foreach (string s in strList)
				Add(s, s);
		}

		public Status Add(string name, object value)
		{
			if (string.IsNullOrEmpty(name))
			{
				string msg = name == null ? "Error: name is NULL" : "Error: name is BLANK";
				var err = new ArgumentNullException("ST_VarList.Add<T>.name", msg);
				new DisplayExceptionError<ArgumentNullException>(err, _IsDisplayError);
				throw err;
			}
			try
			{
				// Dictionary.Add throws ArgumentException on an existing key; the catch then
				// overwrites through the indexer and reports Updated.
				List.Add(name, value);
				return Status.Added;
			}
			catch (ArgumentException)
			{
				List[name] = value;
				return Status.Updated;
			}
		}

		/// <summary>
		/// A missing name throws ArgumentOutOfRangeException, and a null name makes TryGetValue
		/// throw ArgumentNullException.
		/// </summary>
		public T Get<T>(string name)
		{
			object value = default(T);
			if (!List.TryGetValue(name, out value))
			{
				var err = new ArgumentOutOfRangeException("ST_VarList.Get<T>.name", string.Format("Name not found: {0}", name));
				new DisplayExceptionError<ArgumentOutOfRangeException>(err, _IsDisplayError);
				throw err;
			}
			return SdConvert.ChangeType<T>(value);
		}

		// Same as Get() above but doesn't throw exception
		public T Get<T>(string name, T defaultValue)
		{
			// Any exception from Get, a failed conversion included, leaves defaultValue as the
			// result.
			var value = defaultValue;
			try
			{
				value = Get<T>(name);
			}
			catch (Exception) { }
			return value;
		}

		public enum Status { Added, Updated }
	}
}
