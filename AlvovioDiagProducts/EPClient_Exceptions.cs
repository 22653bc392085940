/*
 * Decides whether a directory path is covered by a scan exclusion and records the outcome as
 * report rows on an RptExceptions. A check first expands Value through Expand.Value. It then asks
 * EPClientException for a contained or a direct match, depending on IncludeSubDirs. When
 * TestUserExceptions is set, it also compares the path against user exclusions read from registry
 * rows in the same database. If neither source matches, it strips trailing path segments one at a
 * time and retests each parent folder. Failures are written to the command log rather than thrown,
 * so a caller sees added rows or none.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   /// <summary>
   /// Base for one item to test. A subclass stores the expanded Value in ExpandedValue and adds its
   /// verdict as rows on the passed RptExceptions instead of returning one.
   /// </summary>
   public abstract class ExceptionToCheck
   {
      protected String ExpandedValue = null;
      public abstract void IsSEPException( RptExceptions rptExceptions);

      public String Value { get; set; }
      public ExceptionType ExcType { get; set; }
      public Expand.By ExpandByType { get; set; }
      public bool TestUserExceptions { get; set;}
   }

   /// <summary>
   /// One user exclusion: a directory name and whether its subdirectories are excluded. An
   /// ExcludeSubDirs that is never assigned reads as false.
   /// </summary>
   internal class UserExceptions
   {
      internal string DirectoryName { get; set; }
      internal bool ExcludeSubDirs { get; set; }

      public UserExceptions() { }            
   }

   public class DirectoryExceptionToCheck : ExceptionToCheck
   {
      public bool IncludeSubDirs { get; set; }

      /// <summary>
      /// New checks cover subdirectories by default, which selects the contained-match branch in
      /// IsSEPException.
      /// </summary>
      public DirectoryExceptionToCheck()
      {
         ExcType = ExceptionType.Directory;
         IncludeSubDirs = true;
      }

      public override void IsSEPException( RptExceptions rptExceptions )
      {
         try
         {
            bool excFound = false;
            bool userExcFound = false;

            // ExpandedValue is overwritten on each call, so the instance holds only the most
            // recent path checked.
            ExpandedValue = Expand.Value( rptExceptions.Db, ExpandByType, Value );

            // With subdirectories included the contained test is used, and without them the direct
            // test. Apart from that, both branches add the same Ok row and differ only in the
            // message key.
            if ( IncludeSubDirs )
            {
               excFound = EPClientException.IsContainedMatch( rptExceptions.Db, ExpandedValue, ExcType.ToString() );

               if ( TestUserExceptions )
               {
                  // CheckUserExceptions receives IncludeSubDirs, which decides whether a matching
                  // entry must also have ExcludeSubDirs set.
                  userExcFound = CheckUserExceptions( ExpandedValue, IncludeSubDirs, rptExceptions );
               }

               if ( excFound || userExcFound )
               {
                  rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Ok, "RptExceptions_Folder_MatchWithSubDirs_LT : " + ExpandedValue ) );
               }
            }
            else
            {
               excFound = EPClientException.IsDirectMatch( rptExceptions.Db, ExpandedValue, ExcType.ToString() );

               if ( TestUserExceptions )
               {
                  userExcFound = CheckUserExceptions( ExpandedValue, IncludeSubDirs, rptExceptions );
               }

               if ( excFound || userExcFound )
               {
                  rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Ok, "RptExceptions_Folder_MatchWithoutSubDirs_LT : " + ExpandedValue ) );
               }
            }

            /// if no exception was found for the actual path look for its parents folders.
            /// eg. for C:\program files\alvovio\antivirus\folder1
            /// we have an exception for c:\program files\alvovio\antivirus
            /// so mark it as an exception. 
            if ( !excFound && !userExcFound )
            {
               /// loop to look for folder name as substring of exception path
               String tmpExpandedValue = ExpandedValue;
               // For C:\A\B\C, LastIndexOf finds the final backslash and Remove cuts the string
               // there. The loop therefore tests C:\A\B, then C:\A, then C:, and stops once no
               // backslash is left.
               int index = 0;
               // The loop runs until no backslash remains or both flags are true. When user
               // exceptions are not tested, userExcFound stays false, so every parent level is
               // examined and each matching level can add its own row.
               while ( ( index = tmpExpandedValue.LastIndexOf( "\\" ) ) != -1 && ( !excFound || !userExcFound ) )
               {
                  tmpExpandedValue = tmpExpandedValue.Remove( index );
                  // A contained match on a parent gives an Ok row; failing that, a contained
                  // mismatch gives a Warning row. Either one sets excFound, and both rows quote
                  // the original path, not the trimmed parent.
                  if ( EPClientException.IsContainedMatch( rptExceptions.Db, tmpExpandedValue, ExcType.ToString() ) )
                  {
                     rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Ok, "RptExceptions_Folder_ContainedMatch_LT : " + ExpandedValue ) );
                     excFound = true;
                  }
                  else if ( EPClientException.IsContainedMisMatch( rptExceptions.Db, tmpExpandedValue, ExcType.ToString() ) )
                  {
                     rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Warning, "RptExceptions_Folder_ContainedMisMatch_LT : " + ExpandedValue ) );
                     excFound = true;
                  }

                  if ( TestUserExceptions )
                  {
                     // The user check here receives the full ExpandedValue rather than the trimmed
                     // parent, and when it matches it adds an Ok row on that pass.
                     userExcFound = CheckUserExceptions( ExpandedValue, IncludeSubDirs, rptExceptions );
                     if ( userExcFound )
                     {
                        rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Ok, "RptExceptions_Folder_ContainedMatch_LT : " + ExpandedValue ) );
                     }
                  }
               }

               // The Unmatched Warning row is added only when no level matched in either source.
               if ( !excFound && !userExcFound )
               {
                  rptExceptions.AddTest( new RptTestSingleCol( "IsSEPException", Tables.SdRptTbl.StatusType.Warning, "RptExceptions_Folder_Unmatched_LT : " + ExpandedValue ) );
               }
            }
         }
         catch ( Exception exception )
         {
            // A separate database handle is opened just for logging. The error is not rethrown, so
            // rows added before the failure remain on rptExceptions.
            using ( Db db = App.Current.Sdb.OpenDb( new ObjectName() ) )
            {
               new CmdLogEntry( new ObjectName( this ), Tables.SdCmdLogTbl.EntryType.Error,
                        "ExceptionToCheck - IsSEPException() " + exception.ToString() ).Write( db );
            }
         }
      }

      /// <summary>
      /// Returns true at the first user exclusion whose name equals inPath or occurs inside it,
      /// compared in lower case. When SubDir is true the entry must also have ExcludeSubDirs set;
      /// otherwise any name match counts. Example: inPath c:\data\logs and entry C:\Data match by
      /// containment. The exclusion list is reloaded from the database on every call.
      /// </summary>
      private bool CheckUserExceptions( string inPath, bool SubDir, RptExceptions rptExceptions )
      {
         bool foundInUserExceptions = false;
         List<UserExceptions> userExceptionsTable = LoadUserExceptions( rptExceptions );

         if ( userExceptionsTable.Capacity > 0 )
         {
            foreach ( var entry in userExceptionsTable )
            {
               if ( !String.IsNullOrEmpty( entry.DirectoryName ) )
               {
                  // Equality and containment lead to the same result, since an equal path also
                  // contains the name. The containment test also matches a name that appears in
                  // the middle of the path.
                  if ( inPath.ToLower() == entry.DirectoryName.ToLower() )
                  {
                     if ( SubDir )
                     {
                        if ( entry.ExcludeSubDirs )
                        {
                           foundInUserExceptions = true;
                           break;
                        }
                     }
                     else
                     {
                        foundInUserExceptions = true;
                        break;
                     }
                  }
                  else if ( inPath.ToLower().IndexOf( entry.DirectoryName.ToLower() ) >= 0 )
                  {
                     if ( SubDir )
                     {
                        if ( entry.ExcludeSubDirs )
                        {
                           foundInUserExceptions = true;
                           break;
                        }
                     }
                     else
                     {
                        foundInUserExceptions = true;
                        break;
                     }
                  }
               }
            }
         }
         return foundInUserExceptions;
      }

      /// <summary>
      /// Builds the user exclusion list from registry key rows whose path contains AV\Exclusions\,
      /// reading DirectoryName and ExcludeSubDirs under each key through the native registry view.
      /// An error ends the scan and is logged, and the entries collected so far are returned, so
      /// the result is never null.
      /// </summary>
      internal List<UserExceptions> LoadUserExceptions( RptExceptions dbAccess )
      {
         List<UserExceptions> UserExceptionsTable = new List<UserExceptions>();

         try
         {
            List<RegistryKeyRow> userExceptionsRegKeys = new List<RegistryKeyRow>( RegistryKeyRow.LookupList( dbAccess.Db,
               new SqlWhere().And( RegistryKeyTbl.Path_LTH, SqlWhere.Operator.Like, @"%AV\Exclusions\%" ) ) );

            foreach ( var reg in userExceptionsRegKeys )
            {
               SqlWhere userExceptionsMatch = new SqlWhere().And( RegistryValueTbl.ParentKey_LTH,
               SqlWhere.Operator.Equals, reg.UID );
               userExceptionsMatch.And( RegistryValueTbl.Name_LTH,
               SqlWhere.Operator.Like, "DirectoryName" );

               StRegValue stRegDirName = StRegValue.LookupByPath( dbAccess.Db,
               new Framework.Win.RegPath( reg.HiveName + "\\" + reg.Path ), "DirectoryName", Framework.SystemView.Native );
               StRegValue stRegExclSubDirs = StRegValue.LookupByPath( dbAccess.Db,
               new Framework.Win.RegPath( reg.HiveName + "\\" + reg.Path ), "ExcludeSubDirs", Framework.SystemView.Native );

               UserExceptions stUserExceptions = new UserExceptions();
               // Both lookups must return a value. If either returns null, the entry keeps a null
               // DirectoryName and is dropped below.
               if ( stRegDirName != null && stRegExclSubDirs != null )
               {
                  if ( stRegDirName.Exists )
                  {
                     stUserExceptions.DirectoryName = stRegDirName.Value;
                  }
                  if ( stRegExclSubDirs.Exists )
                  {
                     stUserExceptions.ExcludeSubDirs = stRegExclSubDirs.BoolValue;
                  }
               }

               // Keys without a non-empty directory name are skipped, so every returned entry
               // carries a DirectoryName.
               if ( !string.IsNullOrEmpty( stUserExceptions.DirectoryName ) )
               {
                  UserExceptionsTable.Add( stUserExceptions );
               }
            }
         }
         catch ( Exception e )
         {
            using ( Db db = App.Current.Sdb.OpenDb( new ObjectName() ) )
               new CmdLogEntry( new ObjectName( this ), Tables.SdCmdLogTbl.EntryType.Error,
                  "ExceptionToCheck - LoadUserExceptions() " + e.ToString() ).Write( db );
         }

         return UserExceptionsTable;
      }
   }
}
