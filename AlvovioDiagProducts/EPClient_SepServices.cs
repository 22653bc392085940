/*
 * Supplies the service lists used for EPClient checks. SepService records hold a service name,
 * with optional acceptable start modes, exit codes and flags, while the SepStandard, Sep121 and
 * AllSep lists carry names only. ForThisSystem picks an ScService list by the major release of
 * EPClient.Local. For 12.1 releases it starts from a fixed set and adds driver and network
 * services chosen by architecture, OS type and, for 12.1.2, a registry value. Every getter builds
 * a new list on each read, so callers may change the result freely.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
   /// <summary>
   /// The one-argument constructor leaves AcceptableStartModes at its default, AcceptableExitCodes
   /// null and both flags false.
   /// </summary>
   internal class SepService
   {
      internal string ServiceName { get; set; }
      internal ScService.StartMode AcceptableStartModes { get; set; }
      internal int[] AcceptableExitCodes { get; set; }
      internal bool CheckForRunningState { get; set; }
      internal bool CheckForInstalled { get; set; }

      internal SepService(string serviceName)
      {
         ServiceName = serviceName;
      }

      internal SepService(string serviceName, ScService.StartMode acceptableStartModes, int[] acceptableExitCodes,
         bool checkForRunningState = false, bool checkForInstalled = false)
      {
         ServiceName = serviceName;
         AcceptableStartModes = acceptableStartModes;
         AcceptableExitCodes = acceptableExitCodes;
         CheckForRunningState = checkForRunningState;
         CheckForInstalled = checkForInstalled;
      }
   }

   internal class SepServices
   {
      /// <summary>
      /// Concatenates the two name lists in order without removing duplicates: 18 standard names
      /// plus 8 specific names give 26 entries.
      /// </summary>
      internal static List<SepService> AllSep
      {
         get
         {
            var allSep = new List<SepService>();
            allSep.AddRange(SepStandard);
            allSep.AddRange(Sep121);

            return allSep;
         }
      }

      /// <summary>
      /// SEP services
      /// </summary>
      internal static List<SepService> SepStandard
      {
         get
         {
            var m_sepServices = new List<SepService>()
            {
               new SepService("EraserUtilRebootDrv"),
               new SepService("LiveUpdate"),
               new SepService("NAVENG"),
               new SepService("NAVEX15"),
               new SepService("SPBBCDrv"),
               new SepService("SRTSP"),
               new SepService("SRTSPL"),
               new SepService("SRTSPX"),
               new SepService("SYMREDRV"),
               new SepService("SYMTDI"),
               new SepService("SymEvent"),
               new SepService("Alvovio AntiVirus"),
               new SepService("ccEvtMgr"),
               new SepService("SmcService"),
               new SepService("SNAC"),
               new SepService("ccSetMgr"),
               new SepService("SysPlant"),
               new SepService("Teefer2")
            };
            return m_sepServices;
         }
      }

      /// <summary>
      /// SEP 12.1 specific services
      /// </summary>
      internal static List<SepService> Sep121
      {
         get
         {
            var m_sep121services = new List<SepService>()
            {
               new SepService("BHDrvx64"),
               new SepService("IDSVia64"),
               new SepService("SyDvCtrl"),
               new SepService("SymDS"),
               new SepService("SepMasterService"),
               new SepService("SymEFA"),
               new SepService("SymIRON"),
               new SepService("SYMNETS"),
             };

            return m_sep121services;
         }
      }

      /// <summary>
      /// Services to check for this system
      /// </summary>
      internal static List<ScService> ForThisSystem
      {
         // Returns an empty list when there is no local EPClient or its release is not one of the
         // four handled, so callers can iterate without a null check.
         get
         {
            if ( EPClient.Local == null )
            {
               return new List<ScService>();
            }
            else
            {
               switch ( EPClient.Local.MajorRelease )
               {
                  case EPClient.MajorRelease.SEP_11_0:
                  case EPClient.MajorRelease.SEP_12_0:
                     return Sep11ForThisSystem;

                  case EPClient.MajorRelease.SEP_12_1:
                  case EPClient.MajorRelease.SEP_12_1_2:
                     return Sep12_1ForThisSystem;

                  default:
                     return new List<ScService>();
               }
            }
         }
      }

      /// <summary>
      /// SEP 11 and 12 Services
      /// </summary>
      private static List<ScService> Sep11ForThisSystem
      {
         // Holds 21 fixed entries for 11.0 and 12.0 with no system-specific additions. The entries
         // that accept exit codes 0 and 1077 have false as their first flag, and SysPlant is the
         // only entry with false as its second flag.
         get
         {
            var m_sep12services = new List<ScService>()
            {
               new ScService("EraserUtilRebootDrv",          ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("LiveUpdate",                   ScService.StartMode.Manual,       new[]{0, 1077}, false, true, true),
               new ScService("NAVENG",                       ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("NAVEX15",                      ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("SPBBCDrv",                     ScService.StartMode.System,       new[]{0}, true, true, true),
               new ScService("SRTSP",                        ScService.StartMode.Auto,         new[]{0}, true, true, true),
               new ScService("SRTSPL",                       ScService.StartMode.AutoDelayed,  new[]{0, 1077}, false, true, true),
               new ScService("SRTSPX",                       ScService.StartMode.System,       new[]{0}, true, true, true),
               new ScService("SymEvent",                     ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("Alvovio AntiVirus",           ScService.StartMode.Disabled,     new[]{0}, true, true, true),
               new ScService("ccEvtMgr",                     ScService.StartMode.Disabled,     new[]{0}, true, true, true),
               new ScService("SmcService",                   ScService.StartMode.Auto,         new[]{0}, true, true, true),
               new ScService("SNAC",                         ScService.StartMode.AutoDelayed,  new[]{0, 1077}, false, true, true),
               new ScService("ccSetMgr",                     ScService.StartMode.Disabled,     new[]{0}, true, true, true),
               new ScService("SysPlant",                     ScService.StartMode.AutoDelayed,  new[]{0, 1077}, false, false, true),
               new ScService("Teefer2",                      ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("WPS",                          ScService.StartMode.System,       new[]{0}, true, true, true),
               new ScService("WpsHelper",                    ScService.StartMode.Manual,       new[]{0}, true, true, true),
               new ScService("RpcSs",                        ScService.StartMode.Disabled,     new[]{0}, true, true, true),
               new ScService("DcomLaunch",                   ScService.StartMode.Disabled,     new[]{0}, true, true, true),
               new ScService("eeCtrl",                       ScService.StartMode.System,       new[]{0}, true, true, true),
               
            };
           
            return m_sep12services;
         }
      }

      /// <summary>
      /// SEP 12.1 Services
      /// </summary>
      private static List<ScService> Sep12_1ForThisSystem
      {
         // Starts from 15 entries common to every 12.1 system and appends services that depend on
         // the machine. Example: a 64-bit system with OsType 12 on release 12.1 gets BHDrvx64,
         // IDSVia64, SymTDIv and Teefer2 with System start mode, 19 entries in all. It is reached
         // only through ForThisSystem, which has already ruled out a null EPClient.Local.
         get
         {
            var m_sepServicesForThisSystem = new List<ScService>()
            {
               new ScService("NAVENG",               ScService.StartMode.Manual,      new[]{0}, true, true, true),
               new ScService("NAVEX15",              ScService.StartMode.Manual,      new[]{0}, true, true, true),
               new ScService("SRTSP",                ScService.StartMode.Auto,        new[]{0}, true, true, true),
               new ScService("SRTSPX",               ScService.StartMode.System,      new[]{0}, true, true, true),
               new ScService("SymEvent",             ScService.StartMode.Manual,      new[]{0}, true, true, true),
               new ScService("SmcService",           ScService.StartMode.Auto,        new[]{0}, true, true, true),
               new ScService("SNAC",                 ScService.StartMode.AutoDelayed, new[]{0, 1077}, false, true, true),
               new ScService("SysPlant",             ScService.StartMode.AutoDelayed, new[]{0, 1077}, false, true, true),
               new ScService("SyDvCtrl",             ScService.StartMode.Manual,      new[]{0, 1077}, false, true, true),
               new ScService("SymDS",                ScService.StartMode.Boot,        new[] { 0 }, true, true, true),
               new ScService("SepMasterService",     ScService.StartMode.Auto,        new[]{0}, true, true, true),
               new ScService("SymEFA",               ScService.StartMode.Boot,        new[] { 0 }, true, true, true),
               new ScService("SymIRON",              ScService.StartMode.System,      new[] { 0 }, true, true, true),
               new ScService("EraserUtilRebootDrv",  ScService.StartMode.Manual,      new[]{0}, true, true, true),
               new ScService("eeCtrl",               ScService.StartMode.System,      new[]{0}, true, true, true),
            };

            bool sys64 = false;
            bool sys2003Server = false;
            bool sys2008Server = false;
            bool sys8AndAbove = false;
            string srcsrvice = null;
            // Any exception in the lookups or additions is swallowed. The list is then returned
            // with the 15 base entries plus whatever was appended before the failure.
            try
            {
               using ( var Db = App.Current.Sdb.OpenDb( new ObjectName() ) )
               {
                  // for sdosguid parameter, do not use Current SdOsGuid because this is stored in sdscan.db not sdproddef.db
                  SdSystem sys = DbVarClass<SdSystem>.Lookup( Db, App.Current.ExecutionDir );

                  sys64 = (sys.Architecture == Framework.SdOs.OsArchitecture.Bit64);                   

                  // Conditions for BHDrv/IDSVia/IDSXpa
                  sys2003Server = ( (int)sys.OsType < 11 );
                  // The OsType comparisons overlap. A value below 11 makes both sys2003Server and
                  // sys2008Server true, and the if/else chains below test sys2003Server first, so
                  // it wins. A value of exactly 13 sets none of the three flags.
                  sys2008Server = ( (int)sys.OsType < 13 );
                  sys8AndAbove = ( (int)sys.OsType > 13 );

                  // For 12.1.2, the CCSETSERVICENAME value read from the 64-bit registry view
                  // names an extra service. A missing key or a read error is ignored and leaves
                  // srcsrvice null, so no service is added for it.
                  if ( EPClient.Local.MajorRelease == EPClient.MajorRelease.SEP_12_1_2 )
                  {
                     // search based on registry key
                     // HKLM\Software\Alvovio\Alvovio Endpoint Protection\CurrentVersion\Common Client\PathExpansionMap
                     //"CCSETSERVICENAME"="Teefer3"
                     try
                     {
                        using ( var key = Framework.Win.RegKey.Open( "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\CurrentVersion\\Common Client\\PathExpansionMap", Framework.SystemView.Registry64 ) )
                        {
                           srcsrvice = key.GetStringValue( "CCSETSERVICENAME", "" );
                        }
                     }
                     catch
                     {

                     }
                  }
               }

               // Architecture picks the BHDrv suffix, and sys2003Server picks between the IDSXp
               // and IDSVi names for that architecture.
               if ( sys64 )
               {
                  m_sepServicesForThisSystem.Add( new ScService( "BHDrvx64", ScService.StartMode.System, new[] { 0 }, true, true, true ));
                  
                     if ( sys2003Server == true )
                     {
                        m_sepServicesForThisSystem.Add( new ScService( "IDSXpa64", ScService.StartMode.Auto, new[] { 0 }, true, true, true ) );
                     }
                     else
                     {
                        m_sepServicesForThisSystem.Add( new ScService( "IDSVia64", ScService.StartMode.Auto, new[] { 0 }, true, true, true ) );
                     }
               }
               else
               {
                  m_sepServicesForThisSystem.Add( new ScService( "BHDrvx86", ScService.StartMode.System, new[] { 0 }, true, true, true ) );

                     if ( sys2003Server == true )
                     {
                        m_sepServicesForThisSystem.Add( new ScService( "IDSXpx86", ScService.StartMode.Auto, new[] { 0 }, true, true, true ) );
                     }
                     else
                     {
                        m_sepServicesForThisSystem.Add( new ScService( "IDSVix86", ScService.StartMode.Auto, new[] { 0 }, true, true, true ) );
                     }
               }

               //  SYMNETS/SYMTDI need to be included and set properly based on operating system
               if ( sys2003Server == true)
               {
                  // Exactly one of SymTDI, SymTDIv or SYMNETS is added, chosen by the first OS
                  // flag that holds.
                  m_sepServicesForThisSystem.Add( new ScService( "SymTDI", ScService.StartMode.System, new[] { 0 }, true, true, true ) );
               }
               else if ( sys2008Server )
               {
                  m_sepServicesForThisSystem.Add( new ScService( "SymTDIv", ScService.StartMode.System, new[] { 0 }, true, true, true ) );
               }
               else
               {
                  m_sepServicesForThisSystem.Add( new ScService( "SYMNETS", ScService.StartMode.System, new[] { 0 }, true, true, true ) );
               }

               // only for 12.1.2 check for srcsrvice in PathExpansionMap
               if ( EPClient.Local.MajorRelease == EPClient.MajorRelease.SEP_12_1_2 )
               {
                  // INVP-991 CI for Srcsrvice in the client
                  if ( !string.IsNullOrEmpty( srcsrvice ) )
                  {
                     // The registry-named service is added with System start mode and false as its
                     // first flag.
                     m_sepServicesForThisSystem.Add( new ScService( srcsrvice, ScService.StartMode.System, new[] { 0 }, false, true, true ) );
                  }

                  // For Winevsp check if symelam exists in windows 8/8.1/2012
                  if ( sys8AndAbove )
                  {
                     // SymELAM is added only for 12.1.2 when OsType is above 13, and it accepts
                     // exit code 0 or 1077.
                     m_sepServicesForThisSystem.Add( new ScService("SymELAM", ScService.StartMode.Boot, new[]{0, 1077}, false, true, true));
                  }
               }

               // Teefer2 is added in both branches: with Manual start mode when sys2003Server
               // holds, and with System otherwise.
               if ( sys2003Server )
               {
                  m_sepServicesForThisSystem.Add( new ScService( "Teefer2", ScService.StartMode.Manual, new[] { 0 }, true, true, true ) );
               }
               else
               {
                  m_sepServicesForThisSystem.Add( new ScService( "Teefer2", ScService.StartMode.System, new[] { 0 }, true, true, true ) );
               }

            }
            catch(Exception)
            {

            }
            return m_sepServicesForThisSystem;
         }
      }
   }
}
