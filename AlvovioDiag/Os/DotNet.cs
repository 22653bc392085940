/*
 * Finds the installed .NET Framework versions by listing the version-named subkeys of the NDP
 * setup registry key, and keeps them as a DbVarClass record with an IsInstalled flag. ScDotNet
 * fills the list inside a transaction, writes the record, and then copies each version and the
 * highest one into OsInfo.Current. DotNet answers version questions by string-prefix matching or
 * SdVersion comparison. The "v" prefix on each entry is assumed throughout and stripped before
 * numeric comparison.
 */
using System;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;
using Microsoft.Win32;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Management;
using System.Security;

namespace Alvovio.Diag.Os
{
    public class DotNet : DbVarClass<DotNet>
    {
        public enum Version
        {
            v1_0,
            v1_1,
            v2_0,
            v3_0,
            v3_5,
            v4_0,
            /// <summary>
            /// An alias with the same underlying value as v2_0, so both names select the same
            /// switch case.
            /// </summary>
            Version2 = v2_0
        }

        public DotNet()
        {
            VersionList = new List<string>();
            IsInstalled = false;
        }

        protected override string Dll
        {
            get { return "Os.dll"; }
        }

        public string MaxVersion
        {
            get
            {
                // An empty list returns "" rather than a version.
                if (VersionList.Count == 0)
                    return "";
                try
                {
                    SdVersion maxV = null;
                    foreach (string ver in VersionList)
                    {
                        // The null test comes first, so the first entry is taken without
                        // comparing; after that, an entry replaces maxV only when it compares
                        // greater. The Substring(1) drops the leading "v".
                        if (maxV == null || maxV.CompareTo(ver.Substring(1)) == SdVersion.Result.Less)
                            maxV = new SdVersion(SdVersion.Type.NumDots, ver.Substring(1));
                    }
                    return "v" + maxV.ToString();
                }
                catch
                {
                    // Any exception while parsing or comparing yields "", the same result as an
                    // empty list.
                    return "";
                }
            }
        }

        public string MaxVersionNoV
        {
            get
            {
                string ver = MaxVersion;
                // Drops the "v" from MaxVersion, so "v4.0" becomes "4.0" and "" stays "".
                if (ver.StartsWith("v"))
                    return ver.Substring(1);
                else
                    return ver;
            }
        }

        public List<string> VersionList { get; set; }
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Check if the specified .NET version is available
        /// </summary>
        /// <param name="version">.NET version to check for</param>
        /// <returns>If the version is available</returns>
        public bool IsVersionInstalled(Version version)
        {
            // Returns false before searching when no version was found, so an empty list never
            // reaches FindIndex.
            if (!IsInstalled)
                return false;

            int pos = -1;
            switch (version)
            {
                case Version.v1_0:
                    pos = VersionList.FindIndex(s => s.StartsWith("v1.0"));
                    break;
                case Version.v1_1:
                    pos = VersionList.FindIndex(s => s.StartsWith("v1.1"));
                    break;
                case Version.v2_0:
                    pos = VersionList.FindIndex(s => s.StartsWith("v2.0"));
                    break;
                case Version.v3_0:
                    pos = VersionList.FindIndex(s => s.StartsWith("v3.0"));
                    break;
                case Version.v3_5:
                    pos = VersionList.FindIndex(s => s.StartsWith("v3.5"));
                    break;
                case Version.v4_0:
                    pos = VersionList.FindIndex(s => s.StartsWith("v4.0"));
                    break;
            }

            if (pos != -1)
                return true;
            return false;

        }

        /// <summary>
        /// Check if the version specified is installed. If accept_newer is true then also newer versions are accepted (ex 2.0.12 and 2.0.11 both when asking for 2.0)
        /// </summary>
        /// <param name="version">Version to check for</param>
        /// <param name="accept_newer">If a greater version should be accepted</param>
        /// <returns>Wether the version is available </returns>
        public bool IsVersionInstalled(string version, bool accept_newer)
        {
            foreach (string ver in VersionList)
            {
                // Appending a dot to both sides makes the match stop at a component boundary:
                // "2.0" matches "v2.0" and "v2.0.50727" but not "v2.01". Unlike the enum overload,
                // this one does not check IsInstalled.
                if ((ver + ".").StartsWith("v" + version + "."))
                    return true;
                // With accept_newer set, an entry that SdVersion ranks above the request also
                // counts, after its "v" is removed.
                if (accept_newer)
                {
                    SdVersion v = new SdVersion(SdVersion.Type.NumDots, ver.Substring(1));
                    if (v.CompareTo(version) == SdVersion.Result.Greater)
                        return true;
                }
            }
            return false;
        }
    }

    public class ScDotNet : Collector
    {
        /// <summary>
        /// The single instance that IsRegEntries fills, Write stores, and the OsInfo update reads,
        /// so the registry scan must run first.
        /// </summary>
        DotNet _DotNet = new DotNet();

        public override SdCmdTbl.Status Run()
        {
            Sql.TransactionBegin(Db);
            IsRegEntries(Db);
            _DotNet.Write(Db);
            Sql.TransactionEnd(Db);

            // Assigns OsInfo.Current.DotNet once per entry, in list order.
            foreach (var ver in _DotNet.VersionList)
            {
                OsInfo.Current.DotNet = ver;
            }
            if (_DotNet.VersionList.Count > 0)
            {
                OsInfo.Current.DotNetMax = _DotNet.MaxVersion;
            }

            return SdCmdTbl.Status.Success;
        }

        private bool IsRegEntries(Db db)
        {
            RegistryCollector reg = new RegistryCollector(db);

            try
            {
                // The NDP key is collected through the Wow64 view, and the key is then looked up
                // in the database from that collected data.
                StRegKey key = StRegKey.Lookup(db,
                    reg.CollectFullKeyContents("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\NET Framework Setup\\NDP", SystemView.Wow64, false));

                if (StRegKey.IsPresent(key))
                {
                    foreach (StRegKey subkey in key.GetSubkeys(SystemView.Wow64))
                    {
                        // Keeps only subkeys such as "v4.0" or "v2.0.50727"; a name without a dot
                        // is skipped.
                        if (subkey.Name.StartsWith("v") && subkey.Name.Contains("."))
                        {
                            _DotNet.VersionList.Add(subkey.Name);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Set after the try block, so a registry failure still leaves IsInstalled matching the
            // list, usually false.
            _DotNet.IsInstalled = _DotNet.VersionList.Count != 0;
            return _DotNet.IsInstalled;
        }
    }
}
