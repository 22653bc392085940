/*
 * Builds a report of the endpoint client's features: whether each is installed and whether it is
 * enabled. Run calls SetInstall to fill the shared feature list and each feature's install state.
 * It then calls SetConfig to set each configuration state from policy data or the registry, and
 * finally writes the list once. Both steps work on the single EPClientFeatures field, so SetConfig
 * sees exactly what SetInstall added. Any exception that escapes either step skips the write and
 * makes Run return Error.
 */
using System;
using System.Xml.XPath;
using Alvovio.Diag.Os;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Products
{
    public class GetFeatures : DataFormatter
    {
        /// <summary>
        /// Shared by SetInstall and SetConfig; it is created once per instance, and this class only
        /// appends to its list.
        /// </summary>
        EPClientFeatures epClientFeatures = new EPClientFeatures();

        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status retStatus = SdCmdTbl.Status.Unknown;
            try
            {
                // The Order of these calls should not be changed
                SetInstall();
                // SetConfig walks FeatureList, so it must run after SetInstall has filled it.
                // Write comes last so that each row carries both states.
                SetConfig();
                epClientFeatures.Write(Db);                
                retStatus = SdCmdTbl.Status.Ok;
            }
            catch (Exception)
            {
                retStatus = SdCmdTbl.Status.Error;
            }
            return retStatus;
        }

        /// <summary>
        /// Picks the feature list by product version and records, for each entry, whether its MSI
        /// feature is present. For the newer list it also appends a Download Insight entry whose
        /// state depends on whether ITPMain was found.
        /// </summary>
        private void SetInstall()
        {
            // Get Product version
            SdProd EPClientProduct = SdProd.Lookup(Db, "EPClient");
            // newRelease is set only in the non-11.0/12.0 branch. IPSNotInstalled is set only when
            // the ITPMain lookup fails.
            bool newRelease = false;
            bool IPSNotInstalled = false;

            // Different features list for differnt releases(version)
            if (EPClientProduct.Version.StartsWith("11.0") || EPClientProduct.Version.StartsWith("12.0"))
            {
                // Versions starting with "11.0" or "12.0" get these eight entries; any other
                // version, e.g. "14.2", takes the ten-entry list below. In this list Firewall and
                // Intrusion Prevention share the MSI name "Firewall", so both get their install
                // state from the same lookup.
                epClientFeatures.FeatureList.Add(new Feature("Antivirus and Antispyware Protection", "SAVMain", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\Filesystem\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Application and Device Control", "DCMain", Feature.FindFeatureType.DatFileElement, "/TridentConfig/Profile/Locations/Location", "/TridentConfig/Profile/Locations/Location/OSProtectionSettingGroupLink"));
                // None entries get NotConfigurable from SetConfig, whatever their install state.
                epClientFeatures.FeatureList.Add(new Feature("Firewall", "Firewall", Feature.FindFeatureType.None, string.Empty));
                epClientFeatures.FeatureList.Add(new Feature("Intrusion Prevention", "Firewall", Feature.FindFeatureType.RegistryNative, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\SMC", "smc_engine_status"));
                epClientFeatures.FeatureList.Add(new Feature("Notes Scanner", "NotesSnapin", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\LotusNotes\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Outlook Scanner", "OutlookSnapin", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\MicrosoftExchangeClient\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Pop3/SMTP Scanner", "Pop3Smtp", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\InternetMail\\RealTimeScan", "OnOff"));
                // Unknown type: SetConfig leaves this entry's configuration state untouched.
                epClientFeatures.FeatureList.Add(new Feature("Proactive Threat Protection Truscan", "COHMain", Feature.FindFeatureType.Unknown, string.Empty));
            }
            else
            {
                // The PolicyLink type carries four paths. The first pair locates the link element
                // under the location, and the second pair locates the linked group and the element
                // holding the attribute. For DCMain both group paths are the same, so the
                // attribute sits on the group itself.
                epClientFeatures.FeatureList.Add(new Feature("Application and Device Control", "DCMain", Feature.FindFeatureType.DatFileAttributePolicyLink, "/TridentConfig/Profile/Locations/Location", "/TridentConfig/Profile/Locations/Location/OSProtectionSettingGroupLink", "/TridentConfig/Profile/GlobalGroups/OSProtectionSettingGroupZone/OSProtectionSettingGroup", "/TridentConfig/Profile/GlobalGroups/OSProtectionSettingGroupZone/OSProtectionSettingGroup", "EnableOSProtection"));
                epClientFeatures.FeatureList.Add(new Feature("Firewall Protection", "Firewall", Feature.FindFeatureType.RegistryNative, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\SMC", "smc_engine_status"));
                epClientFeatures.FeatureList.Add(new Feature("Intrusion Protection", "ITPMain", Feature.FindFeatureType.DatFileAttribute, "/TridentConfig/Profile/GlobalGroups/SecuritySettingZone/SecuritySetting", "/TridentConfig/Profile/GlobalGroups/SecuritySettingZone/SecuritySetting", "EnableIds"));
                epClientFeatures.FeatureList.Add(new Feature("Network Threat Protection", "NTPMain", Feature.FindFeatureType.None, string.Empty));
                epClientFeatures.FeatureList.Add(new Feature("Notes Scanner", "NotesSnapin", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\LotusNotes\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Outlook Scanner", "OutlookSnapin", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\MicrosoftExchangeClient\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Pop3/SMTP Scanner", "Pop3Smtp", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\InternetMail\\RealTimeScan", "OnOff"));
                epClientFeatures.FeatureList.Add(new Feature("Proactive Theat Protection Truscan", "PTPMain", Feature.FindFeatureType.None, string.Empty));
                epClientFeatures.FeatureList.Add(new Feature("Sonar Protection", "TruScan", Feature.FindFeatureType.DatFileAttributePolicyLink, "/TridentConfig/Profile/Locations/Location", "/TridentConfig/Profile/Locations/Location/HPPPolicyLink", "/TridentConfig/Profile/GlobalGroups/HPPPolicyZone/HPPPolicy", "/TridentConfig/Profile/GlobalGroups/HPPPolicyZone/HPPPolicy/BASHPolicy", "Enabled"));
                epClientFeatures.FeatureList.Add(new Feature("Virus and Spyware Protection", "SAVMain", Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\Filesystem\\RealTimeScan", "OnOff"));

                newRelease = true;
            }

            // Check MSI installed Features
            MsiFeature testMSI = new MsiFeature();

            // A NullReferenceException from the lookup is taken as "feature absent". Any other
            // exception is swallowed and leaves IState unchanged.
            foreach (Feature availableFeature in epClientFeatures.FeatureList)
            {
                try
                {
                    // Lookups use the lowercased MSI name, e.g. "SAVMain" is looked up as
                    // "savmain".
                    MsiFeature.Lookup(Db, availableFeature.MSIName.ToLower());
                    availableFeature.IState = Feature.InstallState.Installed;
                }
                catch (NullReferenceException)
                {
                    availableFeature.IState = Feature.InstallState.NotInstalled;
                    // Only ITPMain's absence is remembered. ITPMain appears only in the newer
                    // list, so the flag can be true only when newRelease is.
                    if (availableFeature.MSIName.Equals("ITPMain"))
                    {
                        IPSNotInstalled = true;
                    }
                }
                catch { }
            }

            // Download Insight is added after the MSI loop with an explicit install state and an
            // empty MSI name, so it is never looked up. SetConfig still reads its DAOn registry
            // value.
            if (newRelease)
            {
                // Add Download Insight
                if (IPSNotInstalled)
                {
                    // With ITPMain missing the entry is PartiallyFunctional; otherwise it is
                    // Installed.
                    epClientFeatures.FeatureList.Add(new Feature("Download Insight", "", Feature.InstallState.PartiallyFunctional, Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\Filesystem\\RealTimeScan", "DAOn"));
                }
                else
                {
                    epClientFeatures.FeatureList.Add(new Feature("Download Insight", "", Feature.InstallState.Installed, Feature.FindFeatureType.RegistryWow64, "HKEY_LOCAL_MACHINE\\SOFTWARE\\Alvovio\\Alvovio Endpoint Protection\\AV\\Storages\\Filesystem\\RealTimeScan", "DAOn"));
                }
            }
        }

        /// <summary>
        /// Sets each feature's configuration state according to its lookup type, using one policy
        /// formatter whose path properties are overwritten for each feature. Exceptions from the
        /// policy-file reads are not caught here and end Run with Error. Registry failures are
        /// swallowed per feature.
        /// </summary>
        private void SetConfig()
        {
            // One formatter serves every feature. PolicyLink is not reset between features in this
            // loop, so a later DatFileAttribute read runs with whatever link an earlier PolicyLink
            // entry set; in the newer list DCMain comes before ITPMain.
            EPClientDataFormatter policy = new EPClientDataFormatter(Db, ScriptItemList);

            foreach (Feature feature in epClientFeatures.FeatureList)
            {
                switch (feature.FFType)
                {
                    // There is no configuration API available for these feature which are installed
                    case Feature.FindFeatureType.None:
                        feature.CState = Feature.ConfigurationState.NotConfigurable;
                        break;

                    // Define path for policy attribute value
                    case Feature.FindFeatureType.DatFileAttribute:
                        // AttributeValue "1" gives Enabled and "0" gives Disabled; anything else,
                        // e.g. an empty string, maps to Unknown.
                        policy.AttributeValueVarName = feature.MSIName;
                        policy.AttributeValueNode1 = feature.Path1;
                        policy.AttributeValueNode2 = feature.Path2;
                        policy.AttributeName = feature.AttributeName;
                        string sDatFileAttribute = policy.AttributeValue;
                        switch (sDatFileAttribute)
                        {
                            case "1":
                                feature.CState = Feature.ConfigurationState.Enabled;
                                break;
                            case "0":
                                feature.CState = Feature.ConfigurationState.Disabled;
                                break;
                            default:
                                feature.CState = Feature.ConfigurationState.Unknown;
                                break;
                        }
                        break;

                    case Feature.FindFeatureType.DatFileAttributePolicyLink:
                        // This is a two-step read. The element value found through Path1 and Path2
                        // becomes PolicyLink, and it must be set before AttributeValue is read for
                        // that read to see it. The attribute read uses the variable name MSIName
                        // plus "2", e.g. "TruScan2", so it does not overwrite the element's
                        // variable.
                        policy.ElementValueVarName = feature.MSIName;
                        policy.ElementValueNode1 = feature.Path1;
                        policy.ElementValueNode2 = feature.Path2;
                        policy.AttributeValueVarName = feature.MSIName + "2";
                        policy.AttributeValueNode1 = feature.Path3;
                        policy.AttributeValueNode2 = feature.Path4;
                        policy.AttributeName = feature.AttributeName;
                        string sPolicyLink = policy.ElementValue;
                        policy.PolicyLink = sPolicyLink;
                        string sDatFileAttributePolicyLink = policy.AttributeValue;
                        switch (sDatFileAttributePolicyLink)
                        {
                            case "1":
                                feature.CState = Feature.ConfigurationState.Enabled;
                                break;
                            case "0":
                                feature.CState = Feature.ConfigurationState.Disabled;
                                break;
                            default:
                                feature.CState = Feature.ConfigurationState.Unknown;
                                break;
                        }
                        break;

                    case Feature.FindFeatureType.DatFileElement:
                        policy.ElementValueVarName = feature.MSIName;
                        policy.ElementValueNode1 = feature.Path1;
                        policy.ElementValueNode2 = feature.Path2;
                        string sDatFileElement = policy.ElementValue;

                        // Only DCMain gets a state from this type: an empty element means Disabled
                        // and any text means Enabled. Other names leave CState unchanged.
                        if (feature.MSIName.Equals("DCMain"))
                        {
                            if (sDatFileElement == string.Empty)
                            {
                                feature.CState = Feature.ConfigurationState.Disabled;
                            }
                            else
                            {
                                feature.CState = Feature.ConfigurationState.Enabled;
                            }
                        }

                        break;

                    // This case reads the SMC key through the native registry view. "1" gives
                    // Enabled and "0" gives Disabled. Any other value leaves CState unchanged, and
                    // a failed lookup, including a null result whose Value access throws, is
                    // swallowed by the catch.
                    case Feature.FindFeatureType.RegistryNative:
                        try
                        {
                            StRegValue regValue;
                            regValue = StRegValue.LookupByPath(Db, feature.Path1, feature.Path2, SystemView.Native);
                            if (regValue.Value.Equals("1"))
                            {
                                feature.CState = Feature.ConfigurationState.Enabled;
                            }
                            else if (regValue.Value.Equals("0"))
                            {
                                feature.CState = Feature.ConfigurationState.Disabled;
                            }
                        }catch { }
                        break;

                    // Same mapping as the native case, but read through the default registry view.
                    case Feature.FindFeatureType.RegistryWow64:
                        try
                        {
                            StRegValue regValue;
                            regValue = StRegValue.LookupByPath(Db, feature.Path1, feature.Path2, SystemView.Default);
                            if (regValue.Value.Equals("1"))
                            {
                                feature.CState = Feature.ConfigurationState.Enabled;
                            }
                            else if (regValue.Value.Equals("0"))
                            {
                                feature.CState = Feature.ConfigurationState.Disabled;
                            }
                        }catch { }
                        break;
                    // Unknown entries keep whatever configuration state they were built with.
                    case Feature.FindFeatureType.Unknown:
                        break;
                }
            }
        }
    }
}
