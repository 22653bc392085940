/*
 * Copies the rows of a BEDB database's Version table into the diagnostic Db's BEDB_Version table,
 * then writes a grid view over those four columns. The work is done by Run(Db, BEDB_Common); the
 * parameterless Run only reports NotApplicable. Each step catches and logs its own exceptions, so
 * a failed insert ends the copy but the view is still written.
 */
using System;
using System.Data;
using System.Linq;
using System.Data.Common;
using Microsoft.Win32;

using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Products;

namespace Alvovio.Diag.Products.BEDB
{
	public class Sc_BEDbVersion : BEDbCmd
	{
		const string BEDBQuery = "SELECT VersionName, VersionNumber, VersionDateTime, Notes from Version";

		/// <summary>
		/// Column indexes into each result row; they must match the order of the columns in
		/// BEDBQuery's SELECT list.
		/// </summary>
		const int FvName = 0;
		const int FvNumber = 1;
		const int FvDateTime = 2;
		const int FvNotes = 3;

		public override SdCmdTbl.Status Run()
		{
			// No collecting happens here; rows are read only through Run(Db, BEDB_Common).
			SdCmdTbl.Status CmdStatus = SdCmdTbl.Status.NotApplicable;
			return CmdStatus;
		}

		public override void Run( Db db, BEDB_Common BEDatbase)
		{
			try
			{
				const Framework.DbException.Throw Throw = Framework.DbException.Throw.DbException;

				// If the query throws, the catch below logs it and neither rows nor the view are
				// written.
				var queryResults = Sql.ExecuteRows( BEDatbase, BEDBQuery, Throw );
				GetAndWriteData( db, queryResults );
				WriteViews( db );
			}
			catch (Exception Ex)
			{
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error,
					"Exception Caught: " + Ex.ToString() + 
					'\n' + Ex.StackTrace) );
			}
		}

		void GetAndWriteData( Db SymHelpDb, DataTable BEDBdt )
		{
			try
			{
				// Every field is stored as text, so a DBNull column becomes an empty string. An
				// exception on any row ends the loop, keeping the rows already inserted.
				foreach ( DataRow PoploeNames in BEDBdt.Rows )
				{
					var Add = new Sql<BEDB_VersionTbl>(SymHelpDb);
					Add.AddField( BEDB_VersionTbl.BEDB_Version_vName_LTH , PoploeNames[FvName].ToString() );
					Add.AddField( BEDB_VersionTbl.BEDB_Version_vNumber_LTH , PoploeNames[FvNumber].ToString() );
					Add.AddField( BEDB_VersionTbl.BEDB_Version_vDateTime_LTH , PoploeNames[FvDateTime].ToString() );
					Add.AddField(BEDB_VersionTbl.BEDB_Version_vNotes_LTH, PoploeNames[FvNotes].ToString() );

					Add.Insert( Framework.DbException.Throw.DbException );
				}
			}
			catch (Exception Ex)
			{
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error,
					"Exception Caught: " + Ex.ToString() + 
					'\n' + Ex.StackTrace) );
			}
		}

		void WriteViews( Db SymHelpDb )
		{
			try
			{
				var tSqlBEDB_Version = new Sql(SymHelpDb, BEDB_VersionTbl.ToString());
				tSqlBEDB_Version.AddFields( 
				BEDB_VersionTbl.BEDB_Version_vName_LTH ,
				BEDB_VersionTbl.BEDB_Version_vNumber_LTH ,
				BEDB_VersionTbl.BEDB_Version_vDateTime_LTH ,
				BEDB_VersionTbl.BEDB_Version_vNotes_LTH
				);

				var gridView = new ScGridView(tSqlBEDB_Version, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\Version_LT");
				gridView.Write(SymHelpDb);
			}
			catch (Exception Ex)
			{
				Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error,
					"Exception Caught: " + Ex.ToString() + 
					'\n' + Ex.StackTrace) );
			}
		}
	}
}
