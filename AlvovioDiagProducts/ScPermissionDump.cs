/*
 * Reads roles, users and role-entity permission rows from the database that Utils.GetOraDb opens,
 * turns numeric ids and internal keys into display names, and writes the results into two tables,
 * DLPUserRoles and DLPIncAccessPrivs, through Db. Run does the whole sequence inside one Sql
 * transaction. MapRolesAndUsers fills _Roles and _Users and inserts the user-role pairs.
 * MapRolesAndIncidentPrivs loads the other id-to-name dictionaries and rewrites each role entity's
 * attribute|condition|value string. WriteViews then registers grid views over both tables. The
 * lookup dictionaries are instance state filled by earlier calls, so MapRolesAndIncidentPrivs
 * relies on _Roles having been filled by MapRolesAndUsers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    // Query to dump role entities
    // select value, roleid, name from roleentity

    // Role id will be mapped to name in role table
    // roleid and userid from userrolemapping table are mapped to role and user names

    // Value is split into attribute|condition|value and ids are replaced with display names
    public class ScPermissionDump : Collector
    {
        /// <summary>
        /// Role id to role name. MapRolesAndUsers fills it, and both the user-role inserts and the
        /// role entity rows read it.
        /// </summary>
        private Dictionary<int, string> _Roles;
        /// <summary>
        /// User id to user name, taken only from protectuser rows whose isDeleted column is '0'.
        /// </summary>
        private Dictionary<int, string> _Users;

        /// <summary>
        /// Keyed by custom attribute definition id. This is the first lookup tried for an
        /// incident.customattribute.N entry.
        /// </summary>
        private Dictionary<int, string> _CustomAttributes;
        /// <summary>
        /// Keyed by the definition's columnindex, not its id. It is the fallback for
        /// incident.customattribute.N and the only lookup for incident.attribute.N, for both the
        /// name and the listed values.
        /// </summary>
        private Dictionary<int, string> _CustomAttributes2;
        private Dictionary<int, string> _PolicyGroups;
        private Dictionary<int, string> _ProtocolMap;
        private Dictionary<int, string> _ScanTragetMap;
        private Dictionary<int, string> _IncidentStatusGroupMap;
        private Dictionary<int, string> _IncidentStatusMap; 
        private Dictionary<int, string> _DetectionServerMap;

        /// <summary>
        /// Maps the roleentity name column to the label stored in the Type column. A name not
        /// listed here leaves Type null, which is written as an empty string.
        /// </summary>
        private Dictionary<string, string> _Types = new Dictionary<string, string>()
        {
            { "data.access.privilege",                      "Attribute Access" },
            { "partition",                                  "Policy Group Access" },
            { "incident.attribute.condition",               "Incident Access" }
        };

        /// <summary>
        /// Severity ids for incident.severity.id values, for example "1,3" becomes "High, Low".
        /// </summary>
        private Dictionary<int, string> _SeverityMap = new Dictionary<int, string>()
        {
            {1,        "High"},
            {2,        "Medium"},
            {3,        "Low"},
            {4,        "Info" }
        };

        /// <summary>
        /// Condition keys from the middle part of the entity value. Some different keys share one
        /// label, and any key that is missing here replaces the condition with null.
        /// </summary>
        private Dictionary<string, string> _Conditions = new Dictionary<string,string> ()
        {
            { "contains-ignore-case",                       "Contains Ignore Case" },
            { "contains",                                   "contains" },
            { "contains-any-of-ignore-case",                "Contains Any Of" },
            { "not-contains-ignore-case",                   "Does not contain ignore case" },
            { "equals",                                     "Matches Exactly" },
            { "not-equals",                                 "Does not match exactly" },
            { "equals-ignore-case",                         "Matches Exactly Ignore Case" },
            { "start-with-ignore-case",                     "Starts with Ignore Case" },
            { "ends-with-ignore-case",                      "Ends with Ignore Case" },
            { "in-ignore-case",                             "Is Any Of" },
            { "equals-multiple-incident-status",            "Is Any Of" },
            { "in",                                         "is any of" },
            { "not-in-ignore-case",                         "Is none of" },
            { "not-in",                                     "Is none of" },
            { "not-equals-multiple-incident-status",        "Is none of"},
            { "is-null",                                    "is unassigned"},
            { "greaterNoUnits",                             "Is Greater Than" },
            { "lessNoUnits",                                "Is Less Than" },
            { "betweenNoUnits",                             "Is Between" },
            { "multiple-targets",                           "Multiple Targets" },
            { "all-targets",                                "All Targtets" },
            { "equals-incident-status",                     "Equals" }
        };

        private Dictionary<int, string> _EPPAction = new Dictionary<int, string>()
        {
            { 0,    "none"},
            { 9,    "Action Blocked" },
            { 10,   "User Notified"},
            { 11,   "FlexResponse Executed" },
            { 12,   "FlexResponse Error" },
            { 13,   "FlexResponse Requested" },
            { 14,   "User Notified, User: Allowed" },
            { 15,   "User Notified, User: Cancelled" },
            { 16,   "User Notified, Timout: Allowed" },
            { 17,   "User Notified, Timout: Cancelled" },
            { 18,   "Endpoint Quarantine Failed" },
            { 19,   "Endpoint File Quarantined" },
            { 20,   "Unknown" }
        };

        private Dictionary<int, string> _NWPreventActionMap = new Dictionary<int,string>()
        {
            { 1,    "Blocked" },
            { 8,    "Content Removed" },
            { 12,   "FlexResponse Error" },
            { 11,   "FlexResponse Executed" },
            { 13,   "FlexResponse Requested" },
            { 2,    "Modified" },
            { 0,    "Passed" }
        };
        
        private Dictionary<int, string> _ProtectStatusMap = new Dictionary<int,string>()
        {
            {0,     "No remediation"},
            {19,    "Endpoint File Quarantined"},
            {18,    "Endpoint Quarantine Failed"},
            {12,    "FlexResponse Error"},
            {11,    "FlexResponse Executed"},
            {13,    "FlexResponse Requested"}
        };

        /// <summary>
        /// Labels for raw attribute keys. This map is used only when valueFound is still false
        /// after the branch chain, and a key not found here stays unchanged.
        /// </summary>
        private Dictionary<string, string> _IncidentAccessMap = new Dictionary<string, string>()
        {
            {"endpoint.prevention.action",      "Agent Response"},
            {"incident.domain.id",              "Policy Group"},
            {"incident.message.file.contentroot",   "Content Root"},
            {"incident.message.file.owner",     "Display Discover Attribute: File Owner"},
            {"incident.message.file.path",      "Display Discover Attribute: Location"},
            {"incident.id",                     "Incident ID"},
            {"incident.matchcount",             "Incident Match Count"},
            {"incident.message.subject",        "Subject"},
            {"incident.sender",                 "Sender"},
            {"incident.severity.id",            "Severity"},
            {"incident.message.targetserver",   "Scanned Machine"},
            {"incident.endpoint.originator.machinename",        "Display Endpoint Attribute: Machine Name"},
            {"incident.endpoint.originator.username",           "Display Endpoint Attribute: Username"},
            {"incident.scanassignment.id",                      "Target ID"},
            {"incident.status.id",                              "Status"},
            {"incident.sender.ip",                              "Source IP"},
            {"incident.discover.targettype.id",                 "Target Type"},
            {"incident.messagetype.id",                         "Protocol"},
            {"message.blocked.status",                          "Network Prevent Action"},
            {"file.remediated.status",                          "Protect Status"},
            {"incident.endpoint.devicetype.id",                 "Protocol or Endpoint Monitoring"},
            {"incident.monitor.id",                             "Server"},
            {"incident.message.content.original",               "Display Shared Attribute: Original Message"},
            {"incident.message.content.markup",                 "Display Shared Attribute: Matches"},
            {"incident.message.content.body",                   "Display Shared Attribute: Body"},
            {"incident.message.content.subject",                "Display Shared Attribute: Subject"},
            {"incident.message.recipients",                     "Display Shared Attribute: Recipients"},
            {"incident.message.content.attachments",            "Display Shared Attribute: Attachments"},
            {"incident.message.sender",                         "Display Shared Attribute: Sender"},
            {"incident.history",                                "Display Shared Attribute: History"},
            {"incident.customattribute.*",                      "Custom Attribute: All"}
        };

        private Dictionary<int, string> _TargetTypeMap = new Dictionary<int, string>()
        {
            {21,    "Documentum Scanner"},
            {12,    "Drop Folder" },
            {15,    "Endpoint File System" },
            {38,    "Exchange" },
            {17,    "Exchange Scanner" },
            {9,     "File System" },
            {19,    "File System Scanner" },
            {22,    "Generic Scanner" },
            {20,    "Livelink Scanner" },
            {11,    "Lotus Notes" },
            {36,    "Sharepoint" },
            {16,    "Sharepoint Scanner" },
            {25,    "SQL Database" },
            {18,    "Webserver Scanner" },
            {23,    "Web Services" }
        };

        private Dictionary<int, string> _DeviceTypeMap = new Dictionary<int, string>()
        {
            {39,    "Application File Access"},
            {24,    "CD/DVD" },
            {35,    "Clipboard" },
            {33,    "Copy To Network Share" },
            {26,    "Email/SMTP" },
            {29,    "FTP" },
            {27,    "HTTP" },
            {28,    "HTTP/SSL" },
            {31,    "IM:AIM" },
            {30,    "IM:MSN" },
            {32,    "IM:Yahoo" },
            {34,    "Printer/Fax" },
            {13,    "Removable Storage Device" },
            {14,    "Local Drive"}
        };

        private Dictionary<int, string> _PrivMap = new Dictionary<int,string>()
        {
            {3,     "Author Policies"},
            {4,     "Server Administration"},
            {5,     "User Administration (Superuser)"},
            {6,     "View Incidents"},
            {8,     "Remediate Incidents"},
            {9,     "Discover Scan Control"},
            {14,    "Delete Incidents"},
            {15,    "Author Responserules"},
            {16,    "Lookup Attributes"},
            {17,    "Export Web Archive"},
            {18,    "View Network Incidents"},
            {19,    "view Discover Incidents"},
            {20,    "view endpoint incidents"},
            {21,    "view classification events"},
            {22,    "XML-Export"},
            {23,    "Reporting API"},
            {24,    "Credential Management"},
            {25,    "CSV Attachment in Email Reports"},
            {26,    "Folder Risk Reporting"},
            {27,    "Alvovio Protection Center Registration"}
        };
        
        // struct used to hold role entity relationships for export
        private struct RoleEntity
        {
            /// <summary>
            /// Each field becomes one column of a DLPIncAccessPrivs row. IncidentAttribute is
            /// stored in Object and Condition in Privilege.
            /// </summary>
            public string Role;
            public string IncidentAttribute;
            public string Condition;
            public string Value;
            public string Type;
        }

        private void ReadCustomAttributes(DbAccess db)
        {
            // contruct the dict that maps custom attribute ids to the custom attribute names
            _CustomAttributes = new Dictionary<int, string>();
            // Dictionary.Add throws on a duplicate id, and int.Parse throws on an empty or
            // non-numeric id. Because this is called inside MapRolesAndIncidentPrivs's try, either
            // one ends that method's work.
            DataTable table = db.ExecuteRows("select customattributedefinitionid, name from customattributedefinition");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    _CustomAttributes.Add(int.Parse(row.ItemArray[0].ToString()), row.ItemArray[1].ToString());
                }
            }

            // construct the dict that maps column indexes to the custom attribute names
            _CustomAttributes2 = new Dictionary<int, string>();
            {
                // A second query over the same table, keyed by columnindex. Duplicate column
                // indexes throw in the same way as duplicate ids.
                DataTable table2 = db.ExecuteRows("select name, columnindex from customattributedefinition");
                if (table2 != null)
                {
                    foreach (DataRow row in table2.Rows)
                    {
                        _CustomAttributes2.Add(int.Parse(row.ItemArray[1].ToString()), row.ItemArray[0].ToString());
                    }
                }
            }
        }

        private void ReadPolicyGroups(DbAccess db)
        {
            // contruct the dict that maps policy group id to the policy group name
            _PolicyGroups = new Dictionary<int, string>();
            // Only rows that are not deleted are loaded, so role entities pointing at deleted
            // groups resolve to an empty name.
            DataTable table = db.ExecuteRows("select policygroupid, name from policygroup where isdeleted=0");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    _PolicyGroups.Add(int.Parse(row.ItemArray[0].ToString()), row.ItemArray[1].ToString());
                }
            }
            // Added after the database rows so the id -10 always resolves. If a stored group
            // already has id -10, Add throws.
            _PolicyGroups.Add(-10, "All Policy Groups");
        }

        private void ReadProtocol(DbAccess db)
        {
            // contruct the dict that maps protocol id to the protocol name
            _ProtocolMap = new Dictionary<int, string>();
            // The columns are selected as name, type, so ItemArray[1] (type) is the key and
            // ItemArray[0] is the name.
            DataTable table = db.ExecuteRows("select name, type from protocol where isdeleted=0");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    // Both parts are trimmed before use, so padded type values still parse and
                    // names carry no trailing blanks.
                    _ProtocolMap.Add(int.Parse(row.ItemArray[1].ToString().Trim()), row.ItemArray[0].ToString().Trim());
                }
            }
        }

        private void ReadScanTargets(DbAccess db)
        {
            // contruct the dict that maps scantarget id to the scan target name
            _ScanTragetMap = new Dictionary<int, string>();
            // Scan assignment ids are the values used by incident.scanassignment.id entries.
            DataTable table = db.ExecuteRows("select SCANASSIGNMENTID, NAME from SCANASSIGNMENT where isdeleted=0");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    _ScanTragetMap.Add(int.Parse(row.ItemArray[0].ToString().Trim()), row.ItemArray[1].ToString().Trim());
                }
            }
        }

        private void ReadDetectionServerMap(DbAccess db)
        {
            // contruct the dict that maps detection server id to the server name
            _DetectionServerMap = new Dictionary<int, string>();
            
            // Detection servers that are not deleted, keyed by id for incident.monitor.id values.
            DataTable table = db.ExecuteRows("select informationmonitorid, monitorname from informationmonitor where isdeleted=0");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    _DetectionServerMap.Add(int.Parse(row.ItemArray[0].ToString().Trim()), row.ItemArray[1].ToString().Trim());
                }
            }
        }

        private void ReadIncidentStatusIDs(DbAccess db)
        {
            // read in incident status group table
            _IncidentStatusGroupMap = new Dictionary<int, string>();

            // Status groups are loaded without a deleted filter, unlike the individual statuses
            // below.
            DataTable table = db.ExecuteRows("select incidentstatusgroupid, name from incidentstatusgroup");
            if (table != null)
            {
                foreach (DataRow row in table.Rows)
                {
                    _IncidentStatusGroupMap.Add(int.Parse(row.ItemArray[0].ToString().Trim()), row.ItemArray[1].ToString().Trim());
                }
            }

            // read in incident status table
            _IncidentStatusMap = new Dictionary<int, string>();
            {
                // Individual incident statuses. Entries with the "status" prefix in
                // incident.status.id values resolve through this map.
                DataTable table2 = db.ExecuteRows("select incidentstatusid, name from incidentstatus where isdeleted=0");
                if (table2 != null)
                {
                    foreach (DataRow row in table2.Rows)
                    {
                        _IncidentStatusMap.Add(int.Parse(row.ItemArray[0].ToString().Trim()), row.ItemArray[1].ToString().Trim());
                    }
                }
            }
        }

        /// <summary>
        /// Returns ScSuccess only when the database was obtained and all three steps finished
        /// without an exception escaping. It returns ScError when GetOraDb gives null and
        /// ScExceptionOccurred when an exception reaches the catch.
        /// </summary>
        public override SdCmdTbl.Status Run()
        {
            SdCmdTbl.Status sc = SdCmdTbl.Status.ScSuccess;
            DbAccess oraAccess = null;

            // The begin call is paired with TransactionEnd in the finally block, so the
            // transaction is closed whether the steps succeed or throw.
            Sql.TransactionBegin(Db);
            try
            {
                // If this returns null, none of the tables or views are created.
                oraAccess = Utils.GetOraDb(Db);
                if (oraAccess != null)
                {
                    // map roles to users
                    MapRolesAndUsers(oraAccess);

                    // map roles to incidents
                    MapRolesAndIncidentPrivs(oraAccess);

                    // write views
                    WriteViews();
                    
                    sc = SdCmdTbl.Status.ScSuccess;
                }
                else
                    sc = SdCmdTbl.Status.ScError;
            }
            catch (Exception x)
            {
                // Only the stack trace is logged, not the exception message.
                DebugLog.Current.Write(DebugLog.EntryType.Error, x.StackTrace);
                sc = SdCmdTbl.Status.ScExceptionOccurred;
            }
            finally
            {
                Sql.TransactionEnd(Db);
                // The null check is needed because the exception may come before oraAccess was
                // assigned.
                if(oraAccess != null)
                    oraAccess.Close();
            }

            return sc;
        }

        void MapRolesAndUsers(DbAccess db)
        {
            // read in the role table to get the roleid to name mapping relationship
            _Roles = new Dictionary<int, string>();
            // Exceptions here (bad ids, duplicate role ids) are not caught in this method and
            // reach Run's catch, which skips the later steps.
            DataTable roles = db.ExecuteRows("Select roleid,name from role");
            if (roles != null)
            {
                int roleCount = roles.Rows.Count;
                // Writes the number of role rows as a string product variable.
                new SdProdVar(ShortName, "temp", SdProdVarTbl.ValueType.String, "Count = " + roleCount).Write(Db);
                foreach (DataRow row in roles.Rows)
                {
                    _Roles.Add(int.Parse(row.ItemArray[0].ToString()), row.ItemArray[1].ToString());
                }
            }

            // read in the protectuser table to get the userid to name mapping relationship
            _Users = new Dictionary<int, string>();
            // Users marked deleted are left out, so their role mappings resolve to an empty user
            // name.
            DataTable users = db.ExecuteRows("Select userid,name from protectuser where isDeleted = '0'");
            if (users != null)
            {
                foreach (DataRow row in users.Rows)
                {
                    _Users.Add(int.Parse(row.ItemArray[0].ToString()), row.ItemArray[1].ToString());
                }
            }

             // The table must be created before the inserts below. It is created even when the
             // user-role query returns null.
             string query = "CREATE TABLE DLPUserRoles (Rolename VARCHAR(50), Username VARCHAR(50))";
             Sql.ExecuteNonScalar(Db, query);
             // get role user mapping and insert into table
             // DLPUserRoles
             // role name | user
             // guest       guest
             // admin       admin
             DataTable userroles = db.ExecuteRows("Select roleid, userid from userrolemapping");
             if (userroles != null)
             {
                 foreach (DataRow row in userroles.Rows)
                 {
                     string RoleName, UserName;
                     // TryGetValue sets RoleName to null for an unknown id. EscapeSql passes null
                     // through and string.Format renders it as nothing, so the row is stored as
                     // ''.
                     _Roles.TryGetValue(int.Parse(row.ItemArray[0].ToString()), out RoleName);
                     _Users.TryGetValue(int.Parse(row.ItemArray[1].ToString()), out UserName);
                     // Quotes inside names are doubled by EscapeSql. For example, O'Neil becomes
                     // 'O''Neil' in the statement.
                     string insert = string.Format("INSERT INTO DLPUserRoles (Rolename, Username) values ('{0}', '{1}')", EscapeSql(RoleName), EscapeSql(UserName));
                     Sql.ExecuteNonScalar(Db, insert);
                 }
             }
        }

        /// <summary>
        /// Any exception in here, such as a failed parse or a null condition passed to TryGetValue,
        /// is logged and stops the loop. Rows already inserted stay, and Run still goes on to
        /// WriteViews.
        /// </summary>
        void MapRolesAndIncidentPrivs(DbAccess db)
        {
            try
            {
                // The Value column is wider than the others because lists of names joined with ",
                // " go into it.
                string query = "CREATE TABLE DLPIncAccessPrivs (Role VARCHAR(50), Type VARCHAR(50), Object VARCHAR(50), Privilege VARCHAR(50), Value VARCHAR(250))";
                Sql.ExecuteNonScalar(Db, query);

                // pull out IDs from custom attributes
                ReadCustomAttributes(db);

                // pull out IDs from detection server
                ReadDetectionServerMap(db);

                // pull out IDs from incident status
                ReadIncidentStatusIDs(db);

                // pull out IDs from policy group
                ReadPolicyGroups(db);

                // pull out IDs from protocol
                ReadProtocol(db);

                // get the IDs from scantargets
                ReadScanTargets(db);

                // replace custom attribute ID's with names
                char[] period = { '.' };
                // Each row gives value (attribute|condition|value), roleid and the entity type
                // name, in that column order.
                DataTable roleents = db.ExecuteRows("select value, roleid, name from roleentity;");

                if (roleents != null)
                {
                    foreach (DataRow row in roleents.Rows)
                    {
                        RoleEntity rent = new RoleEntity();
                        bool valueFound = false;

                        int id = int.Parse(row.ItemArray[1].ToString());
                        // An unknown role id leaves Role null, which is written as an empty
                        // string.
                        _Roles.TryGetValue(int.Parse(row.ItemArray[1].ToString()), out rent.Role);
                        _Types.TryGetValue(row.ItemArray[2].ToString(), out rent.Type);

                        // A DBNull value turns into an empty string here, so the split below
                        // always yields at least one part.
                        string combinedvalue = row.ItemArray[0].ToString();

                        // A value with fewer than three parts leaves Condition and/or Value null.
                        // Branches that call GetMultipleValues on a null Value throw and end the
                        // loop.
                        string[] ent = combinedvalue.Split('|');
                        if (ent.Length >= 1)
                            rent.IncidentAttribute = ent[0];
                        if (ent.Length >= 2)
                            rent.Condition = ent[1];
                        if (ent.Length >= 3)
                            rent.Value = ent[2];

                        // Custom attribute keys have the form incident.customattribute.N. The id N
                        // is in the third dot-separated part.
                        if (rent.IncidentAttribute.StartsWith("incident.customattribute"))
                        {
                            string[] attributedisplay = rent.IncidentAttribute.Split(period);

                            if (attributedisplay.Length >= 3 && attributedisplay[2] != "*")
                            {
                                int attributekey;

                                // The third dot-separated part must be an integer; "*" (all
                                // attributes) is left to the label map below. Anything else
                                // throws, and the catch at the end of this method then stops
                                // processing all the remaining role entities.
                                attributekey = int.Parse(attributedisplay[2]);
                                // The id is tried against definition ids first, then against
                                // column indexes. If both miss, the attribute becomes null and is
                                // stored empty.
                                if (!_CustomAttributes.TryGetValue(attributekey, out rent.IncidentAttribute))
                                    _CustomAttributes2.TryGetValue(attributekey, out rent.IncidentAttribute);
                                // Setting valueFound keeps the resolved name from being looked up
                                // again in _IncidentAccessMap.
                                valueFound = true;
                            }
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.attribute"))
                        {
                            // Keys of the form incident.attribute.N resolve N only by column
                            // index, and the listed values go through the same column-index map.
                            string[] attributedisplay = rent.IncidentAttribute.Split(period);

                            if (attributedisplay.Length >= 3)
                            {
                                int attributekey;

                                // A non-numeric third part throws here, and the catch at the end
                                // of the method stops all remaining rows.
                                attributekey = int.Parse(attributedisplay[2]);
                                _CustomAttributes2.TryGetValue(attributekey, out rent.IncidentAttribute);
                                rent.Value = GetMultipleValues(rent.Value, _CustomAttributes2);
                                valueFound = true;
                            }
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.domain.id"))
                        {
                            // Policy group ids become names. For example, "-10" becomes "All
                            // Policy Groups".
                            rent.Value = GetMultipleValues(rent.Value, _PolicyGroups);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.severity.id"))
                        {
                            rent.Value = GetMultipleValues(rent.Value, _SeverityMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.messagetype.id"))
                        {
                            // Protocol values are matched against the protocol type column, not a
                            // protocol id.
                            rent.Value = GetMultipleValues(rent.Value, _ProtocolMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.message.id")  ||
                                rent.IncidentAttribute.StartsWith("incident.message.") ||
                                rent.IncidentAttribute.StartsWith("incident.endpoint.originator.username") ||
                                rent.IncidentAttribute.StartsWith("incident.endpoint.originator.machinename") ||
                                rent.IncidentAttribute.StartsWith("incident.sender") ||
                                rent.IncidentAttribute.StartsWith("incident.sender.ip") ||
                                rent.IncidentAttribute.StartsWith("incident.matchcount"))
                        {
                            // These text-style attributes translate only the condition. Their
                            // value is free text and is kept as written.
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                        }
                        else if (rent.IncidentAttribute.StartsWith("endpoint.prevention.action"))
                        {
                            // Endpoint action codes become labels, for example "9,10" becomes
                            // "Action Blocked, User Notified".
                            rent.Value = GetMultipleValues(rent.Value, _EPPAction);
                        }
                        else if (rent.IncidentAttribute.StartsWith("message.blocked.status"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // The condition and value are both translated. A code missing from the
                            // map adds nothing, but the separator after it stays.
                            rent.Value = GetMultipleValues(rent.Value, _NWPreventActionMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("file.remediated.status"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // Uses the remediation status labels, where 0 means "No remediation".
                            rent.Value = GetMultipleValues(rent.Value, _ProtectStatusMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.scanassignment.id"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // Scan assignment ids become the names loaded by ReadScanTargets.
                            rent.Value = GetMultipleValues(rent.Value, _ScanTragetMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.status.id"))
                        {
                            // Status values are a comma list where each entry carries a "group" or
                            // "status" prefix. They are resolved here instead of through
                            // GetMultipleValues.
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);

                            // Split on a null Value throws, which ends the loop through the
                            // method's catch.
                            string[] statuses = rent.Value.Split(',');
                            int i = 1;
                            // Value is cleared before the loop and rebuilt from the resolved
                            // names.
                            rent.Value = "";

                            foreach (string s in statuses)
                            {
                                string temp = "";

                                if (s.StartsWith("group"))
                                {
                                    // Removing six characters drops the five-letter "group" prefix
                                    // plus one separator character, and the rest must be an
                                    // integer.
                                    int id2 = int.Parse(s.Remove(0, 6));

                                    _IncidentStatusGroupMap.TryGetValue(id2, out temp);
                                }
                                else if (s.StartsWith("status"))
                                {
                                    // Removing seven characters drops the six-letter "status"
                                    // prefix plus one separator character.
                                    int id2 = int.Parse(s.Remove(0, 7));

                                    _IncidentStatusMap.TryGetValue(id2, out temp);
                                }

                            // append to rent.Value
                            rent.Value = rent.Value + temp;

                            // skip adding a comma for the last value
                            if (i < statuses.Length)
                                rent.Value = rent.Value + ", ";

                            // i counts entries from 1, so for two entries a comma is added only
                            // after the first. Entries with neither prefix add an empty name but
                            // still get a comma.
                            i++;
                            }
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.endpoint.devicetype"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // Endpoint device and protocol ids become labels such as "Clipboard"
                            // or "Printer/Fax".
                            rent.Value = GetMultipleValues(rent.Value, _DeviceTypeMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.discover.targettype"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // Discover target type ids become labels, for example 9 becomes "File
                            // System".
                            rent.Value = GetMultipleValues(rent.Value, _TargetTypeMap);
                        }
                        else if (rent.IncidentAttribute.StartsWith("incident.monitor.id"))
                        {
                            _Conditions.TryGetValue(rent.Condition, out rent.Condition);
                            // Detection server ids become server names loaded from
                            // informationmonitor.
                            rent.Value = GetMultipleValues(rent.Value, _DetectionServerMap);
                        }
                        else
                        {
                            // An attribute that is just an integer of one to three digits,
                            // optionally negative, is taken as a policy group id. For example,
                            // "-10" gives Policy Group / is / All Policy Groups.
                            Match match = System.Text.RegularExpressions.Regex.Match(rent.IncidentAttribute.Trim(), @"^(-?[0-9]{1,3})$");
                            if (match.Success)
                            {
                                rent.Condition = "is";
                                // The attribute text itself is resolved, because in this form the
                                // group id takes the place of the attribute key.
                                rent.Value = GetMultipleValues(rent.IncidentAttribute, _PolicyGroups);
                                rent.IncidentAttribute = "Policy Group";
                                valueFound = true;
                            }
                        }

                        string s3;
                        // Unlike the TryGetValue calls above, this lookup keeps the raw key when
                        // no label exists, because it assigns only on success.
                        if (!valueFound)
                            if (_IncidentAccessMap.TryGetValue(rent.IncidentAttribute, out s3))
                                rent.IncidentAttribute = s3;

                        // clean up spaces
                        if (rent.Role != null)
                            rent.Role = rent.Role.Trim();
                        // Trimming also removes the trailing separator left when the last listed
                        // id was missing from its map, so "High, " becomes "High,".
                        if (rent.Type != null)
                            rent.Type = rent.Type.Trim();
                        if (rent.IncidentAttribute != null)
                            rent.IncidentAttribute = rent.IncidentAttribute.Trim();
                        if (rent.Condition != null)
                            rent.Condition = rent.Condition.Trim();
                        if (rent.Value != null)
                            rent.Value = rent.Value.Trim();

                        // Placeholder order is Role, Type, Object, Privilege, Value. It matches
                        // the RoleEntity fields Role, Type, IncidentAttribute, Condition, Value.
                        string s2 = "INSERT INTO DLPIncAccessPrivs (Role, Type, Object, Privilege, Value) values ('{0}', '{1}', '{2}', '{3}', '{4}')";
                        string s1 = string.Format(s2, EscapeSql(rent.Role), EscapeSql(rent.Type), EscapeSql(rent.IncidentAttribute), EscapeSql(rent.Condition), EscapeSql(rent.Value));
                        // One statement is run for each role entity, so rows inserted before an
                        // exception remain in the table.
                        Sql.ExecuteNonScalar(Db, s1);
                    }
                }
            }
            catch (Exception x)
            {
                // Only the message is logged. The exception does not reach Run, so Run can still
                // report success.
                DebugLog.Current.Write(DebugLog.EntryType.Error, x.Message);
            }
        }
        
        /// <summary>
        /// Both tables must already exist, so Run calls this only after the two mapping steps.
        /// </summary>
        private void WriteViews()
        {
            Sql sql;

            // The first view lists the role and user name pairs from DLPUserRoles.
            sql = new Sql(Db, "DLPUserRoles");
            sql.AddFields("DLPUserRoles.Rolename", "DLPUserRoles.Username");
            (new ScGridView(sql,
                new ObjectName(this),
                @"Applications_LT\DLPView_LT\EnforceView_LT\UserRoles_LT"
                )).Write(Db);

            // The second view shows all five columns of DLPIncAccessPrivs.
            sql = new Sql(Db, "DLPIncAccessPrivs");
            sql.AddFields("DLPIncAccessPrivs.Role", "DLPIncAccessPrivs.Type", "DLPIncAccessPrivs.Object", "DLPIncAccessPrivs.Privilege", "DLPIncAccessPrivs.Value");
            (new ScGridView(sql,
                new ObjectName(this),
                @"Applications_LT\DLPView_LT\EnforceView_LT\IncAcessPrivs_LT"
                )).Write(Db);

        }

        /// <summary>
        /// Turns a comma list of ids into a ", "-joined list of names. For example, "1,3,x" with
        /// _SeverityMap gives "High, Low, x".
        /// </summary>
        private string GetMultipleValues(string input, Dictionary<int, string> SearchDict)
        {
            string temp = input;
            // A null input throws here, and the caller's catch handles it. An empty input gives
            // one empty part and returns "".
            string[] list = temp.Split(',');
            string outputList = "";
            int i = 1;
            
            foreach (string s in list)
            {
                string s2;

                try
                {
                    // int.Parse accepts surrounding spaces, so "1, 3" also resolves. An id that
                    // parses but is not in the map sets s2 to null, which appends nothing.
                    SearchDict.TryGetValue(int.Parse(s), out s2);
                }
                catch (Exception)
                {
                    // Text that is not numeric is kept as written instead of being dropped.
                    s2 = s;
                }

                outputList += s2;

                // The separator is skipped only after the last part, so n parts give n-1
                // separators even when some names are empty.
                if (i < list.Length)
                    outputList += ", ";

                i++;
            }

            return outputList;
        }

        // doubles single quotes so values can be placed inside SQL string literals
        private static string EscapeSql(string value)
        {
            // Null stays null so a missing name is rendered as an empty string literal by
            // string.Format.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
