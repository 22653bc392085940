using System;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Settings stored in a file
    /// </summary>
    public class DbFileSetting
    {
        /// <summary>
        /// Get/Set the Date created
        /// </summary>
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// Get/Set the Time Zone of the computer
        /// </summary>
        public string ComputerTimeZone { get; set; }

        /// <summary>
        /// Get/Set the string for Command Line Options
        /// </summary>
        public string CmdLine { get; set; }

        /// <summary>
        /// Get/Set the Title of this database
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Get/Set the major version of the database
        /// </summary>
        public string VersionMajor { get; set; }

        /// <summary>
        /// Get/Set the Version of the database
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// Get/Set the CLR
        /// </summary>
        public App.ClrType Clr { get; set; }

        /// <summary>
        /// Get/set UIDotNet
        /// 3 = .net
        //  4 = Java
        /// </summary>
        public int UiDotNet { get; set; }


        /// <summary>
        /// Constructor
        /// </summary>
        internal DbFileSetting()
        {
            // The time zone name is taken for the creation moment, so it is the daylight name when
            // created during daylight saving.
            DateCreated = DateTime.Now;
            TimeZone timeZone = TimeZone.CurrentTimeZone;
            ComputerTimeZone = timeZone.IsDaylightSavingTime(DateCreated) ? timeZone.DaylightName : timeZone.StandardName;
            this.CmdLine = string.Empty;
            Title = string.Empty;
            VersionMajor = string.Empty;
            Version = string.Empty;
        }

        /// <summary>
        /// Write out the options
        /// </summary>
        public void Write(Db db)
        {
            // The command line and the CLR are refreshed from the running app at write time, not
            // kept from construction.
            this.CmdLine = SdConvert.FromList(App.Current.CmdLine.CommandLine, " ");
            Clr = App.Current.Clr;
            ObjectName source = new ObjectName(this);

            // Each setting is stored as its own Var entry under a key from VarFolder, with this
            // object as the source.
            DbVar.Set<DateTime>(db, VarFolder.DateCreated, DateCreated, source);
            DbVar.Set<string>(db, VarFolder.TimeZone, ComputerTimeZone, source);
            DbVar.Set<string>(db, VarFolder.CmdLine, this.CmdLine, source);
            DbVar.Set<string>(db, VarFolder.Title, Title, source);
            DbVar.Set<string>(db, VarFolder.Version, Version, source);
            DbVar.Set<string>(db, VarFolder.VersionMajor, VersionMajor, source);
            DbVar.Set<App.ClrType>(db, VarFolder.Clr, Clr, source);
        }

        /// <summary>
        /// Write out the options
        /// </summary>
        public void WriteUiDotNet(Db db, int uiDotNet)
        {
            // This is stored separately from Write, so writing the other settings never changes
            // this value.
            ObjectName source = new ObjectName(this);
            UiDotNet = uiDotNet;
            DbVar.Set<int>(db, VarFolder.UiDotNet, UiDotNet, source);
        }

        /// <summary>
        /// Read the information stored in the database file
        /// </summary>
        internal void Lookup()
        {
            // A database that cannot be opened is not an error here. All settings fall back to the
            // defaults below.
            try
            {
                using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
                {
                    Lookup(db);
                }
            }
            catch
            {
                // These defaults match the ones Lookup(Db) uses for missing entries, except the
                // time zone, which falls back to empty here.
                DateCreated = DateTime.Now;
                ComputerTimeZone = this.CmdLine = this.Title = this.Version = this.VersionMajor = "";
                Clr = App.ClrType.Microsoft;
                this.UiDotNet = 3;
            }
        }

        /// <summary>
        /// Each missing Var entry falls back on its own default, so a partly written database still
        /// loads.
        /// </summary>
        internal void Lookup(Db db)
        {
            DateCreated = DbVar.Get<DateTime>(db, VarFolder.DateCreated, DateTime.Now);
            ComputerTimeZone = DbVar.Get<string>(db, VarFolder.TimeZone, string.Empty);
            this.CmdLine = DbVar.Get<string>(db, VarFolder.CmdLine, string.Empty);
            Title = DbVar.Get<string>(db, VarFolder.Title, string.Empty);
            Version = DbVar.Get<string>(db, VarFolder.Version, string.Empty);
            VersionMajor = DbVar.Get<string>(db, VarFolder.VersionMajor, string.Empty);
            Clr = DbVar.Get<App.ClrType>(db, VarFolder.Clr, App.ClrType.Microsoft);
            // 3 is the default value, .net according to the property comment.
            UiDotNet = DbVar.Get<int>(db, VarFolder.UiDotNet, (int)3);
        }


        /// <summary>
        /// /// The folder within Var table where all the information is stored
        /// </summary>
        internal class VarFolder
        {
            /// <summary>
            /// Date Created
            /// </summary>
            internal const string DateCreated = "DateCreated.Sd";
            /// <summary>
            /// Time Zone
            /// </summary>
            internal const string TimeZone = "TimeZone.Sd";
            /// <summary>
            /// Command Line options
            /// </summary>
            internal const string CmdLine = "CmdLine.Sd";
            /// <summary>
            /// Title
            /// </summary>
            internal const string Title = "Title.Sd";
            /// <summary>
            /// Version Major
            /// </summary>
            internal const string VersionMajor = "VersionMajor.Sd";
            /// <summary>
            /// Version
            /// </summary>
            internal const string Version = "Version.Sd";
            /// <summary>
            /// Dot Net CLR
            /// </summary>
            internal const string Clr = "Clr.Sd";
            /// <summary>
            /// UI .NET or JAVA
            /// </summary>
            internal const string UiDotNet = "UiDotNet.Sd";

        }
    }
}
