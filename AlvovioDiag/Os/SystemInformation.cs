/*
 * Records the values of System.Windows.Forms.SystemInformation as name/value variables and shows
 * them in a grid. ScSystemInformation.Run reads every public static property by reflection and
 * writes each as a string SdVar labelled with this collector's name. It then reads six of those
 * variables back, converts them to typed values and saves them through the SystemInformation
 * DbVarClass, before writing the grid view, all inside one transaction.
 */
using System;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
	public class SystemInformation : DbVarClass<SystemInformation> {

		#region DbVarClass Stuff

		protected override string Dll {
            get { return "Os.dll"; }
		}

		#endregion

		#region Properties

		// System.Windows.Forms.SystemInformation Properties
		public System.Windows.Forms.BootMode BootMode { get; set; }
		public bool DbcsEnabled { get; set; }
		public bool TerminalServerSession { get; set; }
		public string ComputerName { get; set; }
		public string UserDomainName { get; set; }
		public string UserName { get; set; }

		#endregion
	}

	public class ScSystemInformation : Collector
	{
		/// <summary>
		/// Each member name is used as a variable name through ToString, so it must match a
		/// property name of System.Windows.Forms.SystemInformation exactly.
		/// </summary>
		internal enum DbVar
		{
			BootMode,
			DbcsEnabled,
			TerminalServerSession,
			ComputerName,
			UserDomainName,
			UserName
		}

		public override SdCmdTbl.Status Run()
		{
			SdVar sdVar = new SdVar();
			sdVar.Source = new ObjectName(this).Name;
			sdVar.VarType = SdVarTbl.VarType.String;

			Sql.TransactionBegin(Db);

			// The Forms class is static, so GetValue is called with a null target and no index
			// arguments.
			Type type = typeof(System.Windows.Forms.SystemInformation);
			System.Reflection.PropertyInfo[] properties = type.GetProperties();
			for (int n = 0; n < properties.Length; ++n)
			{
				try
				{
					// One SdVar is reused for every property; only Name and Value change between
					// writes.
					sdVar.Name = properties[n].Name;
					// A property whose getter throws, or whose value is null so ToString fails, is
					// skipped and the loop goes on.
					sdVar.Value = properties[n].GetValue(null, null).ToString();
					sdVar.Write(Db);
				}
				catch(Exception)
				{
				}
			}

			// Must run after the loop, because it reads back the variables the loop just wrote.
			WriteSystemInformation(Db);

			WriteView();
			Sql.TransactionEnd(Db);
			return SdCmdTbl.Status.Success;
		}

		private void WriteSystemInformation(Db db)
		{
			SystemInformation si = new SystemInformation();
			si.BootMode = Get<System.Windows.Forms.BootMode>(db, DbVar.BootMode);
			si.DbcsEnabled = Get<bool>(db, DbVar.DbcsEnabled);
			si.TerminalServerSession = Get<bool>(db, DbVar.TerminalServerSession);
			si.ComputerName = Get<string>(db, DbVar.ComputerName);
			si.UserDomainName = Get<string>(db, DbVar.UserDomainName);
			si.UserName = Get<string>(db, DbVar.UserName);
			si.Write(db);
		}

		/// <summary>
		/// Private helper method to retrieve the value of the specified variable and convert
		/// it to a specified type.
		/// </summary>
		private T Get<T>(Db db, DbVar dbVarName)
		{
			// A missing variable or a failed conversion gives default(T), such as false for the
			// bool values or null for the strings.
			try {
				return SdVar.Get<T>(db, dbVarName.ToString(), SdVarTbl.VarType.String);
			} catch (Exception) {}

			return default(T);
		}

		internal void WriteView()
		{
			Sql sql = new Sql(Db, SdVarTbl.ToString());
			sql.AddFields(SdVarTbl.Name, SdVarTbl.Value);
			// Only the variables Run wrote under this collector's source.
			sql.Where.And(SdVarTbl.Source, SqlWhere.Operator.Equal, new ObjectName(this).Name);
			// Sorted by name, then by value.
			sql.AddOrderBy(SdVarTbl.Name, Sql.OrderBy.Asc);
			sql.AddOrderBy(SdVarTbl.Value, Sql.OrderBy.Asc);
			new ScGridView(sql, new ObjectName(this), @"Os_LT\Info_LT\SystemMetrics_LT").Write(Db);
		}
	}
}
