using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.NativeApi;
using Alvovio.Diag.Framework.NativeApi.Cmd;
using Alvovio.Diag.Framework.NativeApi.Cmd.VSSCore;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// Lists the Volume Shadow Copy providers into VSSProvidersTbl and publishes them as a grid
    /// view.
    /// </summary>
    public class ScVSSProviders : Collector
    {
        #region Variable (Privé)

        /// <summary>Contient le status de l'exécution du collector</summary>
        private SdCmdTbl.Status _CmdStatus = SdCmdTbl.Status.Running;
        #endregion

        #region Methode (Public)

        /// <summary>Cette méthode est appelée à l'exécution du collector.</summary>
        public override SdCmdTbl.Status Run()
        {
            // The transaction spans the inserts and the view creation, and is closed even when the
            // enumeration throws.
            Sql.TransactionBegin(Db);

            // Effectue la tâche.
            try
            {
                // Declare a new list instance.
                System.Collections.Generic.List<VSSProviderDat> vssProviderDataTable = new System.Collections.Generic.List<VSSProviderDat>();

                // Call the GetVSSProviders Native Cmd.
                (new GetVSSProviders()).Run(out vssProviderDataTable, 30000);

                // Loop and Load the VSS Providers into the Db.
                foreach (VSSProviderDat vssProviderItem in vssProviderDataTable)
                    ProviderToDB(Db, vssProviderItem);

                // Reached only if the native call and the loop did not throw; a single row that
                // fails to insert is logged and does not change the status.
                _CmdStatus = SdCmdTbl.Status.Completed; // On indique que le listing des providers est terminé.
            }
            catch (Exception ex)
            {
                // Rows already inserted before the exception stay in the database; the view is
                // still written below.
                _CmdStatus = SdCmdTbl.Status.Failed; // On stop tout en cas d'erreur.
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace)); // Enregistre un message dans sdCmdlog.
            }

            // Affiche la table des VSS providers.
            CreateProviderView();

            Sql.TransactionEnd(Db); // Transaction plus rapide avec plusieurs insertions. Utile uniquement pour FireBird.
            return _CmdStatus;
        }
        #endregion

        #region Methode (Privé)

        /// <summary>Ajoute une ligne à VSSProvidersTbl pour le VSS Provider.</summary>
        /// <param name="db">La base dans laquelle on ajoute la ligne.</param>
        /// <param name="vssProviderItem">L'élément contenant les informations sur le provider.</param>
        private void ProviderToDB(Db db, VSSProviderDat vssProviderItem)
        {
            try
            {
                Sql<VSSProvidersTbl> insertCmd = new Sql<VSSProvidersTbl>(db);
                insertCmd.AddField(VSSProvidersTbl.VSSProviderName_LTH, vssProviderItem.ProviderName);
                insertCmd.AddField(VSSProvidersTbl.VSSProviderId_LTH, vssProviderItem.ProviderID);
                insertCmd.AddField(VSSProvidersTbl.VSSProviderType_LTH, vssProviderItem.ProviderType);
                insertCmd.AddField(VSSProvidersTbl.VSSProviderVersion_LTH, vssProviderItem.ProviderVer);
                // Throw.Yes makes insert errors arrive as DbException so the catch below can log
                // them and continue with the next provider.
                insertCmd.Insert(DbException.Throw.Yes);
            }
            catch (DbException ex)
            {
                Log(new CmdLogEntry(new ObjectName(this), SdCmdLogTbl.EntryType.Error, "Exception Caught: " + ex.ToString() + '\n' + ex.StackTrace));
            }
        }

        /// <summary>Créer une view de la table VSSProvidersTbl.</summary>
        private void CreateProviderView()
        {
            Sql showVssProviders = new Sql(Db, VSSProvidersTbl.ToString());

            showVssProviders.AddFields(VSSProvidersTbl.VSSProviderName_LTH,
                                        VSSProvidersTbl.VSSProviderId_LTH,
                                        VSSProvidersTbl.VSSProviderType_LTH,
                                        VSSProvidersTbl.VSSProviderVersion_LTH);

            // The view path is the key under which the grid is shown; it must stay different from
            // the writers' path.
            ScGridView scGridView = new ScGridView(showVssProviders, new ObjectName(this), "Os_LT\\VSS_LT\\Providers_LT");
            scGridView.Write(Db);
        }
        #endregion
    }
}
