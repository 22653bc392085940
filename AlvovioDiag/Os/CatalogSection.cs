/*
 * Builds, per OS architecture, three lists of catalog section headers and returns one of them
 * according to the kind of definitions directory being checked. The constructor seeds each list
 * with its common header, and SetCatalogSections then adds the architecture-specific headers.
 * GetDefSection returns the stored list itself rather than a copy.
 */
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Os {
    // CatalogSection is Used by SyvenorDefDirStatus to determine which file sections should be included in checking
    internal class CatalogSection {

        List<string> DefSections = new List<string>();
        List<string> BinHubSections = new List<string>();
        List<string> TextHubSections = new List<string>();

        internal CatalogSection(SdOs.OsArchitecture osArch) {
            DefSections.Add("[Files]");
            BinHubSections.Add("[Binary Hub Files - Common]");
            TextHubSections.Add("[Text Hub Files]");
            SetCatalogSections(osArch);
        }
    
        /// <summary>
        /// On Bit64 the EMT64AP header goes into the support and installer lists. Any other
        /// architecture gets the Intel header in both, plus a [W32] header in the support list
        /// only, so a 32-bit support list holds three entries.
        /// </summary>
        private void SetCatalogSections(SdOs.OsArchitecture osArch) {

            if(osArch == SdOs.OsArchitecture.Bit64) {
                string emt = "[Binary Hub Files - Win EMT64AP]";
                DefSections.Add(emt);
                BinHubSections.Add(emt);
            }
            else {
                string intel = "[Binary Hub Files - Intel]";
                BinHubSections.Add(intel);
                DefSections.Add(intel);
                DefSections.Add("[W32]");
            }            
        }

        /// <summary>
        /// Installer maps to the binary-hub list and DefsDist to the text-hub list. ForSupport, or
        /// any other value such as CurrentDefs, falls through to the support list.
        /// </summary>
        internal List<string> GetDefSection(SyvenorDefDirTbl.Type type) {
            switch(type) {
                case SyvenorDefDirTbl.Type.Installer:
                    return BinHubSections;
                case SyvenorDefDirTbl.Type.DefsDist:
                    return TextHubSections;
                case SyvenorDefDirTbl.Type.ForSupport:
                default:
                    return DefSections;
            }
        }
    }
}
