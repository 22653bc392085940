/*
 * Base class for one scan result item shown in the UI. Subclasses supply identity, hashes, status
 * and type, and fill FileInfoList through the Display helpers, which add labelled rows. File
 * details and reputation are loaded from the database the first time their properties are read,
 * through the abstract SetFileInfo and SetSmrRep. The column helpers write fixed-width text into a
 * StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
    public abstract class SmrItem : UiPropertyChange
    {
        public enum RecommendType
        {
            Remove = 0,
            Investigate,
            Good,
            Submit,
        }

        private Alvovio.Diag.Os.FileInfo _FileInfo;
        private bool _IsSelected;
        private SmrRep _SmrRep;
        
        public abstract bool CanLocate { get; }
        public abstract long FileId { get; }
        public abstract string FilePath { get; }
        public abstract string MD5 { get; }
        public abstract string Name { get; }
        public abstract bool CanCopy { get; }
        public List<SmrItemInfo> FileInfoList { get; private set; }
        public List<SmrItemScoreInfo> FileScoreList { get; private set; }
        /// <summary>
        /// Loads on first read through SetFileInfo; if that leaves the value null, every later read
        /// tries again.
        /// </summary>
        public Alvovio.Diag.Os.FileInfo FileInfo 
        {
            get 
            {
                if (_FileInfo == null)
                {
                    SetFileInfo();
                }
                return _FileInfo; 
            }
            set { _FileInfo = value; } 
        }
        public bool IsSelected { get { return _IsSelected; } set { _IsSelected = value; OnPropertyChanged("IsSelected"); } }
        public bool IsCopied { get; set; }
        public abstract SmrLpFileTbl.StatusType Status { get; }
        public string StatusStr { get { return ConvertStatusType(Status); } }
        public abstract string Type { get; }
        public abstract string SHA256 { get; }

        /// <summary>
        /// Defaults to Remove, because Remove is the zero value of RecommendType.
        /// </summary>
        public virtual RecommendType Recommend { get; set; }

        /// <summary>
        /// What the program changed besides its file (registry keys and values, boot records), as
        /// the detail view lists them. Items whose scan keeps no side effects have none.
        /// </summary>
        public virtual IList<Tables.SmrSideEffect> SideEffects
        {
            get { return new List<Tables.SmrSideEffect>(); }
        }

        /// <summary>
        /// Fills SmrRep for the given file id using its own database connection; subclasses can
        /// call it from their SetSmrRep.
        /// </summary>
        protected void SetSmrRep(long fileId)
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {

                SmrRep = SmrRep.Lookup(db, fileId);
            }
        }
        /// <summary>
        /// Like FileInfo, this loads on first read through SetSmrRep and tries again while the
        /// value stays null; DisplayReputation triggers that load.
        /// </summary>
        public SmrRep SmrRep 
        { 
            get 
            {
                if (_SmrRep == null)
                {
                    SetSmrRep();
                }
                return _SmrRep; 
            }
            set { _SmrRep = value; } 
        }
        /// <summary>
        /// Good and any value not listed give an empty string, which AddToFileInfoList drops unless
        /// that row has AppendOnEmpty set.
        /// </summary>
        public string RecommendStr { 
            get
            {
                switch (Recommend)
                {
                    case RecommendType.Investigate:
                        return "Investigate";
                    case RecommendType.Remove:
                        return "Remove";
                    case RecommendType.Submit:
                        return "Submit";
                    default:
                        return string.Empty;
                }

            }
        }

        /// <summary>
        /// Called by the FileInfo and SmrRep getters whenever the stored value is null.
        /// </summary>
        protected abstract void SetFileInfo();
        protected abstract void SetSmrRep();
        public SmrItem()
        {
            IsSelected = false;
            FileInfoList = new List<SmrItemInfo>();
            FileScoreList = new List<SmrItemScoreInfo>();

        }
        /// <summary>
        /// Adds status, recommendation and type rows, then closes the group with an
        /// SmrItemInfo(true) entry.
        /// </summary>
        protected void DisplayStatus()
        {
            AddToFileInfoList(new SmrItemInfo("Status", StatusStr));
            AddToFileInfoList(new SmrItemInfo("Recommend", RecommendStr));
            AddToFileInfoList(new SmrItemInfo("Type", this.Type.ToString()));
            AddToFileInfoList(new SmrItemInfo(true));
        }
        public abstract void FillInfoList();
        /// <summary>
        /// Does nothing when FileInfo is null. Version rows appear only if version data exists, and
        /// each group ends with an SmrItemInfo(true) entry. Empty values, such as a missing company
        /// name, are skipped by AddToFileInfoList.
        /// </summary>
        protected void DisplayFileInfo()
        {
            if (FileInfo != null)
            {
                AddToFileInfoList(new SmrItemInfo("File", FileInfo.NativePath));
                AddToFileInfoList(new SmrItemInfo("SHA256", FileInfo.SHA256));
                AddToFileInfoList(new SmrItemInfo("MD5", FileInfo.MD5));
                if (FileInfo.Version != null)
                {
                    AddToFileInfoList(new SmrItemInfo(true));
                    AddToFileInfoList(new SmrItemInfo("Company", FileInfo.Version.CompanyName));
                    AddToFileInfoList(new SmrItemInfo("Product", FileInfo.Version.ProductName));
                    AddToFileInfoList(new SmrItemInfo("Version", FileInfo.Version.Version));
                }
                AddToFileInfoList(new SmrItemInfo(true));
            }
        }

        /// <summary>
        /// A valid signature is reported on its own, without reading SmrRep. Otherwise a missing
        /// reputation gets a fixed message and a known one is translated; prevalence and the
        /// first-seen date are added only when the reputation is not Good.
        /// </summary>
        protected void DisplayReputation()
        {
            if (FileInfo != null)
            {
                if (FileInfo.SigStatus == SigStatusType.Valid)
                {
                    AddToFileInfoList(new SmrItemInfo("Reputation", "File has a valid signature."));
                }
                else if (SmrRep == null)
                {
                    AddToFileInfoList(new SmrItemInfo("Reputation", "No reputation information found for the file."));
                }
                else
                {
                    using (DbLang dbLang = App.Current.Sdb.OpenDbLang(new ObjectName()))
                    {
                        AddToFileInfoList(new SmrItemInfo("Reputation", dbLang.Text(Os.SmrLpTest.ConvertRepType(SmrRep.Rep), App.Current.Iso)));

                        if (SmrRep.Rep != SmrRepTbl.RepType.Good)
                        {
                            AddToFileInfoList(new SmrItemInfo("Prevalence", dbLang.Text(Os.SmrLpTest.ConvertPrevalenceType(SmrRep.Prevalence), App.Current.Iso), true));
                        }
                    }
                    if (SmrRep.Rep != SmrRepTbl.RepType.Good)
                    {
                        AddToFileInfoList(new SmrItemInfo("First seen", SmrRep.FirstSeen.ToShortDateString()));
                    }
                }
                
                AddToFileInfoList(new SmrItemInfo(true));
            }
        }

        /// <summary>
        /// Both unknown-risk levels map to Investigate, and any status not listed shows as Not
        /// Tested.
        /// </summary>
        public static string ConvertStatusType(SmrLpFileTbl.StatusType status)
        {
            switch (status)
            {
                case SmrLpFileTbl.StatusType.Bad: return "Bad";
                case SmrLpFileTbl.StatusType.Good: return "Good";
                case SmrLpFileTbl.StatusType.HighRiskUnknown: return "Investigate";
                case SmrLpFileTbl.StatusType.LowRiskUnknown: return "Investigate";
                case SmrLpFileTbl.StatusType.NoReputation: return "Waiting for Reputation";
                default: return "Not Tested";
            }
        }
        /// <summary>
        /// Keeps an entry when AppendOnEmpty is set or its Value is non-empty; for example, a
        /// Company row with an empty value is left out.
        /// </summary>
        protected void AddToFileInfoList(SmrItemInfo smrItemFileInfo)
        {
            bool bAdd = smrItemFileInfo.AppendOnEmpty;
            if (!bAdd)
            {
                if (!string.IsNullOrEmpty(smrItemFileInfo.Value))
                {
                    bAdd = true;
                }
            }
            if (bAdd)
            {
                FileInfoList.Add(smrItemFileInfo);
            }
        }

        /// <summary>
        /// A failure in the lookup is not reported and leaves FileInfo unchanged, so callers must
        /// handle a null FileInfo.
        /// </summary>
        protected void SetFileInfoFromDb(long fileId)
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName()))
            {
                try
                {
                    FileInfo = Alvovio.Diag.Os.FileInfo.Lookup(db, fileId);
                    // The file's folders are read (and kept) while the database is open: the path
                    // (FilePath) is made from them later.
                    string nativePath = FileInfo.NativePath;
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// Stops at the first column that is empty and lacks AppendOnEmpty, so no later column is
        /// written either, even one with text.
        /// </summary>
        protected void CreateCols(StringBuilder str, params SmrCol[] list)
        {
            foreach (SmrCol smrCol in list)
            {
                if (!smrCol.AppendOnEmpty && string.IsNullOrEmpty(smrCol.Text))
                {
                    break;
                }
                CreateCol(str, smrCol);
            }
        }
        /// <summary>
        /// Size 0 means free width, and the text is written whole. Otherwise text longer than Size
        /// - 1 is cut to its first Size - 1 characters, and text shorter than Size is padded with
        /// spaces up to Size: with Size 5, "abc" becomes "abc" plus two spaces. A line break
        /// follows when AddNewLine is set.
        /// </summary>
        private void CreateCol(StringBuilder str, SmrCol smrCol)
        {
            if (smrCol.Size == 0)
            {
                str.Append(smrCol.Text);

                if (smrCol.AddNewLine)
                {
                    str.AppendLine("");
                }
                return;
            }

            if (smrCol.Text.Length > (smrCol.Size - 1))
            {
                str.Append(smrCol.Text, 0, smrCol.Size - 1);
            }
            else
            {
                str.Append(smrCol.Text);
            }

            if (smrCol.Text.Length < smrCol.Size)
            {
                for (int i = smrCol.Text.Length; i < smrCol.Size; i++)
                {
                    str.Append(" ");
                }
            }

            if (smrCol.AddNewLine)
            {
                str.AppendLine("");
            }
        }

        /// <summary>
        /// Writes colSize spaces as an indent, then the text, with no line break.
        /// </summary>
        protected void InsertColBefore(StringBuilder str, int colSize, string txt)
        {
            for (int i = 0; i < colSize; i++)
            {
                str.Append(" ");
            }
            str.Append(txt);
        }
    }
}
