/*
 * Turns two kinds of endpoint-client logs into display rows. EPClientLog.AV splits one
 * comma-separated line of the AV text log into field strings, most of them localisation keys. The
 * SyLog subclasses walk a binary .dat image whose header and entries are written as hex numbers
 * and ANSI text, separated by tabs. OpenLog reads the first header field to pick a subclass, whose
 * base constructor parses the header within the first 72 bytes and sets IsValid and Count.
 * Enumerating starts at offset 72 and calls the subclass's GetNextLogEntry, which reads one
 * length-prefixed entry and leaves the position at its end for the next call.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

// Read the SyLog.dat binary format, which is the binary version of the log that can
// be exported from the EPClient.
namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Groups the AV text-line parser with the SyLog binary readers; HasFlag serves only the AV
    /// parser's virus-type decoding.
    /// </summary>
    internal static class EPClientLog
    {
        /// <summary>
        /// Compares through Int64 so any boxed enum works, and is true only when every bit of flag
        /// is set in value. For example, 0x500 (File and Macro) tested against 0x400 gives true.
        /// CompressedFile is negative, but both sides are sign-extended alike, so bit 31 still
        /// matches. A zero flag would match any value, so the Checksum case is tested by equality
        /// before any call.
        /// </summary>
        static bool HasFlag(Enum value, Enum flag)
        {
            long value_i = Convert.ToInt64(value);
            long flag_i = Convert.ToInt64(flag);
            return (value_i & flag_i) == flag_i;
        }

        // The AV log: plain text format.
        //
        // lines are \n delimited, one event per line, no leading whitespace.
        //
        // Fields:
        // 0: Log version
        // 1: Time
        // 2: Event ID
        // 3: Category
        // 4: Logger
        // 5: Computer Name
        // 6: User Name
        // 7: Virus Name
        // 8: File
        // 9: Action 1
        // 10: Action 2
        // 11: Action 3
        // 12: Virus Type
        // 13: Flags
        // 14: Description
        // 15: Scan ID
        // 16: Files Extension
        // 17: Group ID
        // 18: Event Data
        // 19: Virus Bin ID (?)
        // 20: VirusID
        //
        // Virus Type:
        // 0     Checksum
        // 1     BootSector
        // 256   File
        // 512   File/Mutation
        // 1024  File/Macro
        // 65536 Memory Resident
        // 16777216 Virus behavior
        // -2147483648 Compressed file
        //
        // Note: Some values in the middle are undocumented variations that sometimes appear.
        //
        // VT category bits:
        // 1      NonViralMalicious
        // 2      ReservedMalicious
        // 3      Heuristic
        // 4      SecurityRiskOn
        // 5      HackerTools
        // 6      Spyware
        // 7      Trackware
        // 8      Dialers
        // 9      RemoteAccess
        // 10     Adware
        // 11     JokePrograms
        // 12     SecurityRiskOff
        // 13     Application Heuristic
        //
        // Checksum log type appears to be a magic value.

        public static class AV
        {
            /// <summary>
            /// Logger codes as normalised by ResolveLogger: the low byte of the raw field or, for
            /// Client and Forwarded, the upper 16 bits when they name a defined member. Null is
            /// only ParseLine's starting value before the Logger column is read.
            /// </summary>
            public enum Logger : int
            {
                // Log types.
                Scheduled        = 0,
                Manual           = 1,
                RealTime         = 2,
                IntegrityShield  = 3,
                Console          = 6,
                VPDown           = 7,
                System           = 8,
                Startup          = 9,
                Idle             = 10,
                DefWatch         = 11,
                Licensing        = 12,
                ManualQuarantine = 13,
                SymProtect       = 14,
                RebootProcessing = 15,
                HPPScanning      = 16,

                LocalEnd  = 100,
                Client    = 101,
                Forwarded = 102,

                TransportClient = 256,
                Null            = -1,

            }

            /// <summary>
            /// These are the bits left after ResolveVirusType strips the category mask 0xF000F0.
            /// Checksum is zero and is matched by equality, never as a flag.
            /// </summary>
            [Flags]
            public enum VirusType : int
            {
                Checksum       = 0,
                BootSector     = 1,
                File           = 1 << 8,  //       256
                Mutation       = 1 << 9,  //  =L   512
                Macro          = 1 << 10, //  =L  1024
                MemoryResident = 1 << 16, //  = 65536
                VirusBehavior  = 1 << 24, //         not documented; =L 16777216
                CompressedFile = 1 << 31, //  = -2147483648
            }


            /// <summary>
            /// Read from the bits masked by 0xF000F0 and printed with ToString. The members step by
            /// 16 inside bits 4–7, so any masked value not listed here, including any with bits
            /// 20–23 set, prints as a plain number.
            /// </summary>
            public enum VirusCategory : int
            {
                NonViralMalicious  = 16,
                ReservedMalicious  = 32,
                Heuristic          = 48,
                SecurityRiskOn     = 64,
                HackerTools        = 80,
                Spyware            = 96,
                Trackware          = 112,
                Dialers            = 128,
                RemoteAccess       = 144,
                Adware             = 160,
                JokePrograms       = 176,
                SecurityRiskOff    = 192,
                ApplicationHeuristic = 224,
                
                // Undocumented:
                // Category bits 13 1100 NetBios malware
                // Category bits 14 1110 Tracking cookie
                // Category bits 15 10000 P2PWorm
            }

            // A mix of two different numbering systems.  See DefaultLogs.h
            public enum EventID : int
            {
                ISAlert          =  1, // don't know what this is, seems null/empty
                ScanStop         =  2,
                ScanStart        =  3,
                PatternUpdate    =  4,
                Infection        =  5,
                FileNotOpen      =  6,
                LoadPattern      =  7, // don't know what this is, seems null/empty
                Checksum         = 10,
                Trap             = 11,
                ConfigChange     = 12,
                Shutdown         = 13,
                Startup          = 14,
                PatternDownload  = 16,
                TooManyViruses   = 17,
                FwdToQServer     = 18,
                ScanDlvr         = 19,
                Backup           = 20,
                ScanAbort        = 21,
                RTSLoadError     = 22,
                RTSLoad          = 23,
                RTSUnload        = 24,
                RemoveClient     = 25,
                ScanDelayed      = 26,
                ScanRestart      = 27,
                AddSAVRoamClientToServer        = 28,
                RemoveSAVRoamClientFromServer   = 29,
                LicenseWarning   = 30,
                LicenseError     = 31,
                LicenseGrace     = 32,
                UnauthorizedComm = 33,
                LogFwdThrdErr    = 34,
                LicenseInstalled = 35,
                LicenseAllocated = 36,
                LicenseOk        = 37,
                LicenseDeallocated = 38,
                BadDefsRollback  = 39,
                BadDefsUnprotected = 40,
                SAVProviderParsingError = 41,
                RTSError = 42,
                ComplianceFail = 43,
                ComplianceSuccess = 44,
                SecuritySymProtectPolicyViolation=45,
                AnomalyStart= 46,
                DetectionActionTaken= 47,
                RemediationActionPending = 48,
                RemediationActionFailed = 49,
                RemediationActionSuccessful = 50,
                AnomalyFinish = 51,
                CommsLoginFailed = 52,
                CommsLoginSuccess = 53,
                CommsUnauthorizedComm = 54,
                ClientInstallAV = 55,
                ClientInstallFW = 56,
                ClientUninstall = 57,
                ClientUninstallRollback = 58,
                CommsServerGroupRootCertIssue = 59,
                CommsServerCertIssue = 60,
                CommsTrustedRootChange = 61,
                CommsServerCertStartupFailed = 62,
                ClientCheckIn = 63,
                ClientNoCheckIn = 64,
                ScanSuspended = 65,
                ScanResumed = 66,
                ScanDurationInsufficient = 67,
                ClientMove = 68,
                ScanFailedEnhanced = 69,
                ComplianceFailedAudit = 70,
                HeurThreatNowWhitelisted = 71,
                InterestingProcessDetectedStart = 72,
                LoadErrorCOH = 73,
                LoadErrorSYKNApps = 74,
                InterestingProcessDetectedFinish = 75,
                HPPScanNotSupportedForOS = 76,
                HeurThreatNowKnown = 77,

                /// <summary>
                /// Null is ParseLine's starting value, so the Checksum checks on later columns stay
                /// false until the Event column parses.
                /// </summary>
                Null = 0
            }

            /// <summary>
            /// ReadEnum maps these to AVLog_&lt;name&gt;_LT keys. For the Action0 column, _pt is
            /// inserted before _LT, so the primary action has its own key.
            /// </summary>
            public enum Action : int
            {
                Invalid  = -1,
                Pending  = 14, // Appears e.g. in quarantine which looks like a file that's only half cleaned: some action chain waiting?
                Partial  = 15, // Likewise.

                // common actions below
                Move = 1,
                Rename = 2,
                Del = 3,
                Nothing = 4,
                Clean = 5,
                RemoveMacros = 6,
                SaveAs = 7,
                SendToIntel = 8,
                MoveBack = 9,
                RenameBack = 10,
                Undo = 11,
                Bad = 12,
                Backup = 13,
                Terminate = 16,
                Exclude = 17,
                RebootProcessing = 18,
                CleanByDelete = 19,
                AccessDenied = 20,
                TerminateProcessOnly = 21,
                NoRepair = 22,
                Fail = 23,
                
                // "Undocumented" actions:
                InterestingProcessCAL     = 110,
                InterestingProcessDetected  = 111,
                InterestingProcessHashedDetected = 1000
            }

            /// <summary>
            /// ReadEnum maps this column like the others. A value such as 3 has no member, so
            /// ToString gives "3" and LTify leaves it as that number.
            /// </summary>
            public enum QuarFwdStatus : int
            {
                None      = 0,
                Failed    = 1,
                Ok        = 2,
                NoForward = 4
            }

            public enum SNDStatus : int
            {
                // SND is the acronym for the Submissions website. 
                None      = 0,
                Failed    = 1,
                Ok        = 2,
                Pending   = 3
            }

            public enum CleanType : int
            {
                Cleanable       = 0,
                NoCleanPattern  = 1,
                NotCleanable    = 2,
                Compressed      = 3,
                Deletable       = 4,
                NotDeletable    = 5,
            }

            /// <summary>
            /// These are bits 22 to 30 of the Flags column. ToString on a combination gives a
            /// comma-separated list of names. For the shared bit 30, Enum.ToString does not
            /// guarantee which of the two names appears.
            /// </summary>
            [Flags]
            public enum EventFlags : int
            {
                None              = 0,
                AccessDenied      = (1 << 22),
                Report            = (1 << 23),
                Log               = (1 << 24),
                RealClient        = (1 << 25),
                ProcessKilled     = (1 << 28),
                FromClient        = (1 << 29),
                ExternEvent       = (1 << 30),
                LogDetailsIncluded= (1 << 30), // Alt name from DefaultLogs for this bit.
            }

            [Flags]
            public enum SKAsEventFlag : int
            {
                Whitelist = 0x1,
                CAL       = 0x2
            }

            public enum Category : int
            {
                Infection = 1,
                Summary   = 2, 
                Pattern   = 3,
                Security  = 4
            }

            public enum ScanState : int
            {
                Unknown = 0,
                Starting = 1,
                Started = 2,
                Stopping = 3,
                Done = 4,
                ScanningDirs = 5,
                ScanningBoot = 6,
                ScanningMem = 7,
                ScanningFiles = 8,
                NeverRun = 9,
                Aborted = 10,
                Queued = 11,
                Delayed = 12,
                ScanningProcs = 13,
                ScanningLoadPoints = 14,
                ScanningEraserDefs = 15,
                Suspended = 16,
                Resumed = 17,
                EraserScans = 18,
                ScanningProcsAndLoadPoints = 19,
                ScanningProcsAndEraserDefs = 20,
                ScanningLoadPointsAndEraserDefs = 21,
                ScanningProcsAndLoadPointsAndEraserDefs = 22
            }

            /// <summary>
            /// Zero-based position of each comma-separated column in an AV log line. ParseLine
            /// advances one member per token, and GetColumnsList builds header names from these
            /// member names. Inserting, reordering or renaming a member therefore shifts or renames
            /// every later column, and the string cases in GetColumnsList must follow any rename.
            /// </summary>
            public enum Index : int
            {
                Time = 0,
                Event,
                Category,
                Logger,
                Computer,
                User,
                Virus,
                File,
                Action1, // secondary action is always nothing
                Action2,
                Action0, // primary action
                VirusType,
                Flags,
                Description,
                ScanID,
                NewExt,
                GroupID,
                EventData,
                VBinID,
                VirusID,
                QuarFwdStatus,
                Access,
                SNDStatus,
                Compressed,
                Depth,
                StillInfected,
                DefInfo,
                DefSeqNumber,
                CleanInfo,
                DeleteInfo,
                BackupID,
                Parent,
                Guid,
                ClientGroup,
                Address,
                DomainName,
                NTDomain,
                MacAddr,
                Version,
                RemoteMachine,
                RemoteMachineIP,
                Action1Status,
                Action2Status,
                LicenseFeatureName,
                LicenseFeatureVer,
                LicenseSerialNum,
                LicenseFulfillmentID,
                LicenseStartDT,
                LicenseExpirationDT,
                LicenseLifeCycle,
                LicenseSeatsTotal,
                LicenseSeats,
                ErrCode,
                LicenseSeatsDelta,
                Status,
                DomainGuid,
                LogSessionGuid,
                VBinSessionID,
                LoginDomain, // historically there were extra fields, but is always 0, length may vary
                EventData2  // this exists too
            }

            /// <summary>
            /// Builds the header for ParseLine's output: one AVLog_&lt;name&gt;_LTH name per Index
            /// member after Time, in the order ParseLine adds fields, then 15 numbered names.
            /// Enum.GetNames lists members by value, here 0 to 59 in declaration order. That gives
            /// 59 named columns, followed by "60" through "74" for tokens past EventData2, which
            /// ParseLine passes through as extra fields.
            /// </summary>
            public static string GetColumnsList()
            {
                var qb = new System.Text.StringBuilder();

                var names = Enum.GetNames(typeof(Index));
                bool first = true;

                foreach (var name in names)
                {
                    // Time is the first name. ParseLine returns it through its out parameter and
                    // adds no field for it, so it gets no column here.
                    if (first)
                    {
                        first = false;
                        continue; // skip version column
                    }
                    qb.AppendDelimited("AVLog_" + name + "_LTH", ",");

                    // Enumerated columns get a D right after _LTH with no delimiter, e.g.
                    // AVLog_Event_LTHD, the same suffix the SyLog column lists use. Access,
                    // Action1Status and Action2Status also pass through ReadEnum but come out as
                    // plain numbers, so they are not listed.
                    switch (name)
                    {
                        case "Action0":
                        case "Action1":
                        case "Action2":
                        case "Category":
                        case "CleanInfo":
                        case "Compressed":
                        case "DeleteInfo":
                        case "Event":
                        case "Flags":
                        case "Logger":
                        case "QuarFwdStatus":
                        case "SNDStatus":
                        case "StillInfected":
                        case "VirusType":
                            qb.Append('D');
                            break;
                    }
                }

                // Add in the extended columns that we pad.
                for (var i = 0; i < 15; i++)
                    qb.AppendDelimited((i + names.Length).ToString(), ",");

                return qb.ToString();
            }

            // Decode strings that are encoded as "0x123456" so they can contain embedded commas
            // and quotes.  0x followed by one or two hex digits: replace that with the literal char,
            // so convert "foo 0x09 bar" to "foo <tab> bar".  The funky hex encoding
            // doesn't use a closing char -- it's terminated either by "0x" again or by the end of the string.
            private static string DecodeHexSequences(string str)
            {
                // Output never exceeds the input length, because each decoded sequence of three or
                // four characters becomes one.
                var sb = new System.Text.StringBuilder(str.Length);
                int pos = 0;
                // Each pass either appends the remainder and breaks, or moves pos at least two
                // characters forward, so the loop always ends.
                while (pos < str.Length) // just be careful not to have an infinite loop
                {
                    // Handle 0x sequence at pos
                    int zan = str.IndexOf("0x", pos);
                    // With no marker left, the rest of the string is copied verbatim.
                    if (zan < 0)
                    {
                        sb.Append(str.Substring(pos));
                        break;
                    }

                    // Terminate at len 2 no matter what.
                    int hexdigits = str.Length - zan - 2;
                    // hexdigits counts the characters after the marker, capped at two. In "ab0x4"
                    // it is 1, so only "4" is tried.
                    if (hexdigits > 2)
                        hexdigits = 2;

                    if (hexdigits > 0)
                    {
                        var hexsequence = str.Substring(zan + 2, hexdigits);
                        int x = 0;
                        // The return of TryHexToInt is used as the number of hex characters
                        // consumed after 0x; zero means the following text is not hex.
                        int questchars = SdConvert.TryHexToInt(hexsequence, out x);
                        if (questchars > 0)
                        {
                            // Copies the plain text before the marker, then the decoded character.
                            // For "a0x41b", zan is 1; if "41" is reported as 2 characters, 'A' is
                            // appended, pos moves to 5, and the next pass copies "b", giving
                            // "aAb".
                            if (zan != pos)
                                sb.Append(str.Substring(pos, zan - pos));
                            sb.Append((Char)x);
                            pos = zan + 2 + questchars;
                        }
                        else
                        {
                            // Since this is illegal, skip 2 forward.
                            sb.Append(str.Substring(pos, 2 + zan - pos));
                            pos = 2 + zan;
                        }
                    }
                    else
                    {
                        // The marker ends the string with no digits after it. For example, "x0x"
                        // is copied literally and pos reaches the end.
                        sb.Append(str.Substring(pos, 2 + zan - pos));
                        pos = 2 + zan;
                    }
                }
                return sb.ToString();
            }

            // Find the logger, which we need to interpret VirusType, and normalize it.
            // This seems to be two packed values: ostype and logger type.  If the result is a
            // default log type, use just what was there.
            private static Logger ResolveLogger(ref uint i)
            {
                // This exact raw value maps straight to Scheduled, before any unpacking.
                if (i == 0x660066)
                {
                    i = (uint)Logger.Scheduled;
                    return (Logger)i;
                }

                // lo is the low byte and hi the upper 16 bits; bits 8–15 are ignored. For raw
                // 0x00020065, lo is 101 (Client) and hi is 2, a defined member, so i becomes 2 and
                // RealTime is returned.
                Logger lo = (Logger)(i & 0xff);
                Logger hi = (Logger)((i >> 16) & 0xffff);

                if (lo == Logger.Client 
                    || lo == Logger.Forwarded)
                {
                    // For Client or Forwarded, a defined hi replaces lo. An undefined hi, such as
                    // 5, leaves Client or Forwarded itself. Because i is passed by ref, the caller
                    // receives the normalised number too.
                    if (!Enum.IsDefined(typeof(Logger), hi))
                        i = (uint)lo;
                    else
                        i = (uint)hi;
                }
                else
                    i = (uint)lo;
                // Any other lo is returned as is, even when it names no member. In that case
                // ToString yields its number and LTify leaves it unchanged.
                return (Logger)i;
            }

            /// <summary>
            /// Splits the raw value into type bits and category bits and joins the names found with
            /// ", ". For example, 0x160 gives type 0x100 and category 0x60, producing "File,
            /// Spyware". The result is returned as plain text, not passed through LTify.
            /// </summary>
            static string ResolveVirusType(uint i)
            {
                var vcat = (VirusCategory) (int)(i & 0xF000F0);  // category bits
                var vt   = (VirusType)     (int)(i & ~0xF000F0u); // everything else

                var sb = new System.Text.StringBuilder();

                // a null if checksum
                if (vt == VirusType.Checksum)
                    return "Checksum";

                // Reached only when some type bit is set. A raw 0x60 alone returns "Checksum"
                // above, whatever its category.
                if (HasFlag(vt, VirusType.BootSector))
                    sb.AppendDelimited("BootSector", ", ");
                // Mutation and Macro are reported only under File. For 0x600 without the File bit,
                // only the category text is produced.
                if (HasFlag(vt, VirusType.File))
                {
                    sb.AppendDelimited("File", ", ");
                    if (HasFlag(vt, VirusType.Mutation))
                        sb.AppendDelimited("Mutation", ", ");
                    if (HasFlag(vt,  VirusType.Macro))
                        sb.AppendDelimited("Macro", ", ");
                }
                if (HasFlag(vt, VirusType.MemoryResident))
                    sb.AppendDelimited("MemoryResident", ", ");
                if (HasFlag(vt, VirusType.VirusBehavior))
                    sb.AppendDelimited("VirusBehavior", ", ");
                if (HasFlag(vt, VirusType.CompressedFile))
                    sb.AppendDelimited("Compressed", ", ");

                // The category is appended even when zero. VirusCategory has no zero member, so
                // 0x100 gives "File, 0".
                sb.AppendDelimited(vcat.ToString(), ", ");

                return sb.ToString();
            }

            // Needs a 6 char date: Year-1970, Month, Day, Hour, Minute, Second
            private static DateTime ReadDate(string value)
            {
                // Any failure lands in the catch and yields DateTime.MinValue. That covers hex
                // conversion errors and DateTime rejecting a field, such as a month byte of 12,
                // which would mean month 13.
                try
                {
                    var bytes = SdConvert.HexToBytes(value);
                    if (bytes.Length!=6)
                        return DateTime.MinValue;

                    // The month byte is zero-based, so 0 means January, and the year is an offset
                    // from 1970. Day, hour, minute and second are used unchanged. The result is
                    // marked Local, unlike the UTC FILETIMEs in SyLog.
                    DateTime dt = new DateTime(
                        1970+bytes[0],
                        bytes[1]+1,
                        bytes[2],
                        bytes[3],
                        bytes[4],
                        bytes[5],
                        DateTimeKind.Local);
                    return dt;
                }
                catch
                {
                }

                return DateTime.MinValue;
            }

            /// <summary>
            /// Reads one field from the tokenizer's position. A field opening with a quote is taken
            /// up to the next quote, and the comma after it is consumed; quote characters inside
            /// text rely on the 0x escapes decoded afterwards. Otherwise the field ends at the next
            /// comma, or, for the Description column, takes the rest of the line.
            /// </summary>
            static string ReadQuotedString(SdStringTokenizer t, bool read_to_end_if_not_quoted)
            {
                var tok = t.PeekNext(1);
                if (tok == "\"")
                {
                    t.NextToken("\"");
                    var val = t.NextToken("\"");
                    t.NextToken(","); // comma
                    return val;
                }
                else if (read_to_end_if_not_quoted)
                {
                    // t.ToString() is taken as the unread remainder, commas included. The next
                    // loop calls NextToken with "\x1" until it returns null, so no later column is
                    // read.
                    var val = t.ToString(); // buggy or last field has no trailing comma.
                    while (t.NextToken("\x1") != null) ; // empty rest.
                    return val;
                }

                return t.NextToken(","); // no quotes!???
            }

            /// <summary>
            /// Empty stays empty, "0" becomes the No_LT key, and any other text, numeric or not,
            /// becomes Yes_LT.
            /// </summary>
            static string ReadBooleanInt(string value)
            {
                if (value == "")
                    return "";

                if (value == "0")
                    return "No_LT";

                return "Yes_LT";
            }

            /// <summary>
            /// Shorthand for the four-argument ReadEnum that drops the number and the success flag;
            /// a bad value gives "".
            /// </summary>
            static string ReadEnum(Index index, string value)
            {
                string type;
                uint i;
                ReadEnum(index, value, out i, out type);
                return type;
            }

            static string LTify(string s)
            {
                if (string.IsNullOrEmpty(s))
                    return "";

                // return nontransform values
                char c = s[0];
                // Strings starting with a digit from 0 to 9 are passed through
                // unchanged; all others become a localisation key.
                if (c >= '0' && c <= '9')
                    return s;

                // For example, "Clean" becomes "AVLog_Clean_LT", while "99_pt" from an undefined
                // Action0 value is returned unchanged.
                return "AVLog_" + s + "_LT";
            }

            /// <summary>
            /// Parses value as an unsigned decimal and maps it by column. Most enum columns become
            /// keys through the enum's ToString and LTify; Logger goes through ResolveLogger and
            /// VirusType through ResolveVirusType. Other columns return the number as text. Empty,
            /// negative, non-numeric or too-large input makes UInt32.Parse throw, so the result is
            /// false with i 0 and s "".
            /// </summary>
            static bool ReadEnum(Index index, string value, out uint i, out string s)
            {
                try
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        i = 0;
                        s = "";
                        return false;
                    }


                    i = UInt32.Parse(value);


                    switch (index)
                    {
                        case Index.Action1:
                        case Index.Action2:
                            s = LTify(((Action)i).ToString());
                            return true;

                        // The _pt suffix makes action 5 yield "AVLog_Clean_pt_LT", a key distinct
                        // from the one Action1 and Action2 produce.
                        case Index.Action0:
                            s = LTify(((Action)i).ToString()+"_pt");
                            return true;

                        case Index.Event:
                            s = LTify(((EventID)i).ToString());
                            return true;

                        case Index.Category:
                            s = LTify(((Category)i).ToString());
                            return true;

                        case Index.Flags:
                            s = LTify(((EventFlags)i).ToString());
                            return true;

                        case Index.QuarFwdStatus:
                            s = LTify(((QuarFwdStatus)i).ToString());
                            return true;

                        case Index.SNDStatus:
                            s = LTify(((SNDStatus)i).ToString());
                            return true;

                        case Index.CleanInfo:
                        case Index.DeleteInfo:
                            s = LTify(((CleanType)i).ToString());
                            return true;
                        
                        // ResolveLogger rewrites i, so ParseLine stores the normalised logger
                        // rather than the raw packed value.
                        case Index.Logger:
                            s = LTify(ResolveLogger(ref i).ToString());
                            return true;

                        case Index.VirusType:
                            s = ResolveVirusType(i);
                            return true;

                        // Columns without a case here, such as Access and the action status
                        // columns, return the parsed number, so "007" comes back as "7".
                        default:
                            s = i.ToString();
                            return true;
                    }
                }
                catch
                {
                }

                i = 0;
                s = "";
                return false;
            }


            // Parse a line of log data.  Only parse the args we need to.  I know the regular expression
            // is pretty and neat and stuff, but this is faster and handles quoted stuff better.
            public static List<String> ParseLine(string line, out DateTime timestamp)
            {
                // Returns one string per column after Time, so fields[k] belongs to Index k+1. The
                // timestamp goes to the out parameter and stays MinValue when the date cannot be
                // read.
                timestamp = DateTime.MinValue;
                var fields = new List<String>();

                var t = new SdStringTokenizer(line);
                // event_id and logger carry state between columns. Event (1) and Logger (3) are
                // read before Virus (6), Action0 (10) and VirusType (11), which consult them, so
                // these checks depend on the Index order.
                var event_id = EventID.Null;
                var logger = Logger.Null;

                var ix = Index.Time; //first column is leading zero file version #, never any data, skip that.
                // One column is handled per pass until the tokenizer runs out, so a line with
                // fewer columns just yields a shorter list.
                while (t.HasMoreTokens)
                {
                    string f = "";

                    // The expensive way would be to parse everything, but we don't need much, so
                    // just parse as many columns as we might need.

                    switch (ix)
                    {
                        case EPClientLog.AV.Index.Time:
                            // Time yields no field: continue skips the Add below, so ix is
                            // advanced here by hand.
                            timestamp = ReadDate(t.NextToken(","));
                            ++ix;
                            continue;

                        case EPClientLog.AV.Index.File:
                        case EPClientLog.AV.Index.Description:
                            // File and Description may be quoted, but only an unquoted Description
                            // takes the rest of the line. Both then have their 0x escapes decoded.
                            f = DecodeHexSequences(ReadQuotedString(t, ix == Index.Description));
                            break;

                        case EPClientLog.AV.Index.Compressed:
                        case EPClientLog.AV.Index.StillInfected:
                            f = ReadBooleanInt(t.NextToken(","));
                            break;

                        case EPClientLog.AV.Index.Event:
                            uint i;
                            // On a failed parse, f is "" and event_id stays Null.
                            if (ReadEnum(ix, t.NextToken(","), out i, out f))
                                event_id = (EventID)i;
                            break;

                        case EPClientLog.AV.Index.VirusType:
                            f = ReadEnum(ix, t.NextToken(","));

                            // Checksum events carry no meaningful virus type.
                            if (event_id == EventID.Checksum)
                                f = "Checksum";
                            break;

                        // These all need normal expansion.
                        case EPClientLog.AV.Index.Action1:
                        case EPClientLog.AV.Index.Action2:
                        case EPClientLog.AV.Index.Action0:
                            // The parsed number is kept so Action0 can be tested. Only an Action0
                            // of Nothing under the DefWatch or ManualQuarantine logger is
                            // replaced, and the literal LogOnlyLeftInQuarantine is stored without
                            // LTify.
                            if (ReadEnum(ix, t.NextToken(","), out i, out f))
                            {
                                var actionVal = (EPClientLog.AV.Action)i;
                                if (ix == Index.Action0 && actionVal == Action.Nothing)
                                {
                                    if (logger == Logger.DefWatch || logger == Logger.ManualQuarantine)
                                        f = "LogOnlyLeftInQuarantine";
                                }
                            }
                            break;

                        case EPClientLog.AV.Index.Logger:
                            // The stored logger is the value normalised by ResolveLogger; the
                            // Action0 test reads it later.
                            if (ReadEnum(ix, t.NextToken(","), out i, out f))
                                logger = (Logger)i;
                            break;

                        case EPClientLog.AV.Index.Category:
                        case EPClientLog.AV.Index.Flags:
                        case EPClientLog.AV.Index.QuarFwdStatus:
                        case EPClientLog.AV.Index.Access:
                        case EPClientLog.AV.Index.SNDStatus:
                        case EPClientLog.AV.Index.CleanInfo:
                        case EPClientLog.AV.Index.DeleteInfo:
                        case EPClientLog.AV.Index.Action1Status:
                        case EPClientLog.AV.Index.Action2Status:
                            // These enum columns have no effect on other columns. Access,
                            // Action1Status and Action2Status fall to ReadEnum's default case and
                            // come back as plain numbers.
                            f = ReadEnum(ix, t.NextToken(","));
                            break;

                        case EPClientLog.AV.Index.Virus:
                            f = t.NextToken(",");
                            // For Checksum events, the raw virus name is read and then replaced by
                            // N/A.
                            if (event_id == EventID.Checksum)
                                f = "N/A";
                            break;

                        // Pass-through fields.  Some of these could perhaps be expanded more than they are.
                        default:
                            // Columns past EventData2 also end up here, because ix keeps counting
                            // beyond the last member.
                            f = t.NextToken(",");
                            break;
                    }

                    // NextToken can return null; it is stored as "" so the list never holds nulls.
                    if (string.IsNullOrEmpty(f))
                    {
                        fields.Add("");
                    }
                    else
                    {
                        fields.Add(f);
                    }

                    // ix advances after each stored field, reaching values such as 60 for the 61st
                    // token, which no member names.
                    ix=ix+1;
                }
                return fields;
            }
        }

        // The SyLog.
        public abstract class SyLog : System.Collections.Generic.IEnumerable<LogEntry>
        {
            /// <summary>
            /// The whole log file image; the readers index into it by absolute position.
            /// </summary>
            byte[] data;    // file data
            /// <summary>
            /// Entry count from the header; GetEnumerator yields this many entries.
            /// </summary>
            int count;      // size of log
            /// <summary>
            /// Byte count that GetEnumerator skips before the entry whose index equals first_id.
            /// </summary>
            uint empty_size; // the offset for the "empty" log block
            /// <summary>
            /// Header value compared with the loop index in GetEnumerator; it is not read from any
            /// entry.
            /// </summary>
            uint first_id;   // id of first entry

            /// <summary>
            /// Parses the header at once. ReadLogHeader calls the abstract ExpectedLogType before
            /// the subclass constructor body has run, so overrides must not depend on subclass
            /// fields. No exception escapes; a bad header only leaves IsValid false.
            /// </summary>
            public SyLog(byte[] data)
            {
                this.data = data;
                IsValid = ReadLogHeader();
            }

            /// <summary>
            /// ReadLogHeader sets this false for a bad header, and GetNextLogEntry does so after a
            /// read error. An invalid log enumerates as empty, and GetNextLogEntry throws on it.
            /// </summary>
            public bool IsValid { get; protected set; }

            public int Count
            {
                get { return count; }
            }

            /// <summary>
            /// Column names for the values each subclass passes to LogEntry after the time and log
            /// name. They match by position, so moving a name here or an argument there puts data
            /// under a different header.
            /// </summary>
            public abstract string ColumnsList
            {
                get;
            }

            /// <summary>
            /// Consumes one tab if it lies before limit_pos and the array end. Fields end in tabs,
            /// and SecurityLog uses the presence of a tab to detect its optional trailing fields.
            /// </summary>
            protected bool TrySkipTab(ref long pos, long limit_pos)
            {
                if (pos < limit_pos && pos < data.LongLength && data[pos] == '\t')
                {
                    ++pos;
                    return true;
                }
                else
                    return false;
            }
            /// <summary>
            /// Looks one byte back instead of forward: after ReadAnsiString has already skipped a
            /// terminating tab, this tells whether one was there. A position of 0 or past the array
            /// gives false.
            /// </summary>
            protected bool WasTab(long pos)
            {
                return pos>0 && pos<=data.LongLength && data[pos-1]=='\t';
            }

            /// <summary>
            /// Converts one ASCII hex character to 0–15 with byte arithmetic that wraps on
            /// underflow. For example, 'f' (102) is uppercased to 70, lowered by 7 to 63, then by
            /// 48 to 15. A byte below '0', such as a tab (9), wraps to 217 and fails the &lt; 0x10
            /// test, leaving pos in place; this is how field readers stop at delimiters.
            /// </summary>
            static bool ReadHexDigit(byte[] data, ref long pos, long limit_pos, out byte digit)
            {
                if (pos < limit_pos && pos < data.LongLength)
                {
                    digit = data[pos];
                    if (digit >= 'a')
                        digit -= (byte)'a' - 'A';
                    if (digit >= 'A')
                        digit -= (byte)'A' - 10 - '0';
                    digit -= (byte)'0';

                    if (digit < 0x10)
                    {
                        ++pos; // valid digit
                        return true;
                    }
                }
                else
                    digit = 0;

                return false;
            }

            /// <summary>
            /// Bounds-checked single-byte read that returns 0 outside the data; TrafficLog's CR/LF
            /// skip therefore stops there.
            /// </summary>
            protected byte Peek(long position)
            {
                if (position < 0 || position >= data.LongLength)
                    return 0;

                return data[position];
            }

            /// <summary>
            /// Reads up to four hex digits with no tab after them, so eight hextets can sit back to
            /// back, then swaps the two bytes. "3412" becomes 0x3412 and returns 0x1234; "12"
            /// followed by a non-hex byte gives 0x0012 and returns 0x1200. A first character that
            /// is not hex throws FormatException.
            /// </summary>
            protected UInt16 ReadHexUshortLittleEndianNoDelimiter(ref long pos, long limit_pos)
            {
                UInt16 val = 0;
                for (var count = 0; count < 4; ++count)
                {
                    byte dig;
                    if (!ReadHexDigit(data, ref pos, limit_pos, out dig))
                    {
                        if (count == 0)
                            throw new FormatException("Hexadecimal digit expected.");
                        else
                            break;
                    }
                    val <<= 4;
                    val |= dig;
                }

                // Swap endianness.
                return (ushort)((val >> 8) | (val << 8));
            }

            /// <summary>
            /// Instance form: reads the digits, then an optional tab.
            /// </summary>
            protected UInt32 ReadHexUint(ref long pos, long limit_pos)
            {
                var v = ReadHexUint(data, ref pos, limit_pos);
                TrySkipTab(ref pos, limit_pos);
                return v;
            }

            /// <summary>
            /// Reads up to eight hex digits, most significant first, stopping early at the first
            /// non-hex byte or the limit. For example, "1A" followed by a tab gives 26 with pos on
            /// the tab. No tab is consumed, which lets OpenLog read the log type without an
            /// instance. Zero digits throws FormatException.
            /// </summary>
            static uint ReadHexUint(byte[] data, ref long pos, long limit_pos)
            {
                uint val = 0;
                for (var count = 0; count < 8; ++count)
                {
                    byte dig;
                    if (!ReadHexDigit(data, ref pos, limit_pos, out dig))
                    {
                        if (count == 0)
                            throw new FormatException("Hexadecimal digit expected.");
                        else
                            break;
                    }
                    val <<= 4;
                    val |= dig;
                }
                return val;
            }

            /// <summary>
            /// Same as ReadHexUint with up to 16 digits, for 64-bit FILETIMEs and addresses; an
            /// optional tab follows.
            /// </summary>
            protected UInt64 ReadHexUlong(ref long pos, long limit_pos)
            {
                ulong val = 0;
                for (var count = 0; count < 16; ++count)
                {
                    byte dig;
                    if (!ReadHexDigit(data, ref pos, limit_pos, out dig))
                    {
                        if (count == 0)
                            throw new FormatException("Hexadecimal digit expected.");
                        else
                            break;
                    }
                    val <<= 4;
                    val |= dig;
                }

                TrySkipTab(ref pos, limit_pos);
                return val;
            }

            /// <summary>
            /// Formats 32 hex digits as {8-4-4-4-12}, copying each character from the data so its
            /// letter case is kept. It needs more than 32 bytes before both the limit and the array
            /// end, and returns "" if that room is missing or a non-hex byte appears.
            /// </summary>
            protected string ReadHexGuid(ref long pos, long limit_pos)
            {
                if (pos+32 < limit_pos && pos + 32 < data.LongLength)
                {
                    var v = new System.Text.StringBuilder(50);
                    v.Append('{');          // Represented as {8-4-4-4-12} hex digits
                    for (int i = 0; i < 32; ++i)
                    { 
                        byte dig;
                        if (!ReadHexDigit(data, ref pos, limit_pos, out dig))
                        {
                            TrySkipTab(ref pos, limit_pos);
                            return "";
                        }

                        // Dashes go before digits 8, 12, 16 and 20, splitting the 32 digits into
                        // groups of 8, 4, 4, 4 and 12.
                        switch (i)
                        {
                            case 8:
                            case 12:
                            case 16:
                            case 20:
                                v.Append('-');                                
                                break;
                        }
                        

                        // ReadHexDigit has already advanced pos, so the digit just read sits at
                        // pos-1.
                        v.Append((char)data[pos-1]);                        
                    }
                    v.Append('}');

                    TrySkipTab(ref pos, limit_pos);
                    return v.ToString();
                }

                TrySkipTab(ref pos, limit_pos);
                return "";
            }

            /// <summary>
            /// Reads eight hextets and an optional tab, then prints them in colon form, writing the
            /// longest run of zero hextets as ::. For example, fe80,0,0,0,0,0,0,1 has a six-long
            /// run at index 1 and prints fe80::1, and all zeros print ::. A single zero is
            /// compressed too, and among runs of equal length the last one wins because the
            /// comparison uses &gt;=.
            /// </summary>
            protected string ReadHexIPv6Addr(ref long pos, long limit_pos)
            {
                // The hextet values forming the address.
                ushort[] hextets = new ushort[8];
                int idx;
                for (idx = 0; idx < 8; ++idx)
                    hextets[idx] = ReadHexUshortLittleEndianNoDelimiter(ref pos, limit_pos);

                TrySkipTab(ref pos, limit_pos);

                // Here follows the longest zero sequence detection algorithm.

                // Index of first element of the current sequence.
                int seq_idx = 0;

                // Current max sequence length.
                int cur_max_seq_len = 0;

                // Starting index of best sequence detected so far.
                int best_seq_idx = 0;

                int seq_len = 0;

                // seq_len counts the current zero run from seq_idx. When a nonzero hextet ends the
                // run, it becomes the best if it is at least as long as the best so far.
                for (idx = 0; idx < 8; idx++)
                {
                    if (hextets[idx] == 0)
                    {
                        if (seq_len == 0)
                            seq_idx = idx;

                        seq_len += 1;
                    }
                    else
                    {
                        if (seq_len >= cur_max_seq_len)
                        {
                            best_seq_idx = seq_idx;
                            cur_max_seq_len = seq_len;
                        }
                        seq_idx = 0;
                        seq_len = 0;
                    }
                }

                // Solve end of loop case.
                if (seq_len >= cur_max_seq_len)
                {
                    best_seq_idx = seq_idx;
                    cur_max_seq_len = seq_len;
                }

                var v = new System.Text.StringBuilder(50);
                for (idx = 0; idx < 0x8; ++idx)
                {
                    // At the start of the best run, one colon is written and idx jumps past the
                    // run; the colon added before the next hextet completes the pair. If the run
                    // reaches the end, a second colon is written here instead, so 1,0,0,0,0,0,0,0
                    // gives 1::.
                    if ((idx == best_seq_idx) && (cur_max_seq_len > 0))
                    {
                        v.Append(':');
                        idx += cur_max_seq_len;
                        if (idx > 7)
                        {
                            v.Append(':');
                            break;
                        }

                    }

                    if (idx > 0)
                        v.Append(':');

                    // {0:x} prints lowercase hex without leading zeros, so 0x00ab becomes ab.
                    v.Append(string.Format("{0:x}", hextets[idx]));
                }
                return v.ToString();
            }

            /// <summary>
            /// Takes bytes up to the next tab, the limit or the array end, or, with crlf_delimited,
            /// also up to a CR or LF. It decodes them with Encoding.Default and then skips a
            /// following tab. A CR or LF that ends the field is left in place. An empty field gives
            /// "" but still consumes its tab, so the next read starts on the following field.
            /// </summary>
            protected string ReadAnsiString(ref long pos, long limit_pos, bool crlf_delimited=false)
            {
                long p = pos;
                for (; p < limit_pos && p < data.LongLength && data[p] != '\t'; ++p)
                    if (crlf_delimited && (data[p] == '\r' || data[p] == '\n'))
                        break;

                long n = p - pos;

                if (n > 0)
                {
                    var v = System.Text.Encoding.Default.GetString(data, (int)pos, (int)n);
                    pos = p;
                    TrySkipTab(ref pos, limit_pos);
                    return v;
                }
                else
                {
                    TrySkipTab(ref pos, limit_pos);
                    return "";
                }
            }

            /// <summary>
            /// Reads n_bytes as text, or fewer when the limit or the array end comes first. Unlike
            /// ReadAnsiString, it stops at no delimiter and skips no tab, since the length comes
            /// from the entry.
            /// </summary>
            protected string ReadAnsiDataString(ref long pos, long limit_pos, uint n_bytes)
            {
                var n = Math.Min(limit_pos - pos, data.LongLength - pos);
                if (n>0)
                {
                    if (n_bytes > n)
                        n_bytes = (uint)n;
                    string s = System.Text.Encoding.Default.GetString(data, (int)pos, (int)n_bytes);
                    pos += n_bytes;
                    return s;
                }
                else
                    return "";
            }

            /// <summary>
            /// Chooses text or hex for an entry's data block from Blob.DetectEncoding. An Ansi or
            /// Utf8 result is decoded as text; anything else becomes a hex dump. Both branches
            /// advance pos by the bytes read.
            /// </summary>
            protected string ReadBinaryData(ref long pos, long limit_pos, uint n_bytes)
            {
                switch (Blob.DetectEncoding(data, (int)pos, (int)n_bytes-1)) // it requires a terminator to detect
                {
                    case Blob.EncodingType.Ansi:
                    case Blob.EncodingType.Utf8:
                        return ReadAnsiDataString(ref pos, limit_pos, n_bytes);
                }

                return ReadHexDump(ref pos, limit_pos, n_bytes);
            }

            /// <summary>
            /// Clamps n_bytes the same way as ReadAnsiDataString and writes the bytes as uppercase
            /// hex pairs separated by spaces. For example, bytes 1 and 171 give "01 AB".
            /// </summary>
            protected string ReadHexDump(ref long pos, long limit_pos, uint n_bytes)
            {
                var n = Math.Min(limit_pos - pos, data.LongLength - pos);
                if (n > 0)
                {
                    if (n_bytes > n)
                        n_bytes = (uint)n;
                    var s = BitConverter.ToString(data, (int)pos, (int)n_bytes).Replace('-', ' ');
                    pos += n_bytes;
                    return s;
                }
                else
                    return "";
            }

            /// <summary>
            /// The value is a Windows FILETIME: 100-nanosecond ticks since 1601, in UTC.
            /// DateTime.FromFileTimeUtc throws for negative or out-of-range values, and
            /// GetNextLogEntry turns that into a FormatException.
            /// </summary>
            protected DateTime ToDateTime(UInt64 filetime)
            {
                return DateTime.FromFileTimeUtc((long)filetime);
            }

            /// <summary>
            /// The address is stored with its first octet in the low byte, so 0x0100007F prints as
            /// 127.0.0.1.
            /// </summary>
            protected string ToIPAddress(uint addr)
            {
                return String.Format("{0}.{1}.{2}.{3}", addr & 0xFF, (addr >> 8) & 0xFF, (addr >> 16) & 0xFF, (addr >> 24) & 0xFF);
            }

            /// <summary>
            /// Formats the six bytes at pos as uppercase hex pairs joined by dashes. It returns ""
            /// when pos is negative or fewer than six bytes remain before limit_pos. No position
            /// moves; callers advance by 17 per MAC slot themselves.
            /// </summary>
            protected string ToMacAddress(long pos, long limit_pos)
            {
                // Read XX-XX-XX-XX-XX-XX or nothing at all.
                if (pos<0 || limit_pos-6<pos)
                    return "";

                return String.Format("{0:X2}-{1:X2}-{2:X2}-{3:X2}-{4:X2}-{5:X2}", data[pos], data[pos + 1], data[pos + 2], data[pos + 3], data[pos + 4], data[pos + 5]);
            }

            protected string ToYesNo(uint value)
            {
                return (value == 0) ? "No_LT" : "Yes_LT";
            }

            protected string ToBoolean(uint value, string true_str, string false_str)
            {
                return ((value != 0) ? true_str : false_str);
            }

            /// <summary>
            /// Gives ltprefix + member name + "_LT" for a defined value and the decimal number
            /// otherwise. For example, Direction 1 with "SyLog_Direction_" gives
            /// "SyLog_Direction_Inbound_LT", while 9 gives "9". In the SyLog subclasses,
            /// typeof(EventID) resolves to SyLog.EventID, not AV.EventID.
            /// </summary>
            protected string ToEnumValue(uint value, System.Type enum_type, string ltprefix)
            {
                if (Enum.IsDefined(enum_type, (int)value))
                    return ltprefix + Enum.GetName(enum_type, (int)value) + "_LT";
                else
                    return String.Format("{0}", value);
            }

            /// <summary>
            /// The value of the first header field. OpenLog switches on it, and each subclass's
            /// ExpectedLogType must return its own member for ReadLogHeader to accept the file.
            /// </summary>
            protected enum LogType : int
            {
                System = 0,
                Security = 1,
                Traffic = 2,
                Raw = 3,
                Process = 4
            }

            /// <summary>
            /// SystemLog's severity names, looked up through ToEnumValue; unlisted values, such as
            /// 3, print as numbers.
            /// </summary>
            public enum SystemSeverity : int
            {
                None    = 0,
                Fatal   = 1,
                Error   = 2,
                Warning = 4,
                Info    = 8
            }

            /// <summary>
            /// Event codes looked up by the System, Security and Traffic readers; values not listed
            /// print as numbers. ProcessLog prints its event ID as a number without this table.
            /// </summary>
            public enum EventID : int
            {

                // System Event IDs
                SecurityEngineStarted = 101,

                // Security Event IDs
                InvalidTrafficByRule = 201,
                PortScanning = 202,
                DOSDetected = 203,
                TrojanDetected = 204,
                ExecFileChanged = 205,
                IntrusionDetected = 206,
                AttackerSeal = 207,
                MACSpoofing = 208,
                NoAV = 209,
                AV = 210,
                AttackerSealFinished = 211,
                ExecFileChangeDetected = 216,
                ExecFileChangeAccepted = 217,
                ExecFileChangeDenied = 218,
                AttackerSealCanceled = 219,
                ApplicationHijacking = 220,
                AVIgnored = 221,
                AVMsg = 237,
                DevManMsg = 238,
                SysGuardLog = 239,
                SysferException = 240,
                SAVEvent = 241,
                AVAttackTrafficDetected = 248,

                // Traffic Event IDs
                InitTCP = 301,
                UDPBlocked = 302,
                Ping = 303,
                ICMP = 306,
                Ethernet = 307,
                IP = 308,

                // Raw Event IDs
                RawEthPacket = 401

            }

            /// <summary>
            /// Severities are multiples of 4, and SecurityLog clears the two low bits before
            /// lookup, so 5 shows as Major and 13 as Info.
            /// </summary>
            public enum SecuritySeverity : int
            {
                Critical = 0,
                Major    = 4,
                Minor    = 8,
                Info     = 12
            }

            /// <summary>
            /// Looked up through ToEnumValue by the Security, Traffic and Raw readers.
            /// </summary>
            public enum Direction : int
            {
                Unknown = 0,
                Inbound = 1,
                Outbound = 2,
                AnyDir = 3,
                BothDir = 4
            }

            /// <summary>
            /// Looked up through ToEnumValue only by SecurityLog.
            /// </summary>
            public enum Protocol : int
            {
                Others = 1,
                TCP = 2,
                UDP = 3,
                ICMP = 4
            }

            /// <summary>
            /// Lazily yields Count entries from offset 72, passing pos to GetNextLogEntry, which
            /// leaves it at the end of the entry it read. When the index reaches a nonzero
            /// first_id, empty_size bytes are skipped first: with first_id 3 and empty_size 200,
            /// entries 0–2 are read in turn, then 200 bytes are skipped before entry 3. A read
            /// error surfaces as a FormatException from MoveNext.
            /// </summary>
            public IEnumerator<LogEntry> GetEnumerator()
            {
                if (IsValid)
                {
                    long pos = GetFirstLogEntryPosition();
                    for (int i = 0; i < count && pos != 0xFFFFFFFF; i++)
                    {
                        // Skip over the empty block once we reach the first entry.
                        if (i == first_id && i != 0)
                            pos += empty_size;

                        yield return GetNextLogEntry(ref pos);
                    }
                }
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            protected abstract LogEntry GetNextLogEntry(ref long position);
            protected abstract LogType ExpectedLogType
            {
                get;
            }

            public abstract string LogName
            {
                get;
            }

            /// <summary>
            /// Reads five hex fields from the first 72 bytes, each optionally followed by a tab:
            /// log type, a discarded value, empty_size, count and first_id. The header is accepted
            /// only when count is positive and the type equals ExpectedLogType. Any exception, such
            /// as a field with no hex digits, leaves count 0 and IsValid false.
            /// </summary>
            bool ReadLogHeader()
            {
                try
                {

                    long pos = 0;
                    var log_type = ReadHexUint(ref pos, 72);
                    ReadHexUint(ref pos, 72); // unknown, discarded
                    empty_size = ReadHexUint(ref pos, 72);
                    // A count above int.MaxValue becomes negative in this cast, which the count >
                    // 0 test then rejects.
                    count = (int)ReadHexUint(ref pos, 72);
                    first_id = ReadHexUint(ref pos, 72);

                    // Inspect

                    // we could do more interesting checks... e.g. unknown == 2947563 for traffic logs //, but this is probably enough.
                    if ((count > 0) && (log_type == (uint)ExpectedLogType))
                    {
                        IsValid = true;
                        return true;
                    }
                }
                catch
                {
                    count = 0;
                    IsValid = false;
                }
                return false;
            }

            /// <summary>
            /// Entries begin right after the fixed 72-byte header that ReadLogHeader reads within.
            /// </summary>
            protected long GetFirstLogEntryPosition()
            {
                return 72;
            }

            /// <summary>
            /// Reads the first header field to choose the subclass, whose constructor then re-reads
            /// and checks the whole header. Returns null for an unknown type or an unreadable first
            /// field. A known type with a bad header still returns an object with IsValid false, so
            /// callers need to check IsValid.
            /// </summary>
            public static EPClientLog.SyLog OpenLog(byte[] data)
            {
                try
                {
                    long pos = 0;
                    switch ((LogType)ReadHexUint(data, ref pos, 72))
                    {
                        case LogType.System:
                            return new EPClientLog.SystemLog(data);
                        case LogType.Security:
                            return new EPClientLog.SecurityLog(data);
                        case LogType.Traffic:
                            return new EPClientLog.TrafficLog(data);
                        case LogType.Raw:
                            return new EPClientLog.RawLog(data);
                        case LogType.Process:
                            return new EPClientLog.ProcessLog(data);
                    }
                }
                catch
                {
                }
                return null;
            }
        }

        //
        // System Log
        //
        public class SystemLog : SyLog
        {
            public SystemLog(byte[] data)
                : base(data)
            {
            }

            public override string ColumnsList
            {
                get { return "SyLog_Event_LTHD,SyLog_Category_LTH,SyLog_Severity_LTHD,SyLog_Source_LTH,SyLog_Description_LTH,SyLog_Data_LTH"; }
            }
            public override string LogName
            {
                get
                {
                    return "EPClient_SystemLog_LT";
                }
            }
            protected override LogType ExpectedLogType
            {
                get { return LogType.System; }
            }
            /// <summary>
            /// Each entry starts with its total length in hex, counted from the entry's first byte,
            /// followed by tab-separated fields. limit bounds the reads, and position is set to it
            /// at the end, so trailing fields left unread are skipped and the next entry starts
            /// right after. A position of 0 means the first entry.
            /// </summary>
            protected override LogEntry GetNextLogEntry(ref long position)
            {
                if (!IsValid)
                    throw new InvalidOperationException("Attempt to read invalid log");

                if (position == 0)
                    position = GetFirstLogEntryPosition();

                try
                {
                    long start = position;
                    // The length field may use at most nine bytes: eight hex digits and a tab. For
                    // example, length 0x40 at offset 72 sets limit to 136.
                    uint length = ReadHexUint(ref position, position + 9);
                    long limit = start + length;

                    UInt64 time = ReadHexUlong(ref position, limit);
                    uint event_id = ReadHexUint(ref position, limit);
                    uint category = ReadHexUint(ref position, limit);
                    uint severity = ReadHexUint(ref position, limit);

                    // The data size is capped at 65536 bytes before the text fields are read.
                    uint n_bytes = Math.Min(ReadHexUint(ref position, limit), 65536); // We could overrun!
                    string source = ReadAnsiString(ref position, limit);
                    string descr = ReadAnsiString(ref position, limit);
                    // The data block comes last because it has a byte count instead of a
                    // delimiter.
                    string data = ReadBinaryData(ref position, limit, n_bytes); // bytes or hex dump

                    // Category prints as a decimal number; event and severity become SyLog_System_
                    // keys when defined.
                    var result = new LogEntry(ToDateTime(time), LogName,
                        ToEnumValue(event_id, typeof(EventID), "SyLog_System_"),
                        category.ToString(),
                        ToEnumValue(severity, typeof(SystemSeverity), "SyLog_System_"),
                        source,
                        descr,
                        data
                        );
                    position = limit;
                    return result;
                }
                catch (Exception e)
                {
                    // Any read error marks the log invalid and is rethrown as FormatException;
                    // later calls then throw InvalidOperationException.
                    IsValid = false;
                    throw new FormatException("Error reading logfile: " + e.Message, e);
                }
            }
        }

        //
        // Security Log
        //
        public class SecurityLog : SyLog
        {
            public SecurityLog(byte[] data)
                : base(data)
            {
            }

            public override string ColumnsList
            {
                get { return "SyLog_Event_LTHD,SyLog_Severity_LTHD,SyLog_RemoteIP_LTH,SyLog_RemoteHostname_LTH,SyLog_LocalIP_LTH,SyLog_Protocol_LTHD,SyLog_Direction_LTHD,SyLog_Description_LTH,SyLog_HackType_LTH,SyLog_BeginTime_LTH,SyLog_EndTime_LTH,SyLog_Count_LTH,SyLog_AppName_LTH,SyLog_Location_LTH,SyLog_UserName_LTH,SyLog_DomainName_LTH,SyLog_RemoteMac_LTH,SyLog_LocalMac_LTH,SyLog_Data_LTH"; }
            }
            public override string LogName
            {
                get
                {
                    return "EPClient_SecurityLog_LT";
                }
            }
            protected override LogType ExpectedLogType
            {
                get { return LogType.Security; }
            }
            /// <summary>
            /// Uses the same entry framing as SystemLog: fixed numeric, timestamp and text fields,
            /// then the data block and, in some records, an optional trailing section.
            /// </summary>
            protected override LogEntry GetNextLogEntry(ref long position)
            {
                if (!IsValid)
                    throw new InvalidOperationException("Attempt to read invalid log");

                if (position == 0)
                    position = GetFirstLogEntryPosition();

                try
                {
                    long start = position;
                    uint length = ReadHexUint(ref position, position + 9);
                    long limit = start + length;

                    UInt64 time = ReadHexUlong(ref position, limit);
                    uint event_id = ReadHexUint(ref position, limit);
                    uint severity = ReadHexUint(ref position, limit);
                    uint local_ip = ReadHexUint(ref position, limit);
                    uint remote_ip = ReadHexUint(ref position, limit);
                    uint protocol = ReadHexUint(ref position, limit);
                    uint hack_type = ReadHexUint(ref position, limit);
                    uint direction = ReadHexUint(ref position, limit);
                    UInt64 begin_time = ReadHexUlong(ref position, limit);
                    UInt64 end_time = ReadHexUlong(ref position, limit);
                    uint count = ReadHexUint(ref position, limit);
                    uint n_bytes = Math.Min(ReadHexUint(ref position, limit), 65536); // We could overrun!
                    string descr = ReadAnsiString(ref position, limit);
                    string remote_hostname = ReadAnsiString(ref position, limit);
                    string app_name = ReadAnsiString(ref position, limit);
                    string data = ReadBinaryData(ref position, limit, n_bytes); // bytes or hex dump

                    string remote_mac = "";
                    string local_mac = "";
                    string location = "";
                    string user_name = "";
                    string domain_name = "";

                    // A tab right after the data block marks the optional section: two 17-byte MAC
                    // slots, then location, user name and domain name, the last ending at CR, LF
                    // or tab. Without that tab, these five columns stay empty.
                    if (TrySkipTab(ref position, limit))
                    {
                        // Optional fields for 12.x product.
                        // local mac addr
                        local_mac = ToMacAddress(position, limit);
                        remote_mac = ToMacAddress(position + 17, limit);
                        position += 17 + 17;

                        location = ReadAnsiString(ref position, limit);
                        user_name = ReadAnsiString(ref position, limit);

                        domain_name = ReadAnsiString(ref position, limit, true);
                    }

                    // Severity has its two low bits cleared before lookup. The begin and end
                    // FILETIMEs become text through DateTime.ToString with the current culture.
                    var result = new LogEntry(ToDateTime(time), LogName ,
                                                ToEnumValue(event_id, typeof(EventID), "SyLog_Event_"),
                                                ToEnumValue(severity & 0xFFFFFFFC, typeof(SecuritySeverity), "SyLog_Security_"),
                                                ToIPAddress(remote_ip), // "SyLog_RemoteIP_LTH" 
                                                remote_hostname, // "SyLog_RemoteHostname_LTH" 
                                                ToIPAddress(local_ip), // "SyLog_LocalIP_LTH" 
                                                ToEnumValue(protocol, typeof(Protocol), "SyLog_Protocol_"),
                                                ToEnumValue(direction, typeof(Direction), "SyLog_Direction_"),
                                                descr,
                                                hack_type.ToString(),
                                                ToDateTime(begin_time).ToString(),
                                                ToDateTime(end_time).ToString(),
                                                count.ToString(),
                                                app_name,
                                                location,
                                                user_name,
                                                domain_name,
                                                remote_mac,
                                                local_mac,
                                                data
                                                );
                    position = limit;
                    return result;
                }
                catch (Exception e)
                {
                    IsValid = false;
                    throw new FormatException("Error reading logfile: " + e.Message, e);
                }
            }
        }

        //
        // Traffic Log
        //
        public class TrafficLog : SyLog
        {
            public TrafficLog(byte[] data)
                : base(data)
            {
            }
            public override string ColumnsList
            {
                get { return "SyLog_Severity_LTHD,SyLog_Action_LTHD,SyLog_Protocol_LTHD,SyLog_RemoteHostname_LTH,SyLog_RemoteIP_LTH,SyLog_RemotePort_LTH,SyLog_LocalIP_LTH,SyLog_LocalPort_LTH,SyLog_Direction_LTHD,SyLog_BeginTime_LTH,SyLog_EndTime_LTH,SyLog_Count_LTH,SyLog_Alert_LTHD,SyLog_RuleName_LTH,SyLog_RemoteMac_LTH,SyLog_LocalMac_LTH,SyLog_Location_LTH,SyLog_UserName_LTH,SyLog_DomainName_LTH"; }
            }
            public override string LogName
            {
                get
                {
                    return "EPClient_TrafficLog_LT";
                }
            }
            protected override LogType ExpectedLogType
            {
                get { return LogType.Traffic; }
            }
            /// <summary>
            /// Same framing as the other readers, except leading CR and LF bytes are stepped over
            /// first. start is taken before that skip, so the entry length counts those bytes.
            /// </summary>
            protected override LogEntry GetNextLogEntry(ref long position)
            {
                if (!IsValid)
                    throw new InvalidOperationException("Attempt to read invalid log");

                if (position == 0)
                    position = GetFirstLogEntryPosition();

                try
                {
                    long start = position;
                    while (Peek(position) == 0x0D/*CR*/ || Peek(position)==0x0A/*LF*/)
                        ++position;

                    uint length = ReadHexUint(ref position, position + 9);
                    long limit = start + length;

                    UInt64 time = ReadHexUlong(ref position, limit);
                    uint event_id = ReadHexUint(ref position, limit);
                    uint local_ip = ReadHexUint(ref position, limit);
                    uint remote_ip = ReadHexUint(ref position, limit);
                    uint local_port = ReadHexUint(ref position, limit);
                    uint remote_port = ReadHexUint(ref position, limit);
                    uint direction = ReadHexUint(ref position, limit);
                    UInt64 begin_time = ReadHexUlong(ref position, limit);
                    UInt64 end_time = ReadHexUlong(ref position, limit);
                    uint count = ReadHexUint(ref position, limit);
                    uint action = ReadHexUint(ref position, limit);
                    uint alert = ReadHexUint(ref position, limit);
                    uint severity = ReadHexUint(ref position, limit);
                    ReadHexGuid(ref position, limit); // rule guid, unused
                    string remote_hostname = ReadAnsiString(ref position, limit);
                    string rule_name = ReadAnsiString(ref position, limit);
                    // This field is read with CR/LF ending and discarded. Whether a tab followed
                    // it decides, just below, whether the MAC section is present.
                    ReadAnsiString(ref position, limit,true);

                    // Only present in some types of log entries:

                    // optional
                    string remote_mac = "";
                    string local_mac = "";
                    string location = "";
                    string user_name = "";
                    string domain_name = "";

                    string remote_ipv6 = "";
                    string local_ipv6 = "";

                    // new stuff
                    if (WasTab(position))
                    {
                        // local mac addr
                        local_mac = ToMacAddress(position, limit);
                        // The remote MAC comes from the second 17-byte slot; position then moves
                        // past both slots.
                        remote_mac = ToMacAddress(position + 17, limit);
                        position += 17 + 17;

                        location = ReadAnsiString(ref position, limit);
                        user_name = ReadAnsiString(ref position, limit);

                        domain_name = ReadAnsiString(ref position, limit, true);

                        // A second tab after the domain name introduces the IPv4 pair again, which
                        // is read and dropped, followed by the remote and then the local IPv6
                        // address.
                        if (WasTab(position))
                        {
                            //Read local/remote IP ip4 again as IPv6 addr is in host order;
                            var dummy_local_ip4 = ReadHexUint(ref position, limit);
                            var dummy_remote_ip4 = ReadHexUint(ref position, limit);
                            
                            remote_ipv6 = ReadHexIPv6Addr(ref position, limit);
                            local_ipv6 = ReadHexIPv6Addr(ref position, limit);
                        }
                    }

                    //try to make sure we return a valid IP addr ;)
                    var remoteIPAfterV6 = remote_ipv6;
                    var localIPAfterV6 = local_ipv6;
                    // The IPv4 pair is shown if either address is nonzero, or if both IPv6 strings
                    // are empty or ::; otherwise both IPv6 strings are shown. For example, IPv4 0
                    // and 0 with remote fe80::1 and local :: shows fe80::1 and ::.
                    if ((remote_ip != 0) || (local_ip != 0) ||
                        ((string.IsNullOrEmpty(remoteIPAfterV6) || remoteIPAfterV6 == "::") &&
                         (string.IsNullOrEmpty(localIPAfterV6) || localIPAfterV6 == "::")))
                    {
                        remoteIPAfterV6 = ToIPAddress(remote_ip);
                        localIPAfterV6 = ToIPAddress(local_ip);
                    }

                    // A nonzero action gives the Blocked key and zero gives Allowed. Severity is a
                    // plain number, and alert becomes Yes_LT or No_LT.
                    var result = new LogEntry(ToDateTime(time), LogName,
                                                severity.ToString(),
                                                ToBoolean(action, "SyLog_Traffic_Blocked_LT", "SyLog_Traffic_Allowed_LT"),
                                                ToEnumValue(event_id, typeof(EventID), "SyLog_Event_"),
                                                remote_hostname,
                                                remoteIPAfterV6,
                                                remote_port.ToString(),
                                                localIPAfterV6,
                                                local_port.ToString(),
                                                ToEnumValue(direction, typeof(Direction), "SyLog_Direction_"),
                                                ToDateTime(begin_time).ToString(),
                                                ToDateTime(end_time).ToString(),
                                                count.ToString(),
                                                ToYesNo(alert),
                                                rule_name,
                                                remote_mac,
                                                local_mac,
                                                location,
                                                user_name,
                                                domain_name
                        );
                    position = limit;
                    return result;
                }
                catch (Exception e)
                {
                    IsValid = false;
                    throw new FormatException("Error reading logfile: " + e.Message, e);
                }
            }
        }

        //
        // Raw Log
        //
        public class RawLog : SyLog
        {
            public RawLog(byte[] data)
                : base(data)
            {
            }
            public override string ColumnsList
            {
                get { return "SyLog_Action_LTHD,SyLog_Direction_LTHD,SyLog_RemoteHostname_LTH,SyLog_RemoteIP_LTH,SyLog_RemotePort_LTH,SyLog_LocalIP_LTH,SyLog_LocalPort_LTH,SyLog_Alert_LTHD,SyLog_Data_LTH"; }
            }
            public override string LogName
            {
                get
                {
                    return "EPClient_RawLog_LT";
                }
            }
            protected override LogType ExpectedLogType
            {
                get { return LogType.Raw; }
            }

            /// <summary>
            /// Same framing as SystemLog, but the data byte count taken from the entry has no cap;
            /// the text and hex readers clamp it to the entry limit.
            /// </summary>
            protected override LogEntry GetNextLogEntry(ref long position)
            {
                if (!IsValid)
                    throw new InvalidOperationException("Attempt to read invalid log");

                if (position == 0)
                    position = GetFirstLogEntryPosition();

                try
                {
                    long start = position;
                    uint length = ReadHexUint(ref position, position + 9);
                    long limit = start + length;

                    UInt64 time = ReadHexUlong(ref position, limit);
                    uint event_id = ReadHexUint(ref position, limit);
                    uint remote_ip = ReadHexUint(ref position, limit);
                    uint local_ip = ReadHexUint(ref position, limit);
                    uint remote_port = ReadHexUint(ref position, limit);
                    uint local_port = ReadHexUint(ref position, limit);
                    uint n_bytes = ReadHexUint(ref position, limit);
                    uint direction = ReadHexUint(ref position, limit);
                    // A nonzero block shows as Blocked and zero as Allowed, as with TrafficLog's
                    // action field.
                    uint block = ReadHexUint(ref position, limit);
                    uint alert = ReadHexUint(ref position, limit);
                    string user = ReadAnsiString(ref position, limit);
                    // The second text field is read only to move past it.
                    ReadAnsiString(ref position, limit);
                    string data = ReadBinaryData(ref position, limit, n_bytes);

                    // The user string stands in the remote host column; the remote pair comes
                    // before the local pair, as in the column list.
                    var result = new LogEntry(ToDateTime(time),LogName,
                        ToBoolean(block, "SyLog_Traffic_Blocked_LT", "SyLog_Traffic_Allowed_LT"),
                        ToEnumValue(direction, typeof(Direction), "SyLog_Direction_"),
                                        user,
                                        ToIPAddress(remote_ip),
                                        remote_port.ToString(),
                                        ToIPAddress(local_ip),
                                        local_port.ToString(),
                                        ToYesNo(alert),
                                        data
                        );

                    position = limit;
                    return result;
                }
                catch (Exception e)
                {
                    IsValid = false;
                    throw new FormatException("Error reading logfile: " + e.Message, e);
                }
            }
        }

        //
        // Process Log
        //
        public class ProcessLog : SyLog
        {
            public ProcessLog(byte[] data)
                : base(data)
            {
            }
            public override string ColumnsList
            {
                get { return "SyLog_Event_LTHD,SyLog_Severity_LTHD,SyLog_Action_LTHD,SyLog_Description_LTH,SyLog_VapiName_LTH,SyLog_EncodedApiName_LTH,SyLog_BeginTime_LTH,SyLog_EndTime_LTH,SyLog_RuleName_LTH,SyLog_CallerProcessID_LTH,SyLog_CallerProcessName_LTH,SyLog_CallerReturnAddress_LTH,SyLog_CallerReturnModuleName_LTH,SyLog_Parameter_LTH,SyLog_Location_LTH,SyLog_UserName_LTH,SyLog_DomainName_LTH,SyLog_Alert_LTHD"; }
            }
            public override string LogName
            {
                get
                {
                    return "EPClient_ProcessLog_LT";
                }
            }
            protected override LogType ExpectedLogType
            {
                get { return LogType.Process; }
            }

            /// <summary>
            /// Same framing, with a long run of alternating hex and text fields; the numeric fields
            /// other than the timestamps and the two hex addresses are shown as decimal numbers.
            /// </summary>
            protected override LogEntry GetNextLogEntry(ref long position)
            {
                if (!IsValid)
                    throw new InvalidOperationException("Attempt to read invalid log");

                if (position == 0)
                    position = GetFirstLogEntryPosition();

                try
                {
                    long start = position;
                    uint length = ReadHexUint(ref position, position + 9);
                    long limit = start + length;

                    UInt64 time = ReadHexUlong(ref position, limit);
                    uint event_id = ReadHexUint(ref position, limit);
                    uint severity = ReadHexUint(ref position, limit);
                    uint action = ReadHexUint(ref position, limit);
                    // Read only to keep position in step, then dropped.
                    uint unknown = ReadHexUint(ref position, limit);
                    string descr = ReadAnsiString(ref position, limit);
                    string api_name = ReadAnsiString(ref position, limit);
                    UInt64 encoded_api = ReadHexUlong(ref position, limit);
                    UInt64 begin_time = ReadHexUlong(ref position, limit);
                    UInt64 end_time = ReadHexUlong(ref position, limit);
                    string rule_name = ReadAnsiString(ref position, limit);
                    uint caller_pid = ReadHexUint(ref position, limit);
                    string caller_name = ReadAnsiString(ref position, limit);
                    UInt64 caller_eip = ReadHexUlong(ref position, limit);
                    string caller_module_name = ReadAnsiString(ref position, limit);
                    string param1 = ReadAnsiString(ref position, limit);
                    string param2 = ReadAnsiString(ref position, limit);
                    string param3 = ReadAnsiString(ref position, limit);
                    string param4 = ReadAnsiString(ref position, limit);
                    // The fatal field becomes the Yes/No value in the last column.
                    uint fatal = ReadHexUint(ref position, limit);


                    // The caller address prints with eight hex digits when it fits in 32 bits and
                    // sixteen otherwise, so 0x401000 gives 0x00401000. The encoded API value uses
                    // only as many digits as it needs.
                    var result = new LogEntry(ToDateTime(time), LogName,
                        event_id.ToString(),
                        severity.ToString(),
                        action.ToString(),
                        descr,
                        api_name,
                        "0x" + encoded_api.ToString("X"),
                        ToDateTime(begin_time).ToString(),
                        ToDateTime(end_time).ToString(),
                        rule_name,
                        caller_pid.ToString(),
                        caller_name,
                        "0x" + caller_eip.ToString((caller_eip > UInt32.MaxValue) ? "X16" : "X8"),
                        caller_module_name,
                        param1,
                        param2,
                        param3,
                        param4,
                        ToYesNo(fatal)
                        );
                    position = limit;
                    return result;
                }
                catch (Exception e)
                {
                    IsValid = false;
                    throw new FormatException("Error reading logfile: " + e.Message, e);
                }
            }
        }
    }
}
