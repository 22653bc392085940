/*
 * Collects the client's serdef.dat file from its config folder through a 32-bit registry view,
 * then builds a formatter over the database and this collector's script items and reads its
 * exceptions list.
 */
using System.Xml.Serialization;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Views;
using System.Data;

namespace Alvovio.Diag.Products
{
    public class ScSEPExceptions : Collector
    {        
        public override SdCmdTbl.Status Run()
        {
            ScSepDatFiles _scdat = new ScSepDatFiles(new ScSepDatFile(SystemView.Registry32, Expand.By.Data, "temp", @"%EPClient.Folder.ConfigDir%\serdef.dat", ScSepDatFile.Xslt.SerdefPassthrough));
            // Uses "ScSEPExceptions" as the command name when Name is null.
            _scdat.DirectCmd(new ObjectName(this), Name ?? "ScSEPExceptions", null);
            
            // parsing
            EPClientDataFormatter _formatter = new EPClientDataFormatter(Db, this.ScriptItemList);
            
            System.Collections.Generic.ICollection<EPClientException> _exceptions = _formatter.Exceptions;

            return SdCmdTbl.Status.Success;
        }
    }
}
