/*
 * Copies every row of the source DataPartition table into BEDB_DataPartitionTbl and then publishes
 * that table as a grid view. Run issues the query over the shared BEDB_Common connection before
 * writing, and the query, the inserts and the view each catch and log their own errors, so a
 * failure in one step does not stop the steps that follow.
 */
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using System;
using System.Data;

namespace Alvovio.Diag.Products.BEDB
{
    public class Sc_BEDbDataPartition : BEDbCmd
    {
        /// <summary>
        /// The columns come out in the order of the Fpart* indexes.
        /// </summary>
        private const string BEDBQuery = @"SELECT DataPartition.PartitionID, DataPartition.PartitionName, DataPartition.PartitionGUID from DataPartition";

        private const int FpartID = 0;
        private const int FpartNAME = 1;
        private const int FpartGUID = 2;

        /// <summary>
        /// The parameterless Run reports Success without doing anything; ScBEDB calls the
        /// two-argument overload, which does the work.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            return SdCmdTbl.Status.Success;
        }

        public override void Run(Db db, BEDB_Common BEDatbase)
        {
            try
            {
                DataTable BEDBdt = Sql.ExecuteRows(BEDatbase, BEDBQuery);
                GetAndWriteData(db, BEDBdt);
                WriteViews(db);
            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

        private void GetAndWriteData(Db SymHelpDb, DataTable BEDBdt)
        {
            try
            {
                foreach (System.Data.DataRow row in BEDBdt.Rows)
                {
                    Sql<BEDB_DataPartitionTbl> sql = new Sql<BEDB_DataPartitionTbl>(SymHelpDb);
                    // The unboxing cast succeeds only if the column holds an int; any other type
                    // throws InvalidCastException, which ends the loop at the catch below, and
                    // rows already inserted remain.
                    sql.AddField(BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionID_LTH, (int)(row[FpartID]));
                    sql.AddField(BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionName_LTH, row[FpartNAME].ToString());
                    sql.AddField(BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionGUID_LTH, row[FpartGUID].ToString());
                    sql.Insert();
                }
            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

        private void WriteViews(Db SymHelpDb)
        {
            try
            {
                Sql sql = new Sql(SymHelpDb, BEDB_DataPartitionTbl.ToString());

                sql.AddFields(
                    BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionID_LTH,
                    BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionName_LTH,
                    BEDB_DataPartitionTbl.BEDB_DataPartition_PartitionGUID_LTH);

                // Publishes the ID, name and GUID columns under the BEDB_LT node of the report
                // tree.
                new ScGridView(sql, new ObjectName(this), "Applications_LT\\Alvovio_LT\\BackupExec_LT\\BEDB_LT\\DataPartition_LT").Write(SymHelpDb);
            }
            catch (Exception ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

    }
}
