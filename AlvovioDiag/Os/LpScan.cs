/*
 * AutoRuns is a database-backed variable class, tied to Smr.dll, that holds one AutoRun entry per
 * drive: its autorun status, drive, drive type, message and file ID.
 */
using System;
using System.Collections.Generic;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Os
    {
    public class AutoRuns  : DbVarClass< AutoRuns >
        {
        protected override string  Dll
            {
            get { return @"Smr.dll"; }
            }

        public List< AutoRun >  AutoRunList     { get; set; }

        public AutoRuns()
            {
            // Starts as an empty list rather than null, so enumerating an AutoRuns with no entries
            // yields nothing.
            AutoRunList     = new List< AutoRun >();
            }
        }

    public class AutoRun
        {
        public SdRptTbl.StatusType  Status      { get; set; }
        public string               Drive       { get; set; }
        public string               DriveType   { get; set; }
        public string               Message     { get; set; }
        public Int64                FileId      { get; set; }
        }
    }
