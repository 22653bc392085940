/*
 * Builds the load point report grid from data already saved in the database. CreateGrid stores the
 * database for the check methods, then runs four checks in order: files waiting for reputation,
 * autorun.inf per drive, and the Winlogon Shell and userinit values. Each check adds one or more
 * TestResult entries to a shared TestResults, which finally fills the grid. Because _TestResults
 * is created once per instance, calling CreateGrid again on the same object adds to the earlier
 * results.
 */
using System;
using System.Data;
using System.Text;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Grid;

namespace Alvovio.Diag.Os
    {
    public class LpaReport
        {
        /// <summary>
        /// Registry key read by CheckRegValue; WinLogonSmall is the short form used in messages.
        /// </summary>
        const string  WinLogon      = @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows NT\CurrentVersion\Winlogon";
        const string  WinLogonSmall = @"...\Winlogon\";

        Db            _Db;
        TestResults   _TestResults  = new TestResults();

        public ShGrid CreateGrid( Db db )
            {
            // Must be set before the checks, which all read _Db.
            _Db = db;

            CheckForSubmitFiles();
            CheckAutoRuns();
            CheckRegValue( "Shell",    "explorer.exe" );
            CheckRegValue( "userinit", GetUserInitPath() );

            _TestResults.FillGridWithResults();

            return _TestResults.Grid;
            }

        void CheckForSubmitFiles()
            {
            SmrLpRep         smrLpRep        = new SmrLpRep();
            Int32            count           = smrLpRep.GetSubmitted( _Db );
            // Zero submitted files is a Pass; any other count is a Warning with the file table
            // attached.
            SdRptTbl.StatusType statusType       = (count == 0) ? SdRptTbl.StatusType.Pass : SdRptTbl.StatusType.Warning;

            TestResult       testResult      = new TestResult( statusType, DbLang.BuildLT( @"SubmitFiles", count ) );

            if( count != 0 )
                {
                AddFilesToSubmit( testResult );
                }

            _TestResults.Add( testResult );
            }

        void AddFilesToSubmit( TestResult testResult )
            {
            TestsMultipleCol    tests   = new TestsMultipleCol();
            testResult.Tests             = tests;
            tests.Headers.Add( new Header( @"Score" ) );
            tests.Headers.Add( new Header( @"File" ) );
            tests.ShowHeaders = true;

            // First get the data and take a picture of it.
            Sql< SmrLpFileTbl > sql     = new Sql< SmrLpFileTbl >( _Db );

            // The field order sets the DataRow columns read below: column 0 is the score, 1 the
            // directory and 2 the file name.
            sql.AddFields( SmrLpFileTbl.Score_LTH,
                           FsDirectories.Path_LTH,
                           FsFiles.Filename_LTH );

            // Left outer joins keep a load point row even when its file or directory row is
            // missing; those columns then hold DBNull, which ToString turns into empty text.
            sql.Join( Sql.JoinType.LeftOuterJoin, FsFiles        .UID,   SmrLpFileTbl .FileIdFK          );
            sql.Join( Sql.JoinType.LeftOuterJoin, FsDirectories  .UID,   FsFiles   .ParentDirectory_LTH );
            // Only rows still needing reputation are listed, lowest score first.
            sql.AddOrderBy( SmrLpFileTbl.Score_LTH, Sql.OrderBy.Ascending );
            sql.Where.And( SmrLpFileTbl.StatusI, SqlWhere.Operator.Equal, (int) SmrLpFileTbl.StatusType.NeedRep );

            DataTable table = sql.ExecuteRows();

            foreach( DataRow dataRow in table.Rows )
                {
                Row         row  = new Row();

                row.Cells.Add( new TextCell( dataRow[ 0 ].ToString() ) );
                // Directory and file name are joined with Path.Combine, so C:\Windows and a.exe
                // give C:\Windows\a.exe.
                row.Cells.Add( new TextCell( System.IO.Path.Combine( dataRow[ 1 ].ToString(), dataRow[ 2 ].ToString() ) ) );

                tests.Rows.Add( row );
                }
            }

        void CheckAutoRuns()
            {
            AutoRuns  autoRuns     = null;

            try
                {
                // Any exception from the lookup is treated like no data: autoRuns stays null and
                // the check reports NotCollected.
                autoRuns    = AutoRuns.Lookup( _Db, App.Current.ExecutionDir );
                }
            catch( Exception )
                {
                }

            if( autoRuns == null )
                {
                // No collection; this isn't an error
                _TestResults.Add( new TestResult( SdRptTbl.StatusType.NotCollected, @"autorun.inf data was not collected." ) );
                return;
                }

            StringBuilder pass    = new StringBuilder();
            StringBuilder fail    = new StringBuilder();

            // Every status other than Pass, not just Fail, puts the drive in the present list;
            // drives are collected with ", " as separator.
            foreach( AutoRun autoRun in autoRuns.AutoRunList )
                {
                if( autoRun.Status == SdRptTbl.StatusType.Pass )
                    {
                    pass.AppendDelimited( autoRun.Drive, ", " );
                    }
                else
                    {
                    // Not autorun... flag a warning.
                    fail.AppendDelimited( autoRun.Drive, ", " );
                    }
                }

            // The present result is added before the not-present one, and an empty AutoRunList
            // adds neither. With C: passing and E: failing, the messages name E: as present and C:
            // as not present.
            if( fail.Length > 0 )
                {
                _TestResults.Add( new TestResult( SdRptTbl.StatusType.Fail, string.Format( @"Autorun.inf is present on the following drives: {0}.  Use the Autorun tab to display the files.", fail.ToString() ) ) );
                }

            if( pass.Length > 0 )
                {
                _TestResults.Add( new TestResult( SdRptTbl.StatusType.Pass, string.Format( @"Autorun.inf is not present on the following drives: {0}.", pass.ToString() ) ) );
                }
            }

        void CheckRegValue( string regValueName, string expectedValue )
            {
            // Only the host view is read. A missing value, a value read with an error, and a
            // readable value each give a different result.
            StRegValue  regValue     = StRegValue.LookupByPath( _Db, WinLogon, regValueName, SystemView.Host );

            TestResult  testResult  = null;

            if( StRegValue.IsPresent( regValue ) )
                {
                if( regValue.Error == WinError.Success )
                    {
                    StringBuilder  errMessage  = new StringBuilder( $"{System.IO.Path.Combine( WinLogonSmall, regValueName )} is set to '{regValue.Value}'." );
                    SdRptTbl.StatusType statusType  = SdRptTbl.StatusType.Pass;

                    // The comparison ignores case, so Explorer.exe matches explorer.exe and
                    // passes; any other text appends the expected value and becomes a Warning.
                    if( !regValue.Value.Equals( expectedValue, StringComparison.OrdinalIgnoreCase ) )
                        {
                        errMessage.AppendFormat( @" Expected '{0}'.", expectedValue );
                        statusType  = SdRptTbl.StatusType.Warning;
                        }

                    testResult  = new TestResult( statusType, errMessage.ToString() );
                    }
                else
                    {
                    testResult  = new TestResult( SdRptTbl.StatusType.NotCollected, string.Format( @"Error {0} while collecting {1}.", regValue.Error, WinLogonSmall ) );
                    }
                }
            else
                {
                testResult      = new TestResult( SdRptTbl.StatusType.NotCollected, WinLogonSmall + @" was not collected." );
                }

            // Each result carries a single-column detail titled with the full key path and value
            // name.
            TestsSingleCol  tests            = new TestsSingleCol( System.IO.Path.Combine( WinLogon, regValueName ) );
            testResult.Tests                 = tests;
            tests.ShowGridLines              = false;

            _TestResults.Add( testResult );
            }

        string GetUserInitPath()
            {
            WinFolder winFolder  = WinFolder.Lookup( _Db );

            return System.IO.Path.Combine( winFolder.System, @"userinit.exe," );
            }
        }
    }
