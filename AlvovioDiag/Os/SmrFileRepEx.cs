/*
 * Pairs a file with the reputation record built from an SMR reputation reply, and resubmits file
 * hashes for reputation in batches. Resubmit walks the input, opening a new SmrReputationQuery and
 * submit list at the start of each batch and adding each file to both. It hands full batches, and
 * the final partial one, to AddToList. AddToList submits the query, waits, and looks up each
 * file's reply by its SHA-256 hash, turning each answer into a SmrFileRepEx whose SmrRep holds the
 * mapped reputation and prevalence.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32.SafeHandles;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Framework.Win.SMR;
using Alvovio.Diag.Tables;

//
// There are two main files, there is a USN file, where the information is collected
// and an SMR file, where the information is displayed. This is that enhanced file
// that displayed the information.
//
namespace Alvovio.Diag.Os
    {
    public class SmrFileRepEx : SmrFileRep
        {
        public  SmrRep         SmrRep  { get; set; }

        public SmrFileRepEx( SmrFileRep smrFileRep, SmrReputation smrReputation )
                :  base( smrFileRep.FileId, smrFileRep.FullPath, smrFileRep.MD5Hash, smrFileRep.SHA256Hash )
            {
            // Reputation and Prevelance map raw values to table types, so a reputation of 80
            // becomes Good and a prevalence band of 0 becomes Unknown.
            SmrRep                            = new SmrRep( FileId, Reputation    ( smrReputation.Reputation ),
                                                                    smrReputation.FirstSeen,
                                                                    Prevelance   ( smrReputation.PrevalenceBand ) );
            }

        /// <summary>
        /// This is a re-submit
        /// </summary>
        public SmrFileRepEx( Int64 fileId, string fullPath, string md5Hash, string sha256 ) : base( fileId, fullPath, md5Hash, sha256 )
            {
            }

        //
        // Batch resubmit of files
        //
        public static List< SmrFileRepEx > Resubmit( List< SmrFileRep > smrFileRepList )
            {
            List< SmrFileRepEx >  retList      = new List< SmrFileRepEx >();
            List< SmrFileRep   >  submitList   = null;
            SmrReputationQuery    query        = null;

            int       cnt   = 0;

            foreach( SmrFileRep smrFileRep in smrFileRepList )
                {
                // A cnt of zero marks the start of a batch, so a fresh list and query are opened;
                // with an empty input no query is made and an empty list is returned.
                if( cnt == 0 )
                    {
                    submitList    = new List< SmrFileRep >();
                    query         = new SmrReputationQuery();
                    query.BeginQuery( @"YOUR_CLIENT_ID", @"rep-query.example", @"Support Tool", null );
                    }

                submitList.Add( smrFileRep );
                query.AddToQuery( new SmrFileRep( smrFileRep.FileId, smrFileRep.FullPath, smrFileRep.MD5Hash, smrFileRep.SHA256Hash ) );

                // The test runs before the increment, so a batch is sent when the 52nd file is
                // added, because cnt is 51 at that test. With 120 files the batches hold 52, 52
                // and 16.
                if( cnt++ > 50 )
                    {
                    AddToList( query, submitList, retList );
                    cnt          = 0;
                    }
                }

            // If there are left ones left over, query them as well
            if( cnt > 0 )
                {
                AddToList( query, submitList, retList );
                }

            return retList;
            }

        /// <summary>
        /// Helper function for Resubmit
        /// </summary>
        static void AddToList( SmrReputationQuery query, List< SmrFileRep > submitList, List< SmrFileRepEx > retList )
            {
            query.SubmitQuery();

            SmrReputation  smrReputation      = null;

            try
                {
                // A failure while waiting drops the whole batch, while a failure for one file
                // drops only that file, so the returned list can be shorter than the input.
                query.WaitForResults( 60000 );

                foreach( SmrFileRep smrFileRep in submitList )
                    {
                    try
                        {
                        // Results are matched by the SHA-256 hash after it is converted from hex
                        // text to bytes.
                        byte[]  SHA256Hash = SmrLpRep.HexStrToData( smrFileRep.SHA256Hash );
                        smrReputation      = query.GetResult( SHA256Hash, 60000 );
                        retList.Add( new SmrFileRepEx( smrFileRep, smrReputation ) );
                        }
                    catch( Exception )
                        {
                        }
                    }
                }
            catch( Exception )
                {
                }
            }
        }
    }
