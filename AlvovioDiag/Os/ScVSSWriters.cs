using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;
using Alvovio.Diag.Framework.NativeApi.Cmd.VSSCore;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Lists the Volume Shadow Copy writers into VSSWritersTbl and publishes them as a grid view.
    /// </summary>
    public class ScVSSWriters : Collector
    {
        #region Variable (Privé)
        /// <summary>Contient le status de l'exécution du collector</summary>
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running;
        #endregion

        #region Methode (Public)
        /// <summary>Cette méthode est appelée à l'exécution du collector.</summary>
        public override SdCmdTbl.Status Run()
        {
            // Same transaction pattern as the providers collector: opened before the native call
            // and closed after the view is written.
            Sql.TransactionBegin(Db);

            // Collectes les informations sur les VSS writers.
            try
            {
                // Declare a new list instance.
                System.Collections.Generic.List<VSSWriterDat> vssWriterDataTable = new System.Collections.Generic.List<VSSWriterDat>();

                // Call the GetVSSWriters Native Cmd.
                (new GetVSSWriters()).Run(out vssWriterDataTable, 30000);

                // Loop and Load the VSS Writers into the Db.
                foreach (VSSWriterDat vssWriterItem in vssWriterDataTable)
                    WriterToDB(Db, vssWriterItem);

                // Completed also covers an empty writer list; rows that failed to insert are only
                // logged.
                _CmdStatus = SdCmdTbl.Status.Completed; // On indique que le listing des writers est terminé.
            }
            catch (Exception ex)
            {
                // Any exception from the native command, including one raised by the 30000 ms
                // timeout, ends here, and the partial results are kept.
                _CmdStatus = SdCmdTbl.Status.Failed; // On stop tout en cas d'erreur.
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace)); // Enregistre un message dans sdCmdlog.
            }

            // Affiche la table des VSS writers.
            CreateWriterView();

            Sql.TransactionEnd(Db); // Transaction plus rapide avec plusieurs insertions. Utile uniquement pour FireBird.
            return _CmdStatus;
        }
        #endregion

        #region Methode (Privé)
        /// <summary>Ajoute une ligne à VSSWritersTbl pour le VSS Writer.</summary>
        /// <param name="db">La base dans laquelle on ajoute la ligne.</param>
        /// <param name="vssWriterItem">L'élément contenant les informations sur le writer.</param>
        private void WriterToDB(Db db, VSSWriterDat vssWriterItem)
        {
            try
            {
                Sql<VSSWritersTbl> insertCmd = new Sql<VSSWritersTbl>(db);
                insertCmd.AddField(VSSWritersTbl.VSSWriterName_LTH, vssWriterItem.WriterName);
                insertCmd.AddField(VSSWritersTbl.VSSWriterId_LTH, vssWriterItem.WriterId);
                insertCmd.AddField(VSSWritersTbl.VSSInstId_LTH, vssWriterItem.InstanceId);
                // Error and State are each stored twice: the integer code for queries, and the
                // text from Append for display.
                insertCmd.AddField(VSSWritersTbl.VSSWriterErrorI, (int)vssWriterItem.Error);
                insertCmd.AddField(VSSWritersTbl.VSSWriterError_LTHD, vssWriterItem.Error.Append(Language.Type.Constante));
                insertCmd.AddField(VSSWritersTbl.VSSWriterStateI, (int)vssWriterItem.State);
                insertCmd.AddField(VSSWritersTbl.VSSWriterState_LTHD, vssWriterItem.State.Append(Language.Type.Constante));
                // Throw.Yes turns a failed insert into DbException, so only that writer is lost
                // and the loop goes on.
                insertCmd.Insert(DbException.Throw.Yes);
            }
            catch (DbException ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

        /// <summary>Créer une view de la table VSSWritersTbl.</summary>
        private void CreateWriterView()
        {
            Sql showVssWriters = new Sql(Db, VSSWritersTbl.ToString());

            // Only the text columns of error and state are shown; the integer columns are stored
            // but left out of the grid.
            showVssWriters.AddFields(VSSWritersTbl.VSSWriterName_LTH,
                                        VSSWritersTbl.VSSWriterId_LTH,
                                        VSSWritersTbl.VSSInstId_LTH,
                                        VSSWritersTbl.VSSWriterError_LTHD,
                                        VSSWritersTbl.VSSWriterState_LTHD);

            ScGridView scGridView = new ScGridView(showVssWriters, new ObjectName(this), "Os_LT\\VSS_LT\\Writers_LT");
            scGridView.Write(Db);
        }
        #endregion
    }
}
