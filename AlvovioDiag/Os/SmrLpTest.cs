/*
 * Runs load-point tests on untested files, writing one SmrLpTest row with a score for each test,
 * then totals those scores into a status for each file. Test works inside one database
 * transaction, and the signature test runs for every file. Only unsigned files get the reputation
 * test, and only those with no reputation row or a NotEnough reputation go on to the date, size,
 * OS-protection, version and double-extension tests. CalculateLPScore then sums the stored scores
 * for the file and picks Malware, Submit, Investigate or Good, with a source of Reputation, File
 * or Calculated. Every test row must be written before that sum, because the total is read back
 * from SmrLpTestTbl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
{
    /// <summary>
    /// SmrLpTest
    /// 
    /// This class runs the load point tests on files not yet tested and
    /// calculates a load point score for each of them.
    /// </summary>
    public class SmrLpTest
    {
        const int LP_CHK_FILE_LASTDAYS = (int)-60;

        const int LP_FILE_NOGUID = (int)-300; // use this if the user does not have an eliminator.guid file
        const int LP_FILE_CERT_BAD = (int)-200; // if the argument is bad we can't know the malware author
        const int LP_FILE_CERT_NONE = (int)-50; // this would stop the user if the file was an ok eliminator
        const int LP_FILE_SIZE_BAD = (int)-50; // This does not necessarily mean that the file is bad, but it is weird
        const int LP_FILE_VERS_NONE = (int)-50; // file should have a version
        const int LP_FILE_VERS_1 = (int)-30; // if its 1, this could be ok, but question the version.
        const int LP_FILE_COMPANY_BAD = (int)-50;
        const int LP_FILE_EXT_BAD = (int)-105;
        const int RepUnproven = (int)0;

        /// <summary>
        /// A trusted reputation outweighs the -50 unsigned penalty, so such files total 150 or 250
        /// when no other tests follow.
        /// </summary>
        const int RepTrustSome = (int)200;
        const int RepAlvovioTrusted = (int)300;

        const int RepNoTrustSome = (int)-400;
        const int RepNoTrustMany = (int)-500;
        const int LP_REGVALUE_POS = (int)-20;
        const int LP_FILE_PROTECTED = 250;
        const int LP_FILE_CERT_GOOD = 250;
        const int LP_FILE_SIZE_GOOD = 0;
        const int LP_FILE_SIZE_GOOD_SMALL = 100;
        /// <summary>
        /// This is the highest date score, and doubled it is the day cut-off in ScoreFileDate.
        /// </summary>
        const int LP_CHK_FILE_GREATER_LASTDAYS = 150;
        const int LP_CHK_FILE_LASTGOODDAYS = 60;

        /// <summary>
        /// For the date and size tests Yes marks the suspicious outcome; for the signature,
        /// OS-protection and version tests Yes marks the good one.
        /// </summary>
        const string LpTestYes = "Yes_LT";
        const string LpTestNo = "No_LT";

        public void Test()
        {
            using (Db db = App.Current.Sdb.OpenDb(new ObjectName(this)))
            {

                // Start a transaction so we don't incrememnt the Sdid
                Sql.TransactionBegin(db);

                // Now test for load points with SMR.
                List<SmrLpFile> files = SmrLpFile.LookupListNotTested(db);
                // The bar counts one step per untested file, and each step is labelled with that
                // file's native path.
                App.Current.ProgressSubItem.Reset(Progress.ModeType.Bar, "Running Load Point Tests", Convert.ToInt32(files.Count));

                foreach (SmrLpFile smrLpFile in files)
                {
                    // FileInfo supplies the signature status, dates, size, protection flag and
                    // version that the tests read.
                    FileInfo fileInfo = FileInfo.Lookup(db, smrLpFile.FileId);
                    App.Current.ProgressSubItem.Increment(fileInfo.NativePath);
                    // rep stays NotEnough unless NeedMoreTests replaces it, so a validly signed
                    // file reaches CalculateLPScore with NotEnough and can never be marked Malware
                    // from reputation.
                    SmrRepTbl.RepType rep = SmrRepTbl.RepType.NotEnough;

                    bool isFileSigValid = IsFileSigValid(db, fileInfo);

                    if (!isFileSigValid)
                    {
                        // NeedMoreTests always writes the reputation row; true means the
                        // reputation decided nothing, so the heuristic tests are added.
                        if (NeedMoreTests(db, fileInfo, out rep))
                        {
                            WasFileRecentlyChanged(db, fileInfo);
                            IsFileSize(db, fileInfo);
                            IsFileOSProtected(db, fileInfo);
                            IsFileVersion(db, fileInfo);
                            // The double-extension check builds its own test row, which is written
                            // like the others.
                            new LpaTests().IsFileDoubleExt(fileInfo).Write(db);
                        }

                    }

                    // This must run after every test for the file has been written, because the
                    // score is summed from the stored rows.
                    CalculateLPScore(db, smrLpFile, rep, isFileSigValid);
                }

                Sql.TransactionEnd(db);
            }
        }

        /// <summary>
        /// Valid writes +250 with Yes and returns true; NotSigned and every other status write the
        /// same -50 row with No and return false.
        /// </summary>
        private bool IsFileSigValid(Db db, FileInfo file)
        {
            bool fileSigValid = false;
            switch (file.SigStatus)
            {
                case SigStatusType.Valid:
                    new Tables.SmrLpTest(file.UID, LP_FILE_CERT_GOOD, "FileSigValidTest_LT", "ValidSig_LT", LpTestYes).Write(db);
                    fileSigValid = true;
                    break;
                case SigStatusType.NotSigned:
                    new Tables.SmrLpTest(file.UID, LP_FILE_CERT_NONE, "FileSigValidTest_LT", "SigNotPresent_LT", LpTestNo).Write(db);
                    break;
                default:
                    new Tables.SmrLpTest(file.UID, LP_FILE_CERT_NONE, "FileSigValidTest_LT", "SigNotPresent_LT", LpTestNo).Write(db);
                    break;
            }
            return fileSigValid;
        }

        /// <summary>
        /// NotEnough and any unlisted value fall to the not-enough key.
        /// </summary>
        public static string ConvertRepType(SmrRepTbl.RepType type)
        {
            switch (type)
            {
                case SmrRepTbl.RepType.NoTrustMany:
                    return "RepNoTrustManyStr_LT";
                case SmrRepTbl.RepType.NoTrustSome:
                    return "RepNoTrustSomeStr_LT";
                case SmrRepTbl.RepType.SymentecTrusted:
                    return "RepSymTrustedStr_LT";
                case SmrRepTbl.RepType.TrustSome:
                    return "RepSomeTrustStr_LT";
                default:
                    return "RepNotEnoughStr_LT";
            }
        }

        /// <summary>
        /// Only Few and Many have keys; any other prevalence yields an empty string.
        /// </summary>
        public static string ConvertPrevalenceType(SmrRepTbl.PrevalenceType type)
        {
            switch (type)
            {
                case SmrRepTbl.PrevalenceType.Few:
                    return "RepPrevalenceFew_LT";
                case SmrRepTbl.PrevalenceType.Many:
                    return "RepPrevalenceMany_LT";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Writes the reputation row and reports whether the heuristic tests should follow. With no
        /// SmrRep row the score is 0 and the answer is true. With a row, NotEnough also scores 0
        /// and returns true. Trusted values score +300 or +200 and distrusted ones -400 or -500,
        /// all returning false. An unlisted value scores 0 with an empty result and also returns
        /// false.
        /// </summary>
        private bool NeedMoreTests(Db db, FileInfo file, out SmrRepTbl.RepType rep)
        {
            bool needOtherTest = true;
            rep = SmrRepTbl.RepType.NotEnough;

            int score = 0;
            string strTest = string.Empty;
            string result = string.Empty;

            SmrRep smrRep = SmrRep.Lookup(db, file.UID);

            if (smrRep != null)
            {
                rep = smrRep.Rep;

                StringBuilder strB = new StringBuilder();
                needOtherTest = false;

                switch (smrRep.Rep)
                {
                    case SmrRepTbl.RepType.NotEnough:
                        score = RepUnproven;
                        strTest = ConvertRepType(SmrRepTbl.RepType.NotEnough);
                        result = "RepUnproven_LT";
                        needOtherTest = true;
                        break;
                    case SmrRepTbl.RepType.SymentecTrusted:
                        score = RepAlvovioTrusted;
                        strTest = ConvertRepType(SmrRepTbl.RepType.SymentecTrusted);
                        result = "RepSymTrusted_LT";
                        break;
                    case SmrRepTbl.RepType.TrustSome:
                        score = RepTrustSome;
                        strB.Append(ConvertRepType(SmrRepTbl.RepType.TrustSome));
                        result = "RepSomeTrust_LT";
                        break;
                    case SmrRepTbl.RepType.NoTrustSome:
                        score = RepNoTrustSome;
                        strB.Append(ConvertRepType(SmrRepTbl.RepType.NoTrustSome));
                        result = "RepNoTrust_LT";
                        break;
                    case SmrRepTbl.RepType.NoTrustMany:
                        score = RepNoTrustMany;
                        strB.Append(ConvertRepType(SmrRepTbl.RepType.NoTrustMany));
                        result = "RepNoTrust_LT";
                        break;
                    default:
                        break;
                }

                // For any decided reputation, the detail text becomes whatever the builder holds,
                // followed by a line break, an optional prevalence line and the first-seen date.
                if (smrRep.Rep != SmrRepTbl.RepType.NotEnough)
                {
                    strB.AppendLine();

                    switch (smrRep.Prevalence)
                    {
                        case Tables.SmrRepTbl.PrevalenceType.Few:
                            strB.AppendLine(ConvertPrevalenceType(SmrRepTbl.PrevalenceType.Few));
                            break;
                        case Tables.SmrRepTbl.PrevalenceType.Many:
                            strB.AppendLine(ConvertPrevalenceType(SmrRepTbl.PrevalenceType.Many));
                            break;
                        default:
                            break;
                    }

                    strB.Append("RepFileSeen_LT");
                    strB.Append(" " + smrRep.FirstSeen.ToShortDateString());

                    strTest = strB.ToString();

                }
            }
            else
            {
                score = 0;
                strTest = "RepUnprovenStr_LT";
                result = "RepUnproven_LT";
            }

            new Tables.SmrLpTest(file.UID, score, "FileRepTest_LT", strTest, result).Write(db);

            return needOtherTest;
        }

        /// <summary>
        /// Chooses a status in priority order. A distrusted reputation gives Malware from
        /// Reputation whatever the total. Otherwise a total of -100 or less gives Submit, and -99
        /// to -1 gives Investigate. A non-negative total stays Good, with source File if signed,
        /// Reputation if trusted, and Calculated otherwise.
        /// </summary>
        private void CalculateLPScore(Db db, SmrLpFile smrLpFile, SmrRepTbl.RepType rep, bool isFileSigValid)
        {
            // The file id is formatted into the SQL text, and the sum covers every SmrLpTestTbl
            // row stored for that id.
            string strSum = string.Format("select sum(Score_LTH) from SmrLpTestTbl where FileIdFK='{0}'", smrLpFile.FileId);
            try
            {
                // A signed file adds only the +250 signature row in this pass, so it totals 250
                // and is Good from File. An unsigned TrustSome file totals -50 plus 200, which is
                // 150 and Good from Reputation. An unsigned NoTrustSome file totals -450 and is
                // still marked Malware by the first branch.
                int tmpTotal = Sql.ExecuteScalar<int>(db, strSum);
                SmrLpFileTbl.StatusType status = SmrLpFileTbl.StatusType.Good;
                //What really gives us a black signal in this programm is reputation 
                //it means we found the same file already. Very consistent.
                SmrLpFileTbl.StatusSourceType sourceStatus = SmrLpFileTbl.StatusSourceType.Calculated;

                if ((rep == SmrRepTbl.RepType.NoTrustMany) || (rep == SmrRepTbl.RepType.NoTrustSome))
                {
                    //we definitely know this to be bad file because of its reputation
                    status = SmrLpFileTbl.StatusType.Malware;
                    sourceStatus = SmrLpFileTbl.StatusSourceType.Reputation;
                }
                else if (tmpTotal < -99)
                {
                    status = SmrLpFileTbl.StatusType.Submit;
                }
                else if (tmpTotal < 0)
                {
                    status = SmrLpFileTbl.StatusType.Investigate;
                }
                else if (isFileSigValid)
                {
                    //we certainly know this to be good file because it was signed
                    sourceStatus = SmrLpFileTbl.StatusSourceType.File;
                }
                else if ((rep == SmrRepTbl.RepType.SymentecTrusted) || (rep == SmrRepTbl.RepType.TrustSome))
                {
                    //we certainly know this to be good file because we have seen it a lot now.
                    sourceStatus = SmrLpFileTbl.StatusSourceType.Reputation;
                }

                // A DbException from the sum or the update is swallowed, so this file's status
                // stays as it was.
                smrLpFile.UpdateScore(db, status, sourceStatus, tmpTotal);
            }
            catch (DbException)
            { }
        }

        /// <summary>
        /// Is The File Recently Changed (Modified or Created)
        /// </summary>
        /// <param name="db"></param>
        /// <param name="file"></param>
        private void WasFileRecentlyChanged(Db db, FileInfo file)
        {
            DateTime scoreDate;
            string strCreated = string.Empty;

            // The later of the two dates is scored, and a tie uses the modified date. A negative
            // score, meaning the file is under 150 days old, records Yes.
            if (file.TimeCreated > file.TimeModified)
            {
                scoreDate = file.TimeCreated;
                strCreated = "created";
            }
            else
            {
                scoreDate = file.TimeModified;
                strCreated = "modified";
            }

            int score = ScoreFileDate(scoreDate);

            string result = (score < 0 ? LpTestYes : LpTestNo);

            string strTest = string.Format(
                "Created date: {1}{0} Modified date: {2}{0}The {3} date was used for scoring.",
                Environment.NewLine,
                file.TimeCreated.ToShortDateString(),
                file.TimeModified.ToShortDateString(),
                strCreated);

            new Tables.SmrLpTest(file.UID, score, "Was the file recently created or modified?", strTest, result).Write(db);
        }

        /// <summary>
        /// Returns the age in days minus 150 for files younger than 300 days, else a flat 150. For
        /// example, 10 days gives -140, 150 days gives 0, 299 days gives 149 and 400 days gives
        /// 150. A date 5 whole days in the future gives -5 days, which scores -155.
        /// </summary>
        int ScoreFileDate(DateTime scoreDate)
        {
            int score = LP_CHK_FILE_GREATER_LASTDAYS;
            int score_rv = score;

            TimeSpan date = DateTime.Now.Subtract(scoreDate);
            if (date.Days < score * 2)
            {
                score_rv = date.Days - score;
            }

            return score_rv;
        }

        /// <summary>
        /// A size under 50000 scores +100 with No, 50000 up to 499999 scores -50 with Yes, and
        /// 500000 or more scores 0 with No. The detail text is the formatted size.
        /// </summary>
        private void IsFileSize(Db db, FileInfo file)
        {
            int score = 0;

            string result = LpTestNo;

            //we know a trojan can be smalller than 50K
            if (file.Size < 50000)
            {
                score = LP_FILE_SIZE_GOOD_SMALL;
            }
            else if (file.Size < 500000)
            {
                score = LP_FILE_SIZE_BAD;
                result = LpTestYes;
            }

            new Tables.SmrLpTest(file.UID, score, "Is the file size between 50KB and 500 KB?", SdConvert.FormatSize(System.Convert.ToInt64(file.Size)), result).Write(db);
        }

        /// <summary>
        /// A row is written either way: +250 with Yes when the protection flag is set, else 0 with
        /// No.
        /// </summary>
        private void IsFileOSProtected(Db db, FileInfo file)
        {
            int score = 0;
            string result = LpTestNo;

            if (file.IsProtected)
            {
                score = LP_FILE_PROTECTED;
                result = LpTestYes;
            }

            new Tables.SmrLpTest(file.UID, score, "Is the file protected by the OS?", string.Empty, result).Write(db);
        }

        private void IsFileVersion(Db db, FileInfo file)
        {
            string strVers = string.Empty;
            List<string> badFileVer = new List<string> {"1", "1.0", 
                                                        "1.0.0", "1.0.0.1"};
            int score = 0;
            string result = LpTestYes;
            if ((file.Version == null) || string.IsNullOrEmpty(file.Version.Version))
            {
                score = LP_FILE_VERS_NONE;
                result = LpTestNo;
            }
            else
            {
                strVers = file.Version.Version;
                foreach (string ver2 in badFileVer)
                {
                    if (file.Version.Version.Equals(ver2))
                    {
                        score = LP_FILE_VERS_1;
                        result = LpTestNo;
                        break;
                    }

                }
            }

            new Tables.SmrLpTest(file.UID, score, "Is the file version present?", strVers, result).Write(db);
        }
    }
}
