using System.IO;

using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// The .7z key file of a debug reboot: the session database packed beside its temp file.
    /// </summary>
    static class UserSdbKey7Z
    {
        /// <summary>
        /// With create, packs the session database into keyFile (null: the temp file's name plus
        /// .7z); without, deletes that file if it is there.
        /// </summary>
        public static void CreateKeyOut7Z(this UserSdb sdb, string keyFile, bool create)
        {
            keyFile = keyFile ?? sdb.FileNameInTemp + ".7z";
            if (create)
            {
                new St7z(keyFile).AddFile(sdb.FileNameInTemp);
            }
            else if (File.Exists(keyFile))
            {
                File.Delete(keyFile);
            }
        }
    }
}
