/*
 * Holds helpers for product code: reading a version line from a file, opening the Enforce Oracle
 * database, and listing the recognized product versions. Both I/O helpers swallow every exception
 * and return null instead.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    class Utils
    {
        /// <summary>
        /// Returns the file's first line, or null for an empty file (ReadLine returns null at the
        /// end of the stream) or when opening or reading throws.
        /// </summary>
        internal static string GetVersionFromFile(string filename)
        {
            try
            {
                using (StreamReader sr = new StreamReader(filename))
                {
                    string line = sr.ReadLine();
                    return line;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Opens a DbAccess matching the app's 64-bit or 32-bit architecture. Alias and user come
        /// from the Enforce product variables, and the password comes from the app variable
        /// "Enforce.Password". It returns the open connection, which the caller must Close, or null
        /// when opening fails or throws.
        /// </summary>
        internal static DbAccess GetOraDb(Db db)
        {
            try
            {
                bool isx64 = App.Current.Architecture == SdOs.OsArchitecture.Architecture64bit;
                DbAccess oraDb = new DbAccess(isx64);
                string alias = SdProdVar.Get<string>(db, EnforceVar.DBAlias, "Enforce");
                string user = SdProdVar.Get<string>(db, EnforceVar.DBUser, "Enforce");
                string password = App.Current.VarList.Get<string>("Enforce.Password");
                if (oraDb != null && oraDb.Open(alias, "protect", user, password))
                {
                    return oraDb;
                }
                return null;
            }
            catch (Exception)
            {
            }
            return null;
        }

        public static List<SdProdVersion> GetRecognizedVersions(string ShortName, string Name)
        {
            List<SdProdVersion> versions = new List<SdProdVersion>();
            
            versions.Add(new SdProdVersion( ShortName, "11.6.0.0", Name, SdProdVersionTbl.VersionStatus.Latest ));
            versions.Add(new SdProdVersion(ShortName, "11.5.1.0", Name, SdProdVersionTbl.VersionStatus.Obsolete));
            versions.Add(new SdProdVersion(ShortName, "11.5.0.0", Name, SdProdVersionTbl.VersionStatus.Obsolete));
            versions.Add(new SdProdVersion(ShortName, "11.1.0.0", Name, SdProdVersionTbl.VersionStatus.Obsolete));
            versions.Add(new SdProdVersion(ShortName, "11.0.0.0", Name, SdProdVersionTbl.VersionStatus.Obsolete));
            versions.Add(new SdProdVersion(ShortName, "10.5.0.0", Name, SdProdVersionTbl.VersionStatus.Obsolete2));
            versions.Add(new SdProdVersion(ShortName, "10.0.0.0", Name, SdProdVersionTbl.VersionStatus.Obsolete2));
            return versions;
        }
    }
}
