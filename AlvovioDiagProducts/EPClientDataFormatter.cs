using System;
using System.Collections.Generic;

using Alvovio.Diag;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    /// <summary>
    /// Base class for EPClient specific data formatters.
    /// This class is used in almost all EPClient diagnostic scenarios
    /// so it is similar to Client base class in Endpoint Protection product folder.
    /// </summary>
    public class EPClientDataFormatter
    {
        /// <summary>
        /// Every property getter reads from this database; with the parameterless constructor it is
        /// null, and getters fall back to their defaults.
        /// </summary>
        private Framework.Db _Db;
        private Dictionary<string, ScriptItem> _dCItems;

        #region Policy Members
        /// <summary>
        /// The private fields below are written only by setters; the getters never read them.
        /// </summary>
        private string _PolicyClientGroup;
        private string _PolicyLocation;
        private string _PolicyLocationAwareness;
        private string _PolicyClientControlMode;
        private string _PolicySN;
        #endregion

        #region Comm Members
        private string _CommLastHeartbeatDT;
        private string _CommHeartbeatResult;
        private string _CommCommunicationStatus;
        #endregion

        #region Exceptions
        private ICollection<EPClientException> _Exceptions;
        #endregion

        #region Policy Values
        private string _AttributeValue;
        private string _ElementValue;
        #endregion

        #region Versions
        private EPClientVersions _Versions;
        #endregion

        public EPClientDataFormatter() : base()
        {
            PolicyLink = string.Empty;
        }

        public EPClientDataFormatter(Framework.Db db) : this()
        {
            _Db = db;
        }

        public EPClientDataFormatter(Framework.Db db, Dictionary<string, ScriptItem> dCItems) : this()
        {
            _Db = db;
            _dCItems = dCItems;
        }

        /// <summary>
        /// Represents the client group of the SEP Manager
        /// </summary>
        public string PolicyClientGroup
        {
            // Each get reruns the formatter and then reads its stored variable, so every read
            // costs a full collection.
            get 
            {
                try
                {
                    new GetPolicyClientGroup().DirectCmd(new ObjectName(), null);
                    // Any failure in the command or the read returns an empty string, not an
                    // exception.
                    return DbVar.Get<String>(_Db, "EPClient.Policy.ClientGroup");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _PolicyClientGroup = value; }
        }

        /// <summary>
        /// Represents the Location of the SEP Manager
        /// </summary>
        public string PolicyLocation
        {
            get
            {
                try
                {
                    new GetPolicyLocation().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Policy.Location");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _PolicyLocation = value; }
        }

        /// <summary>
        /// Represents the location awareness of the SEP Manager
        /// </summary>
        public string PolicyLocationAwareness
        {
            get
            {
                try
                {
                    new GetPolicyLocationAwareness().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Policy.LocationAwareness");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _PolicyLocationAwareness = value; }
        }

        /// <summary>
        /// Represents the Client Control Mode of the SEP Manager
        /// </summary>
        public string PolicyClientControlMode
        {
            get
            {
                try
                {
                    new GetPolicyClientControlMode().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Policy.ClientControlMode");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _PolicyClientControlMode = value; }
        }

        /// <summary>
        /// Represents the Stamp of the Config File
        /// </summary>
        public string PolicySN
        {
            get
            {
                try
                {
                    new GetPolicySN().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Policy.SN");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _PolicySN = value; }
        }

        /// <summary>
        /// Represents the Last Heartbeat DateTime from Sylink.xml
        /// </summary>
        public string CommLastHeartbeatDT
        {
            get
            {
                try
                {
                    new GetCommLastHeartbeatDT().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Comm.LastHeartbeatDT");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _CommLastHeartbeatDT = value; }
        }

        /// <summary>
        /// Represents the Heartbeat Result from Sylink.xml
        /// </summary>
        public string CommHeartbeatResult
        {
            get
            {
                try
                {
                    new GetCommHeartbeatResult().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Comm.HeartbeatResult");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _CommHeartbeatResult = value; }
        }

        /// <summary>
        /// Represents the Status of Communication from Sylink.xml
        /// </summary>
        public string CommCommunicationStatus
        {
            get
            {
                try
                {
                    new GetCommCommunicationStatus().DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Comm.ConnectionStatus");
                }
                catch (Exception) { return string.Empty; }
            }

            set { _CommCommunicationStatus = value; }
        }

        /// <summary>
        /// Represents the client exceptions
        /// </summary>
        public ICollection<EPClientException> Exceptions
        {
            get
            {
                try
                {
                    new GetExceptions().DirectCmd(new ObjectName(), null);
                    // Returns null on failure, unlike the string properties, which return an empty
                    // string.
                    return EPClientException.LookupList(_Db);
                }
                catch (Exception) { return null; }
            }

            set { _Exceptions = value; }
        }

        /// <summary>
        /// Represents the Attribute Value name 
        /// </summary>
        public string AttributeValueVarName { get; set; }

        /// <summary>
        /// Represents the Attribute Value node1 
        /// </summary>
        public string AttributeValueNode1 { get; set; }

        /// <summary>
        /// Represents the Attribute Value node2 
        /// </summary>
        public string AttributeValueNode2 { get; set; }

        /// <summary>
        /// Attribute name
        /// </summary>
        public string AttributeName { get; set; }

        /// <summary>
        /// <example>
        /// For Idsfw the link value will be "GlobalSetting"
        /// From pulling attribute ServiceError idsfw node and link display GlobalSetting, 
        /// then we will set PolicyLink as "GlobalSetting" and this will help in
        /// display the attributes.
        /// </example> 
        /// </summary>
        public string PolicyLink { get; set; }

        /// <summary>
        /// Represents the Attribute Value
        /// </summary>
        public string AttributeValue
        {
            get
            {
                try
                {
                    // The four attribute settings must be set before reading; the result is stored
                    // under "EPClient.Policy." plus AttributeValueVarName.
                    new GetPolicyAttributeValue(AttributeValueVarName, AttributeValueNode1, AttributeValueNode2, AttributeName, _dCItems, PolicyLink).DirectCmd(new ObjectName(), null);
                    // A null AttributeValueVarName reads "EPClient.Policy." with no suffix.
                    return DbVar.Get<String>(_Db, "EPClient.Policy." + AttributeValueVarName);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            set { _AttributeValue = value; }
        }

        /// <summary>
        /// Represents the Element Value name 
        /// </summary>
        public string ElementValueVarName { get; set; }

        /// <summary>
        /// Represents the Element Value node1 
        /// </summary>
        public string ElementValueNode1 { get; set; }

        /// <summary>
        /// Represents the Element Value node2 
        /// </summary>
        public string ElementValueNode2 { get; set; }

        /// <summary>
        /// Represents the Element Value
        /// </summary>
        public string ElementValue
        {
            get
            {
                try
                {
                    // ElementValueVarName and both node settings must be set first; the result key
                    // is "EPClient.Policy." plus the name.
                    new GetPolicyElementValue(ElementValueVarName, ElementValueNode1, ElementValueNode2, _dCItems).DirectCmd(new ObjectName(), null);
                    return DbVar.Get<String>(_Db, "EPClient.Policy." + ElementValueVarName);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            set { _ElementValue = value; }
        }

        /// <summary>
        /// Represents the versions details of the Insights
        /// </summary>
        public EPClientVersions Versions
        {
            get
            {
                try
                {
                    new GetVersions().DirectCmd(new ObjectName(), null);
                    // Versions are looked up using the application's execution directory; any
                    // failure returns null.
                    return EPClientVersions.Lookup(_Db, Framework.App.Current.ExecutionDir);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            set { _Versions = value; }
        }
    }
}
