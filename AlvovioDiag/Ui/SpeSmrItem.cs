/*
 * Presents one SmrProgram from the SMR engine as an SmrItem for the UI. The constructor derives a
 * recommendation from Status and decides whether the target can be located. Status, hashes, side
 * effects and reputation are fetched from the engine on each access rather than stored. GetStatus,
 * DisplayReputation and SetSmrRep each query the file's reputation, and both GetStatus and
 * DisplayReputation treat a first-seen year of 1601 as no reputation. Text reports are built as
 * label/value rows through CreateCols, with labels padded to Col0Size.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using ProgramType = Alvovio.Diag.Framework.Smr.ProgramType;

namespace Alvovio.Diag.Ui
{
    public class SpeSmrItem : SmrItem
    {
        /// <summary>
        /// Width of the label column for report rows; DisplaySideEffect uses its own width of 17.
        /// </summary>
        private const int Col0Size = 12;
        private string _Info;
        /// <summary>
        /// Chosen from the program type in the constructor. SetCanLocate can override it later, and
        /// CanCopy follows it.
        /// </summary>
        private bool _CanLocate;

        public SmrProgram SmrProgram { get; set; }

        public override string Name
        {
            get {
                var type = SmrProgram.Type;
                // Returns only the file-name part of Target, so a Target of C:\Tools\tool.exe
                // gives tool.exe.
                return Path.GetFileName(SmrProgram.Target);
            }
        }

        /// <summary>
        /// Recomputed through GetStatus on every read, so each access may query reputation again;
        /// the constructor reads it once.
        /// </summary>
        public override SmrLpFileTbl.StatusType Status { 
            get { 
                return GetStatus(); 
            } 
        }

        public override string Type {
            get { return Framework.Smr.Convert(SmrProgram.Type); }
        }

        public override bool CanLocate {
            get {
                return _CanLocate;
            }
        }

        public override bool CanCopy {
            get {
                return CanLocate;
            }
        }

        public override long FileId {
            get {
                return 0;
            }
        }

        public override string FilePath {
            get {
                return SmrProgram.Target;
            }
        }

        /// <summary>
        /// Read from the engine, with the type named as SpeSave stores it; the rows are not saved.
        /// </summary>
        public override System.Collections.Generic.IList<Tables.SmrSideEffect> SideEffects {
            // Builds a new list on each get. Every row gets id 0 and the side-effect type's enum
            // name.
            get {
                var sideEffects = new System.Collections.Generic.List<Tables.SmrSideEffect>();
                foreach (Framework.Win.SMR.SmrSideEffect sideEffect in SmrProgram.GetSideEffects()) {
                    sideEffects.Add(new Tables.SmrSideEffect(0, sideEffect.Target, sideEffect.Type.ToString()));
                }
                return sideEffects;
            }
        }

        public SpeSmrItem(SmrProgram smrProgram)
        {
            SmrProgram = smrProgram;

            // Trusted gives Good and Untrusted gives Remove; Suspicious or any other status gives
            // Investigate. For example, a Security_Risk program whose first-seen year is 1601 maps
            // to Suspicious, so it gets Investigate rather than Remove.
            var status = Status;
            switch (status) {
                case SmrLpFileTbl.StatusType.Trusted:
                    Recommend = SmrItem.RecommendType.Good;
                    break;
                case SmrLpFileTbl.StatusType.Untrusted:
                    Recommend = SmrItem.RecommendType.Remove;
                    break;
                default:
                    Recommend = SmrItem.RecommendType.Investigate;
                    break;
            }

            // Unknown programs and the blacklist and whitelist types cannot be located; every
            // other type can.
            var type = SmrProgram.Type;
            switch (type) {
                case ProgramType.Unknown:
                case ProgramType.AlvovioBlacklist:
                case ProgramType.AlvovioWhitelist:
                    _CanLocate = false;
                    break;
                default:
                    _CanLocate = true;
                    break;
            }
        }

        public void SetCanLocate(bool canLocate)
        {
            _CanLocate = canLocate;
        }

        public override string SHA256
        {
            get { return ConvertHash(HashAlgorithm.Sha256); }
        }

        public override string MD5
        {
            get { return ConvertHash(HashAlgorithm.MD5); }
        }

        private string ConvertHash(HashAlgorithm hashAlgo)
        {
            // If the file target cannot be obtained, the result is an empty string instead of a
            // hash.
            try {
                SmrFileTarget file = SmrProgram.AsFileTarget();
                return ConvertHash(hashAlgo, file);
            } catch (Exception) {
            }
            return string.Empty;
        }

        public static string ConvertHash(HashAlgorithm hashAlgo, SmrFileTarget file)
        {
            try {
                byte[] hash = file.GetFileHash(hashAlgo);
                // BitConverter gives "0A-1B-FF", and removing the dashes leaves uppercase hex
                // "0A1BFF". A failed hash read returns an empty string.
                return BitConverter.ToString(hash).Replace("-", "");
            }
            catch (Exception) {
            }
            return string.Empty;
        }

        /// <summary>
        /// Only Security_Risk maps to Untrusted. Unlisted dispositions fall back to Suspicious, the
        /// same as Suspicious itself.
        /// </summary>
        public static SmrLpFileTbl.StatusType ConvertDisposition(ProgramDisposition disposition)
        {
            switch (disposition) {
                case ProgramDisposition.Security_Risk:
                    return SmrLpFileTbl.StatusType.Untrusted;

                case ProgramDisposition.Suspicious:
                    return SmrLpFileTbl.StatusType.Suspicious;

                case ProgramDisposition.Known_Good:
                case ProgramDisposition.User_Risk_Accepted:
                    return SmrLpFileTbl.StatusType.Trusted;

                default:
                    return SmrLpFileTbl.StatusType.Suspicious;
            }
        }

        public static string ConvertSmrReason(SmrReason reason)
        {
            switch (reason) {
                case SmrReason.Content: return "Content";
                case SmrReason.External: return "External";
                case SmrReason.Hidden: return "Hidden";
                case SmrReason.KownProduct: return "Target Name";
                case SmrReason.NotSuspicious: return "Not suspicous";
                case SmrReason.Reputation: return "Target's reputation";
                case SmrReason.Signed: return "Target is signed";
                case SmrReason.Unsure: return "Unsure";
                default:
                    // Reasons without a label show their enum name after a fixed prefix.
                    return "Unknown reason: " + reason.ToString();
            }
        }

        private SmrLpFileTbl.StatusType GetStatus()
        {
            ProgramDisposition disposition = SmrProgram.Disposition;

            // Only non-process programs consult reputation. With a first-seen year of 1601,
            // Security_Risk and Suspicious both come back as Suspicious. Every other case,
            // including a failed reputation lookup, goes through ConvertDisposition.
            if (SmrProgram.Type != ProgramType.Process) {
                SmrReputation reputation = null;
                try {
                    SmrFileTarget file = SmrProgram.AsFileTarget();
                    reputation = file.GetReputationInformation();
                    if (reputation.FirstSeen.Year == 1601) {
                        if (SmrProgram.Disposition == ProgramDisposition.Security_Risk ||
                            SmrProgram.Disposition == ProgramDisposition.Suspicious )
                        {
                            return SmrLpFileTbl.StatusType.Suspicious;
                        }
                    }
                } catch (Exception ) {
                    ;
                }
            }
            return ConvertDisposition(disposition);
        }

        public override void FillInfoList()
        {
            DisplayStatus();
            DisplayFileInfo();
            DisplayReputation();
        }

        protected override void SetFileInfo()
        {
            FileInfoTester fileInfo = new FileInfoTester();
            fileInfo.NativePathSet = FilePath;
            fileInfo.SHA256Set = SHA256;
            fileInfo.MD5Set = MD5;
            SetVersion(fileInfo);
            // Every item is reported as Unsigned, whatever the file is.
            fileInfo.SigStatusSet = SigStatusType.Unsigned;

            FileInfo = fileInfo;
        }

        private void SetVersion(FileInfoTester fileInfo)
        {
            // Version info is read only for non-process programs; any failure leaves the version
            // fields as FileInfoTester had them.
            if (SmrProgram.Type != ProgramType.Process) {
                try {
                    SmrFileTarget file = SmrProgram.AsFileTarget();
                    FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(file.FileSystemPath);
                    fileInfo.VersionSet(ver.CompanyName, ver.ProductName, ver.FileVersion);
                } catch (Exception) {
                    ;
                }
            }
        }

        protected override void SetSmrRep()
        {
            // SmrRep gets id 0, the converted score, the first-seen time and the prevalence band.
            // For processes, or when the lookup fails, SmrRep keeps whatever value it already had.
            if (SmrProgram.Type != ProgramType.Process) {
                try {
                    SmrFileTarget file = SmrProgram.AsFileTarget();
                    SmrReputation reputation = file.GetReputationInformation();
                    SmrRep = new SmrRep(0, SmrFileRep.Reputation(reputation.Reputation), reputation.FirstSeen, SmrFileRep.Prevelance(reputation.PrevalenceBand));
                } catch (Exception) {
                    ;
                }
            }
        }

        private string GetInfo()
        {
            if (string.IsNullOrEmpty(_Info)) {
                StringBuilder str = new StringBuilder();

                DisplayStatus(str);
                DisplayFileInfo(str);
                DisplayReputation(str);
                DisplaySideEffects(str);

                _Info = str.ToString();
            }
            return _Info;
        }

        private void DisplayStatus(StringBuilder str)
        {
            CreateCols(str, new SmrCol(Col0Size, "Status"), new SmrCol(StatusStr, true));
            // The Recommend row appears only when RecommendStr has text. Blank lines separate the
            // status rows from the Type row.
            if (!string.IsNullOrEmpty(RecommendStr)) {
                CreateCols(str, new SmrCol(Col0Size, "Recommend"), new SmrCol(RecommendStr, true));
            }
            CreateCols(str, new SmrCol(Col0Size, "Reason"), new SmrCol(ConvertSmrReason(SmrProgram.Reason), true));
            str.AppendLine("");

            CreateCols(str, new SmrCol(Col0Size, "Type"), new SmrCol(Type.ToString(), true));
            str.AppendLine("");
        }

        private void DisplayFileInfo(StringBuilder str)
        {
            CreateCols(str, new SmrCol(Col0Size, "Target"), new SmrCol(SmrProgram.Target, true));

            // If AsFileTarget fails, only the Target row and a trailing blank line remain. A
            // version lookup failure drops just the Company, Product and Version rows.
            try {
                SmrFileTarget file = SmrProgram.AsFileTarget();
                CreateCols(str, new SmrCol(Col0Size, "SHA256"), new SmrCol(SHA256, true));
                CreateCols(str, new SmrCol(Col0Size, "MD5"), new SmrCol(MD5, true));
                str.AppendLine("");

                try {
                    FileVersionInfo ver = System.Diagnostics.FileVersionInfo.GetVersionInfo(file.FileSystemPath);
                    if (ver != null) {
                        CreateCols(str, new SmrCol(Col0Size, "Company"), new SmrCol(ver.CompanyName, true));
                        CreateCols(str, new SmrCol(Col0Size, "Product"), new SmrCol(ver.ProductName, true));
                        CreateCols(str, new SmrCol(Col0Size, "Version"), new SmrCol(ver.FileVersion, true));
                    }
                } catch (Exception) {
                    ;
                }

            } catch (Exception) {
                ;
            }

            str.AppendLine("");
        }

        private void DisplayReputation(StringBuilder str)
        {
            if (SmrProgram.Type != ProgramType.Process) {
                SmrReputation reputation = null;
                try {
                    SmrFileTarget file = SmrProgram.AsFileTarget();
                    reputation = file.GetReputationInformation();
                    // Adds either a one-line notice or three rows, then a blank line. An exception
                    // partway through ends the block, keeping any rows already added. Processes
                    // get no block at all.
                    if (reputation.FirstSeen.Year == 1601) {
                        str.AppendLine("File does not have a reputation.");
                    } else {
                        CreateCols(str, new SmrCol(Col0Size, "Reputation"), new SmrCol(Reputation(reputation.Reputation), true));
                        CreateCols(str, new SmrCol(Col0Size, "Prevalence"), new SmrCol(Prevalence(reputation.PrevalenceBand), true));
                        CreateCols(str, new SmrCol(Col0Size, "First Seen"), new SmrCol(reputation.FirstSeen.ToString(), true));
                    }
                    str.AppendLine("");
                } catch (Exception) {
                    ;
                }
            }
        }

        private string Prevalence(uint prevalence)
        {
            // A band of 70 or below reads as few users; 71 and above reads as many.
            if (prevalence < 71)
                return "A few users have this file";
            else
                return "Many users have this file";
        }

        private string Reputation(int rep)
        {
            // Thresholds are checked from the top down. For example, 80 gives the trusted label,
            // 10 gives indications of trust, and 0 gives not enough information. -15 gives some
            // indications of untrustworthiness, because -15 > -15 fails. -20 or lower gives many
            // indications.
            if (rep >= 75)
                return "Alvovio Trusted";
            else if (rep >= 8)
                return "There are indications that this file is trustworthy.";
            else if (rep > -15)
                return "There is not enough information about this file to rate it.";
            else if (rep > -20)
                return "There are some indications that this file is untrustworthy.";
            else
                return "There are many indications that this file is untrustworthy.";
        }
       
        private void DisplaySideEffects(StringBuilder str)
        {
            // Appending Environment.NewLine inside AppendLine leaves a blank line under the
            // header.
            str.AppendLine("Side Effects:" + Environment.NewLine);
            var side = SmrProgram.GetSideEffects();
            foreach (Framework.Win.SMR.SmrSideEffect smrSideEffect in side) {
                DisplaySideEffect(str, smrSideEffect);
            }
        }

        private void DisplaySideEffect(StringBuilder str, Framework.Win.SMR.SmrSideEffect smrSideEffect)
        {
            const int c0Size = 17;
            string type;
            // Three registry side-effect types get fixed labels; all others print their enum name.
            switch (smrSideEffect.Type) {
                case SideEffectType.RegistryHive:
                    type = "Boot Record";
                    break;

                case SideEffectType.RegistryKey:
                    type = "Registry Key";
                    break;

                case SideEffectType.RegistryValue:
                    type = "Registry Value";
                    break;

                default:
                    type = smrSideEffect.Type.ToString();
                    break;
            }
            CreateCols(str, new SmrCol(c0Size, type), new SmrCol(smrSideEffect.Target, true) );
        }

    }
}
