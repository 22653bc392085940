/*
 * Configures a WppLogger trace session for the EPClient product. The constructor sets the base
 * file name and a 55 MB size limit in fields the base class owns. The overrides supply the product
 * and session names, an output folder and the trace providers identified by GUID.
 */
using System;
using System.Collections.Generic;
using Alvovio.Diag.Os;
using System.IO;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
   public class EPWppLogger : WppLogger
   {
      public EPWppLogger()
         : base()
      {
         base_filename = "SEPAutoTraceSession_";
         max_size_mb = 55; // 55 MB
      }

      public override string ProductShortName
      {
         get { return "EPClient"; }
      }

      public override string SessionId
      {
         get { return "SdEPClient"; }
      }

      /// <summary>
      /// Each read rebuilds the path under the TEMP environment variable and creates the folder;
      /// Directory.CreateDirectory does nothing if the folder already exists. An unset TEMP gives a
      /// null first argument, which makes Path.Combine throw.
      /// </summary>
      public override string OutputDirectory
      {
         get
         {
            string workingDirectory = Path.Combine( Environment.GetEnvironmentVariable( "TEMP" ), "symdiag_etl" );
            Directory.CreateDirectory( workingDirectory );

            return workingDirectory;
         }
      }

      /// <summary>
      /// Reads and writes the same max_size_mb field the constructor sets, so the value is in
      /// megabytes.
      /// </summary>
      public int MaxFileSize
      {
         get { return max_size_mb; }
         set { max_size_mb = value; }
      }

      /// <summary>
      /// A new list of 20 providers is built on each read, so changes a caller makes to it do not
      /// carry over.
      /// </summary>
      public override List<Provider> ProviderList
      {
         get
         {
            List<Provider> providerList = new List<Provider>()
      {
					new Provider("FD7A03BB-C60D-421d-BC3A-B41D39F2786B"),	// AP
					new Provider("4321B91D-5F9A-413C-9E44-25694C9FE289"),	//SLSvc
					new Provider("95614180-1242-42d7-9127-73E7383FB864"),   // SyvenorEFA/SNAC Filter
					new Provider("E9D3F525-72D6-42d7-9716-516BBC380A79"),	// SymIRON
					new Provider("86EE033A-2259-4e4e-82BC-79C7FB353D27"),	// Devctrl
					new Provider("F3DC100B-E358-4b6f-A99B-87BD17F3799E"),	// EEHost
					new Provider("21CE9426-94D5-4569-BFDA-8316E782408B"),	// IDS
					new Provider("E211DD18-5297-404a-AF6E-67B4E2C1DB36"),	// ProtocolMgr
					new Provider("35944F31-1963-43C8-8242-FC0ED8E4F7D8"),	// SPBBC
					new Provider("E0577D16-0113-414A-9B26-8550F07CA273"),	// SymEBM
					new Provider("29A90309-744B-46b2-9E4A-19B95D5916DA"),	// Symefaapi
					new Provider("016993B2-C082-4156-ADB3-23D921C29F67"),	// Symefasvc
					new Provider("7B47BF11-0840-436B-9FD9-9C7C6D389679"),	// Symefauirunner
					new Provider("5B0C049F-9CEA-4C0f-9F77-85732D03717E"),	// Symfe
					new Provider("0A65EB75-9D22-44D5-959C-5DE3EB22D19C"),	// SymRedline
					new Provider("A61EAACA-B936-4166-8C6A-2369E7B55E6B"),	// SAVRT7.5
					new Provider("2422F5E5-77A5-4d73-8F21-A0E3C4F1A6D1"),	// TrustedProcessOverride
					new Provider("0B4200D6-A1B1-4382-A016-4C51888FA720"),	// VSDaemon32.exe/VSDaemon64.exe provider
					new Provider("77BA407B-0B5D-4DF2-921B-99E277181BE4"),	// VSManage.exe
					new Provider("ACB3C34F-F783-4209-97BD-3BBAF5F3DD80")	// SoNAS Filter
				 };

            return providerList;
         }
      }
   }
}
