using System.IO;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// The session database of this run (App.Current.Sdb): created from the template in the
    /// execution directory, reopened after a reboot, or read from a saved file.
    /// </summary>
    public class UserSdb : DbFile
    {
        #region Methods

        /// <summary>
        /// Opens the database within
        /// </summary>
        public Db OpenDb()
        {
            return OpenDb(new ObjectName());
        }

        /// <summary>
        /// Opens the database within for language lookups
        /// </summary>
        public DbLang OpenDbLang()
        {
            return OpenDbLang(new ObjectName());
        }

        /// <summary>
        /// Called after the file is created: stores the settings of this run in it.
        /// </summary>
        public override void Create()
        {
            using (Db db = OpenDb(new ObjectName(this)))
            {
                Settings.Write(db);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The session database of the running app
        /// </summary>
        public static UserSdb Current
        {
            get { return (App.Current != null) ? App.Current.Sdb : null; }
        }

        /// <summary>
        /// Is there a database file to work on
        /// </summary>
        public bool IsPresent
        {
            get { return !string.IsNullOrEmpty(FileNameInTemp) && File.Exists(FileNameInTemp); }
        }

        /// <summary>
        /// Set when data has been collected into the database since it was created or read
        /// </summary>
        public bool IsDirty
        {
            get;
            set;
        }

        #endregion
    }
}
