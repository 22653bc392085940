/*
 * Classifies detected program items by a numbered type and turns a type into a display label.
 * Convert returns a spaced label for eleven multi-word members and falls back to the enum's own
 * name for the rest.
 */
using System;

namespace Alvovio.Diag.Framework
{
    public partial class Smr
    {
        public static String Convert(Smr.ProgramType type)
        {
            switch (type)
            {
                case ProgramType.AutorunFile: return ("Autorun file");
                case ProgramType.BootRecord: return ("Boot Record");
                case ProgramType.BrowserPlugin: return ("Browser Plugin");
                case ProgramType.BrowserToolbar: return ("Browser Toolbar");
                case ProgramType.DNSEntry: return ("DNS Entry");
                case ProgramType.ExplorerPlugin: return ("Explorer Plugin");
                case ProgramType.NetworkPlugin: return ("Network Plugin");
                case ProgramType.NetworkSettings: return ("Network Settings");
                case ProgramType.ShellExtension: return ("Shell Extension");
                case ProgramType.StartupItem: return ("Startup Item");
                case ProgramType.SystemSettings: return ("System Settings");
            }

            // For shared values such as 0, 3000 or 9000, the text may be any name holding that
            // value, e.g. Invalid instead of Unspecified.
            return (type.ToString());
        }

        /// <summary>
        /// Values are spaced apart rather than consecutive; the last six members only repeat
        /// earlier values.
        /// </summary>
        public enum ProgramType
        {
            Unspecified = 0,
            Driver = 1000,
            Service = 2000,
            Process = 3000,
            LSP = 3500,
            NetworkPlugin = 4000,
            Shortcut = 4500,
            AutorunFile = 4750,
            StartupItem = 5000,
            BHO = 5400,
            BrowserToolbar = 5500,
            BrowserPlugin = 6000,
            ShellExtension = 6500,
            ExplorerPlugin = 7000,
            DNSEntry = 7500,
            NetworkSettings = 8000,
            Directory = 8250,
            File = 9000,
            BootRecord = 9250,
            SystemSettings = 10000,
            AlvovioWhitelist = 10500,
            AlvovioBlacklist = 10750,
            ProductUpdate = 11000,
            Unknown = Unspecified,
            Unknown_Detection = Unspecified,
            Unknown_File = Unspecified,
            Invalid = Unspecified,
            Other = File,
            DriverConfig = Process,
        }
    }
}
