using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
    {
    /// <summary>
    /// Scoring rules for load-point analysis; negative deltas count against a file and positive
    /// ones count for it.
    /// </summary>
    public class LpaTests
        {
        /// <summary>
        /// Scoring system for load point analysis.
        /// </summary>
        const Int32 LP_CHK_FILE_LASTDAYS     = -60;       // The file has not been used in 30 days (2 months)
        const Int32 LP_FILE_NOGUID           = -300;      // The file does not have a valid GUID (GUID missing)
        const Int32 LP_FILE_CERT_BAD         = -200;      // The file is not signed OR the signature does not validate
        const Int32 LP_FILE_CERT_NONE        = -50;       // file was too big to verify or code sign
        const Int32 LP_FILE_SIZE_BAD         = -50;       // The file size is between known variants
        const Int32 LP_FILE_VERS_NONE        = -50;       // The file has no version information
        const Int32 LP_FILE_VERS_1           = -30;       // The file has version 1.0.0.0
        const Int32 LP_FILE_COMPANY_BAD      = -50;       // The file isn't owned by a trusted company
        /// <summary>
        /// Public so other scoring code can apply the same penalty for multiple extensions.
        /// </summary>
        public  const Int32 LP_FILE_EXT_BAD  = -105;      // The file has two extensions: *.pif, *.txt.exe
        const Int32 RepUnproven              = 0;
        const Int32 RepTrustSome             = 200;
        const Int32 RepAlvovioTrusted       = 300;
        const Int32 RepNoTrustSome           = -400;
        const Int32 RepNoTrustMany           = -500;
        const Int32 LP_REGVALUE_POS          = -20;       // If the file is listed in a registry value

        // List of points that will be added.
        const Int32 LP_FILE_PROTECTED        = 250;       // The file is protected by Bootscan (and not suspicious)
        const Int32 LP_FILE_CERT_GOOD        = 250;       // The file is signed AND the signature validates
        const Int32 LP_FILE_SIZE_GOOD        = 0;         // The file size is one we know is good
        const Int32 LP_FILE_SIZE_GOOD_SMALL  = 100;       // The file size is under 100 bytes.
        const Int32 LP_CHK_FILE_GREATER_LASTDAYS = 150;   // 150 days
        const Int32 LP_CHK_FILE_LASTGOODDAYS     = 60;    // 60 days

        public const string LpTestYes        = "Yes_LT";
        public const string LpTestNo         = "No_LT";

        //
        // Known Bad
        //

        [TESTED]
        public Tables.SmrLpTest IsFileDoubleExt( FileInfo file )
            {
            Int32      delta        = 0;
            string     str          = LpTestNo;
            // Only the last 10 characters are checked. Example: "report.txt.exe" becomes
            // "rt.txt.exe", which splits into 3 parts, giving 2 extensions.
            string     truncatedExt = file.Name.Length < 10 ? file.Name : file.Name.Substring( file.Name.Length - 10 );
            string[]   exts         = truncatedExt.Split( '.' );
            string     comment      = string.Format( @"{0} extensions", exts.Length - 1 );

            // We will consider three "." to be suspicious
            // file.txt
            if( exts.Length > 2 )
                {
                delta        = LpaTests.LP_FILE_EXT_BAD;
                str          = LpTestYes;
                }

            return new Tables.SmrLpTest( file.UID, delta, @"Does the file have multiple extensions?", comment, str );
            }
        }
    }
