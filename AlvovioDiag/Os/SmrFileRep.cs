using System;
using Microsoft.Win32.SafeHandles;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
    {
    public class SmrFileRep  : SmrFileInfo
        {
        public Int64           FileId           { get; set; }
        public SmrFileRep( Int64 fileId, string fullPath, string md5Hash, string sha256 )
                : base( fullPath, md5Hash, sha256 )
            {
            FileId                = fileId;
            }

        /// <summary>
        /// When we go to write the LP report, we didn't save the reputation reponse.
        /// </summary>
        public void WriteLpRep( Db db, SmrReputation rep )
            {
            // Stores the reputation and then points this file's load-point row at the new record.
            Int64   smrRepUid  = new SmrRep( FileId, Reputation( rep.Reputation ), rep.FirstSeen, Prevelance( rep.PrevalenceBand ) ).Write( db );

            // Update the appropriate LpRep            
            SmrLpFile.Update( db, FileId, smrRepUid );
            }

        /// <summary>
        /// Used to create SmrMd5Hash during report generation
        /// </summary>
        public static void WriteLpRep( Db db, SmrReputation rep, string md5Hash )
            {
            // Construct the SmrRep file : can't save USN file object as a reputation requires file size
            SmrRep  smrRep     = new SmrRep( md5Hash, Reputation( rep.Reputation ), rep.FirstSeen, Prevelance( rep.PrevalenceBand ) );
            smrRep.Write( db );
            }

        /// <summary>
        /// Maps a raw score to a type by thresholds: 75 and up is Good, 8 to 74 InvalidSig, -14 to
        /// 7 Bad, -19 to -15 Unknown, and -20 or lower Undefined.
        /// </summary>
        public static SmrRepTbl.RepType Reputation( Int32 rep )
            {
            // Number less than -511 mean a SMR error
            if( rep >= 75 )
                {
                return SmrRepTbl.RepType.Good;
                }
            else if( rep >= 8 )
                {
                return SmrRepTbl.RepType.InvalidSig;
                }
            else if( rep > -15 )
                {
                return SmrRepTbl.RepType.Bad;
                }
            else if( rep > -20 )
                {
                return SmrRepTbl.RepType.Unknown;
                }
            else
                {
                // That should cover it, but to be safe
                return SmrRepTbl.RepType.Undefined;
                }
            }

        /// <summary>
        /// A band of 0 means unknown, 71 and up is popular, and 1 to 70 is rare.
        /// </summary>
        public static SmrRepTbl.PrevalenceType Prevelance( UInt32 PrevalenceBand )
            {
            if( PrevalenceBand == 0 )
                {
                return SmrRepTbl.PrevalenceType.Unknown;
                }
            else if( PrevalenceBand >= 71 )
                {
                return SmrRepTbl.PrevalenceType.Popular;
                }
            else
                {
                return SmrRepTbl.PrevalenceType.Rare;
                }
            }

        }
    }
