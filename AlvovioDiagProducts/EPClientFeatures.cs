namespace Alvovio.Diag.Products
{
    using System;
    using System.Collections.Generic;
    using Alvovio.Diag.Tables;

    /// <summary>
    /// DefinitionDate class holds the definition date information of a specified definition
    /// </summary>
    public class DefinitionDate
    {
        /// <summary>
        /// Name of definition
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Name of Registry Value that holds the definition date (as found in SYGNATE tree from ccSettings)
        /// </summary>
        public string ValueName { get; set; }

        /// <summary>
        /// Revision date string
        /// </summary>
        public string DateRevision { get; set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public DefinitionDate()
        {
            // Every string starts empty rather than null, so string operations on a new instance
            // do not throw; the three-argument constructor copies its arguments as given, nulls
            // included.
            this.Name = string.Empty;
            this.ValueName = string.Empty;
            this.DateRevision = string.Empty;
        }

        /// <summary>
        /// This constructor is used to fill all attributes of the class
        /// </summary>
        /// <param name="valueName">name of a registry value holding a definition date (as found in SYGNATE tree from ccSettings)</param>
        /// <param name="name">name of a definition</param>
        /// <param name="dateRevision">revision date string</param>
        public DefinitionDate(string name, string valueName, string dateRevision)
        {
            // Arguments are taken in the order name, valueName, dateRevision, which differs from
            // the order of the param tags above; all three are strings, so swapping two compiles
            // silently.
            this.Name = name;
            this.ValueName = valueName;
            this.DateRevision = dateRevision;
        }
    }

    /// <summary>
    /// EPClientFeatures class holds the features of the Endpoint Client.
    /// </summary>
    public class EPClientFeatures : DbVarClass<EPClientFeatures>
    {
        /// <summary>
        /// The base class is generic over this type and asks for this DLL name, so renaming the
        /// file or the property changes what the base resolves.
        /// </summary>
        protected override string Dll { get { return "EPClient.dll"; } }

        /// <summary>
        /// List of features
        /// </summary>
        public List<Feature> FeatureList
        {
            get;
            set;
        }

        public EPClientFeatures()
        {
            // The list starts empty, never null, so callers can add features or loop over it
            // without a null check; the setter can still replace it with null.
            FeatureList = new List<Feature>();
        }
    }

    /// <summary>
    /// Feature class holds the all information relevant for a specified feature.
    /// </summary>
    public class Feature
    {
        /// <summary>
        /// Name of the Feature
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Corresponding name of the Feature in MSI.
        /// </summary>
        public string MSIName
        {
            get;
            set;
        }

        public enum InstallState
        {
            /// <summary>
            /// Unknown is the first member and so the value 0, the default for an unset field;
            /// reordering the members changes what a zero-initialised state means.
            /// </summary>
            Unknown,            // only default
            NotInstalled,       // feature not present in the system, no (installation) information found at all
            Installed,          // feature present in the system (based on (installation) information found)
            /// <summary>
            /// Enabled, Disabled and PartiallyFunctional each imply Installed, yet a feature holds
            /// only one IState value, so code testing for Installed alone misses features in these
            /// states.
            /// </summary>
            Enabled,            // additional state of a feature: is installed AND is enabled
            Disabled,           // additional state of a feature: is installed AND is disabled, in some cases means partially functional only-> see PFF state
            /// <summary>
            /// This comment repeats the Disabled wording; the name marks a state between enabled
            /// and disabled, as the Disabled comment points to it.
            /// </summary>
            PartiallyFunctional // additional state of a feature: is installed AND is disabled, e.g. File drive email functionality in ccSvcHst
        }

        /// <summary>
        /// Installation state of the Feature. Default value is InstallState.Unknown
        /// </summary>
        public InstallState IState
        {
            get;
            set;
        }

        public enum FindFeatureType
        {
            /// <summary>
            /// None is value 0 and the default set by the constructors without a find type, marking
            /// a feature with no detection properties.
            /// </summary>
            None,
            RegistryNative,
            RegistryWow64,
            DatFileAttribute,
            DatFileElement,
            DatFileAttributePolicyLink,
            /// <summary>
            /// Unknown is last here, unlike the other two enums where it is first and therefore the
            /// default, so a zeroed value of this enum reads as None, not Unknown.
            /// </summary>
            Unknown
        }

        /// <summary>
        /// Used to set which enum method to use when looking at path 1 (and path 2) to detect if the feature is installed
        /// Default value is None because there are only a few features with no properties defined at all. So this enum is mainly helpful to show which feature has those no properties defined and is therefore no feature at all.
        /// </summary>
        public FindFeatureType FFType
        {
            get;
            set;
        }

        /// <summary>
        /// This is path to check during feature detection to check for "independently assigned features" aka "stand-alone features"
        /// </summary>
        public string Path1
        {
            get;
            set;
        }

        /// <summary>
        /// This is path to check during feature detection to check for "independently assigned features" aka "stand-alone features". If Path1 is specified, Path2 often needs to be "INSTALLED" in that case.
        /// </summary>
        public string Path2
        {
            get;
            set;
        }

        /// <summary>
        /// This is used for features like LiveUpdate Policy (new, only available since SEP 11.0, only installed by default with some packages but not installed with others like e.g. DE 5.1) which are listed under DetectionLogic (agentClient key / agentClientCommon key), but they come with a policy link that pulls more detection logic from the policy.xml files locations.dat location: DLP/LiveUpdate/Limits/<Attribute>/Value
        /// </summary>
        public string Path3
        {
            get;
            set;
        }

        /// <summary>
        /// This is used for features like LiveUpdate Policy (new, only available since SEP 11.0, only installed by default with some packages but not installed with others like e.g. DE 5.1) which are listed under DetectionLogic (agentClient key / agentClientCommon key), but they come with a policy link that pulls more detection logic from the policy.xml files locations.dat location: DLP/LiveUpdate/Limits/<Attribute>/AttributeTargetKey
        /// </summary>
        public string Path4
        {
            get;
            set;
        }

        /// <summary>
        /// This is used for the FindFeatureType.DatFileAttribute and is the registry attribute name to check in the path (its value determines if a feature is enabled/disabled or not present)
        /// </summary>
        public string AttributeName
        {
            get;
            set;
        }

        public enum ConfigurationState
        {
            /// <summary>
            /// Unknown is value 0 and the state every constructor sets; no constructor takes a
            /// configuration state, so it only changes through the setter.
            /// </summary>
            Unknown,            // only default
            Enabled,            // feature is configured and available
            Disabled,           // feature is configured and available, but policy setting disables it -> attribute name will be used to tell if the feature is disabled
            NotConfigurable     // feature is available but can't be configured (e.g. an extender component which is a part of the installation, but never user-configurable)
        }

        /// <summary>
        /// Configuration state of the Feature. Default value is ConfigurationState.Unknown
        /// </summary>
        public ConfigurationState CState
        {
            get;
            set;
        }

        /// <summary>
        /// Default constructor, only fills default values for the new feature
        /// </summary>
        public Feature()
        {
            // Every field gets an explicit value so a feature built with this constructor has no
            // null strings and starts in the Unknown and None states.
            this.Name = string.Empty;
            this.MSIName = string.Empty;
            this.IState = InstallState.Unknown;
            this.FFType = FindFeatureType.None;
            this.Path1 = string.Empty;
            this.Path2 = string.Empty;
            this.Path3 = string.Empty;
            this.Path4 = string.Empty;
            this.AttributeName = string.Empty;
            this.CState = ConfigurationState.Unknown;
        }         

        /// <summary>
        /// This method is used when only one path is used for the feature to find in FindFeature() method
        /// </summary>
        /// <param name="name">Name of the Feature</param>
        /// <param name="msiName">Corresponding name of the Feature in MSI.</param>
        /// <param name="ffType">FindFeatureType which determines how to check path1 to find out the state of the feature</param>
        /// <param name="path1">Registry path to check during feature detection</param>
        public Feature(string name, string msiName, FindFeatureType ffType, string path1)
        {
            // Fields that take no argument here are set to empty strings or Unknown, matching the
            // default constructor, so code reading any path need not check for null unless a
            // caller passed one.
            this.Name = name;
            this.MSIName = msiName;
            this.IState = InstallState.Unknown;
            this.FFType = ffType;
            this.Path1 = path1;
            this.Path2 = string.Empty;
            this.Path3 = string.Empty;
            this.Path4 = string.Empty;
            this.AttributeName = string.Empty;
            this.CState = ConfigurationState.Unknown;
        }

        /// <summary>
        /// This method is used when two different paths are used for the feature to find in FindFeature() method
        /// </summary>
        /// <param name="name">Name of the Feature</param>
        /// <param name="msiName">Corresponding name of the Feature in MSI.</param>
        /// <param name="ffType">FindFeatureType which determines how to check path1 or path2 to find out the state of the feature</param>
        /// <param name="path1">(First) registry path to check during feature detection</param>
        /// <param name="path2">(Second) registry path/value to check during feature detection</param>
        public Feature(string name, string msiName, FindFeatureType ffType, string path1, string path2)
        {
            this.Name = name;
            this.MSIName = msiName;
            this.IState = InstallState.Unknown;
            this.FFType = ffType;
            this.Path1 = path1;
            this.Path2 = path2;
            this.Path3 = string.Empty;
            this.Path4 = string.Empty;
            this.AttributeName = string.Empty;
            this.CState = ConfigurationState.Unknown;
        }

        /// <summary>
        /// Constructor to fill all attributes of the class
        /// </summary>
        /// <param name="name">Name of the Feature</param>
        /// <param name="msiName">Corresponding name of the Feature in MSI.</param>
        /// <param name="state">Install state of the Feature. Default value is InstallState.Unknown</param>
        /// <param name="ffType">FindFeatureType which determines how to check path1 or path2 to find out the state of the feature</param>
        /// <param name="path1">(First) registry path to check during feature detection</param>
        /// <param name="path2">(Second) registry path/value to check during feature detection</param>
        public Feature(string name, string msiName, InstallState state, FindFeatureType ffType, string path1, string path2)
        {
            // This is the only constructor that takes the install state; all the others start at
            // InstallState.Unknown.
            this.Name = name;
            this.MSIName = msiName;
            this.IState = state;
            this.FFType = ffType;
            this.Path1 = path1;
            this.Path2 = path2;
            this.Path3 = string.Empty;
            this.Path4 = string.Empty;
            this.AttributeName = string.Empty;
            this.CState = ConfigurationState.Unknown;
        }

        /// <summary>
        /// This method is used when two different paths are used for the feature to find in FindFeature() method
        /// </summary>
        /// <param name="name">Name of the Feature</param>
        /// <param name="msiName">Corresponding name of the Feature in MSI.</param>
        /// <param name="ffType">FindFeatureType which determines how to check path1 or path2 to find out the state of the feature</param>
        /// <param name="path1">(First) registry path to check during feature detection</param>
        /// <param name="path2">(Second) registry path/value to check during feature detection</param>
        /// <param name="attribute">registry attribute name to check in the path (its value determines if a feature is enabled/disabled or not present)</param>
        public Feature(string name, string msiName, FindFeatureType ffType, string path1, string path2, string attribute)
        {
            // AttributeName is filled here while Path3 and Path4 stay empty; only the
            // eight-argument constructor sets all four paths.
            this.Name = name;
            this.MSIName = msiName;
            this.IState = InstallState.Unknown;
            this.FFType = ffType;
            this.Path1 = path1;
            this.Path2 = path2;
            this.Path3 = string.Empty;
            this.Path4 = string.Empty;
            this.AttributeName = attribute;
            this.CState = ConfigurationState.Unknown;
        }

        /// <summary>
        /// This method is used when a more complex path is used to check if a feature is enabled
        /// used for the LiveUpdate policy feature which is present only in SEP 11.0 and newer installable feature.
        /// </summary>
        /// <param name="name">Name of the Feature</param>
        /// <param name="msiName">Corresponding name of the Feature in MSI.</param>
        /// <param name="ffType">FindFeatureType which determines how to check path1 or path2 to find out the state of the feature</param>
        /// <param name="path1">(First) registry path to check during feature detection for "independent features" aka "stand-alone features"</param>
        /// <param name="path2">(Second) registry path/value to check during feature detection for "independent features" aka "stand-alone features"</param>
        /// <param name="path3">This is used for features like LiveUpdate Policy (new, only available since SEP 11.0, only installed by default with some packages but not installed with others like e.g. DE 5.1) which are listed under DetectionLogic (agentClient key / agentClientCommon key), but they come with a policy link that pulls more detection logic from the policy.xml files locations.dat location: DLP/LiveUpdate/Limits/<Attribute>/Value</param>
        /// <param name="path4">This is used for features like LiveUpdate Policy (new, only available since SEP 11.0, only installed by default with some packages but not installed with others like e.g. DE 5.1) which are listed under DetectionLogic (agentClient key / agentClientCommon key), but they come with a policy link that pulls more detection logic from the policy.xml files locations.dat location: DLP/LiveUpdate/Limits/<Attribute>/AttributeTargetKey</param>
        /// <param name="attribute">registry attribute name to check in the path (its value determines if a feature is enabled/disabled or not present)</param>
        public Feature(string name, string msiName, FindFeatureType ffType, string path1, string path2, string path3, string path4, string attribute)
        {
            // Path3 and Path4 are assigned in argument order, so a caller swapping the Value and
            // AttributeTargetKey locations gets no compile error, since both are strings.
            this.Name = name;
            this.MSIName = msiName;
            this.IState = InstallState.Unknown;
            this.FFType = ffType;
            this.Path1 = path1;
            this.Path2 = path2;
            this.Path3 = path3;
            this.Path4 = path4;
            this.AttributeName = attribute;
            this.CState = ConfigurationState.Unknown;
        }
    }
}
