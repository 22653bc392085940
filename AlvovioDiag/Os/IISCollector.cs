using System;
using System.Collections.Generic;
using System.Text;
using System.DirectoryServices;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	/// <summary>
	/// http://msdn.microsoft.com/en-us/library/system.directoryservices.searchresultcollection.aspx
	/// </summary>
	public class IISCollector {

		internal const string IISRoot = @"IIS://localhost";

		Db _db;

		/// <summary>
		/// This is keyed by the directory path; IISDir.GetIISDir receives this collector, so
		/// directories can be shared across the recursion.
		/// </summary>
		internal Dictionary<string, IISDir> IISTree = new Dictionary<string, IISDir>();

		public IISCollector(Db db)
		{
			_db = db;
			if (_db == null)
				throw new ArgumentNullException("cmd.Db"); 
		}

		/// <summary>
		/// Enumerate IIS6 website.
		/// </summary>
		public int GatherIIS6()
		{
			//  Get the IIS 6.0 Web site (every entry above the /LM/w3svc is created not by IIS but by the
			//  MetaBase provider to make the metabase appear as a virtual DS/tree.
			EnumerateWebsite(IISRoot);
			WriteView(new ObjectName(this));
			return 0;
		}

		/// <summary>
		/// Create an instance of an IISDir object for each IIS directory entry.
		/// </summary>
		/// <param name="adsiPath">Path of the directory entry to enumerate.</param>
		private int EnumerateWebsite(string adsiPath)
		{
			// The directory row is created before its properties are read, so property rows can
			// reference iisDir.RowId.
			IISDir iisDir = IISDir.GetIISDir(this, _db, IISDir.RemoveRoot(adsiPath));
			int ret = 0;

			DirectoryEntry entry = new DirectoryEntry(adsiPath);
			try
			{
				// Get IIS directory entry properties.
				GetDirectoryEntryProperties(adsiPath, iisDir);

				//  Get child directory entries.
				foreach (DirectoryEntry dirChild in entry.Children)
				{
					// The return value from the child is ignored. A failure in one subtree does
					// not stop its siblings, but a failure in the properties call or the child
					// listing ends this entry's recursion.
					EnumerateWebsite(dirChild.Path);
				}
			}
			catch (Exception)
			{
				ret = 1;
			}
			finally
			{
				entry.Close();
			}

			return ret;
		}

		/// <summary>
		/// Retrieves the properties from the directory entry specified by adsiPath.
		/// </summary>
		/// <param name="adsiPath">Specifies the path to the desired directory information.
		/// </param>
		private int GetDirectoryEntryProperties(string adsiPath, IISDir iisDir)
		{
			int ret = 0;
			
			DirectoryEntry dirEntry = new DirectoryEntry(adsiPath);
			IISPropertyTbl.ValueType valueType = IISPropertyTbl.ValueType.Other;

			try
			{
				//  Write each property to database.
				foreach (string name in dirEntry.Properties.PropertyNames)
				{
					valueType = IISPropertyTbl.ValueType.Other;
					StringBuilder value = new StringBuilder();

					// A multi-valued property is joined with "; " after each value, so "a" and "b"
					// become "a; b; ". The stored value type is the one from the last value.
					foreach (object prop in dirEntry.Properties[name])
					{
						valueType = IISPropertyTbl.GetValueType(prop);
						value.Append(Convert.ToString(prop) + "; ");
					}

					// A property is written even when it has no values, in which case it has an
					// empty string and type Other.
					new IISProperty(iisDir.RowId, name, valueType, value.ToString()).Write(_db);
				}
			}
			catch (Exception)
			{
				ret = 1;
			}
			finally
			{
				dirEntry.Close();
			}

			return ret;
		}

		internal void WriteView(ObjectName source)
		{
			Sql sql = new Sql(_db, IISPropertyTbl.ToString());
			sql.AddFields(IISDirTbl.Path, IISPropertyTbl.Name, IISPropertyTbl.ValueTypeStr, IISPropertyTbl.Value);
			sql.Join(Sql.JoinType.Inner, IISDirTbl.ParentIdFK, IISPropertyTbl.ParentIdFK);
			sql.AddOrderBy(IISDirTbl.Path, Sql.OrderBy.Asc);
			sql.AddOrderBy(IISPropertyTbl.Name, Sql.OrderBy.Asc);

			new ScGridView(sql, source, @"Applications_LT\Microsoft_LT\IIS_LT\IIS_Settings_LT").Write(_db);
		}
	}
}
