using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
using System.Runtime.InteropServices;

using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using RegKey = Alvovio.Diag.Framework.Win.RegKey;
using RegValue = Alvovio.Diag.Framework.Win.RegValue;

namespace Alvovio.Diag.Os {
    /// <summary>
    /// An MSI GUID.  A GUID is a \0 terminated byte array.
    /// This data structure understands GUID syntax, but when marshaling a MsiGuid to
    /// an unmanaged C/C++ data structure, you should do it is if a part of a byte
    /// are array.  This means that you should make a StructLayout for it with
    /// fields such as:
    /// 
    ///     char guid[39];
    /// 
    /// But you should not try and marshal the GUID as a MsiGuid.  This structure
    /// must not appear inline in any external data structures.
    /// </summary>
    public class MsiGuid {
        /// <summary>
        /// Accepts either the 32-hex packed form or the 38-char braced form; input is upper-cased
        /// first so lower-case hex passes the patterns.
        /// </summary>
        public MsiGuid(String guid_string) {
            // If the guid is a value type guid convert to upper case.
            // If it is a key fom of a guid it will not match the REGEX
            // and assume that it is correct.
            guid_string = guid_string.ToUpperInvariant();

            // Each accepted form is stored alone; the other form is derived lazily by the property
            // getter.
            if (guid_string.Length == 32
                && Regex.IsMatch(guid_string, @"^[0-9A-F]{32}$",
                RegexOptions.Singleline)) {
                m_short_form = guid_string;
            } else if (guid_string.Length == 38
                && Regex.IsMatch(guid_string, @"\{[0-9A-F]{8}(\-[0-9A-F]{4}){3}\-[0-9A-F]{12}\}",
                RegexOptions.Singleline)) {
                m_full_form = guid_string;
            } else {

                    // Callers rely on ArgumentException to skip registry keys that are not product
                    // GUIDs.
                    throw new System.ArgumentException("Invalid GUID format", "guid_string");
            }
        }

        /// <summary>
        /// Overidden to display the full/value string instead of the
        /// the fully qualified class name
        /// </summary>
        /// <returns></returns>
        public override string ToString() {
            // Always the braced form, built on demand when only the packed form was given.
            return m_full_form;
        }

        private string _short_form;
        public string m_short_form {
            get {
                // Seems backwards, but to convert to the short form, we need to
                // convert from the Full Form.
                if ((_short_form == null) && (_full_form != null)) {
                    // Reversing the whole string lets the Substring calls pick groups with each
                    // group's characters reversed.
                    char[] m_char_array = this._full_form.ToCharArray();
                    System.Array.Reverse(m_char_array);
                    String new_string = new String(m_char_array);

                    // Worked example: {12345678-ABCD-EF01-2345-6789ABCDEF01} becomes
                    // 87654321DCBA10FE325476980BADCFE10: the first three groups are fully reversed
                    // and each later byte pair has its two digits swapped.
                    _short_form = 
                        new_string.Substring(29, 8) +
                        new_string.Substring(24, 4) +
                        new_string.Substring(19, 4) +
                        new_string.Substring(16, 2) +
                        new_string.Substring(14, 2) +
                        new_string.Substring(11, 2) +
                        new_string.Substring(9, 2) +
                        new_string.Substring(7, 2) +
                        new_string.Substring(5, 2) +
                        new_string.Substring(3, 2) +
                        new_string.Substring(1, 2);
                }

                return _short_form;
            }

            private set {
                _short_form = value;
                // Clearing the other form forces it to be recomputed from the new value instead of
                // returning a stale one.
                _full_form = null;
            }
        }

        private string _full_form;
        public string m_full_form {

            get {
                // Seems backwards, but to convert to the long form, we
                // need to convert from the compressed short_form
                if ((_full_form == null) && (_short_form != null)) {
                    // Inverse of the packed conversion above; working on the reversed string
                    // yields the braced groups in order.
                    char[] m_char_array = this._short_form.ToCharArray();
                    System.Array.Reverse(m_char_array);
                    String new_string = new String(m_char_array);

                    _full_form =
                      "{" +
                      new_string.Substring(24, 8) +
                      "-" +
                      new_string.Substring(20, 4) +
                      "-" +
                      new_string.Substring(16, 4) +
                      "-" +
                      new_string.Substring(14, 2) +
                      new_string.Substring(12, 2) +
                      "-" +
                      new_string.Substring(10, 2) +
                      new_string.Substring(8, 2) +
                      new_string.Substring(6, 2) +
                      new_string.Substring(4, 2) +
                      new_string.Substring(2, 2) +
                      new_string.Substring(0, 2) +
                      "}";
                }

                return _full_form;
            }

            private set {
                _full_form = value;
                // Clearing the other form forces it to be recomputed from the new value instead of
                // returning a stale one.
                _short_form = null;
            }
        }
    }

    /// <summary>
    /// A MsiProductInfo means a MSI installed product.  Product information is
    /// placed in <prefix><Windows Subdir>\Installer\UserData\<user svid>\Products.
    /// </summary>
    public class MsiProductInfo {
        /// <summary>
        /// Column order must match the row indexes read by the DataRow constructor.
        /// </summary>
        static private Field[] columns = new Field[] {
            MsiProductTbl.Guid_LTH,
            MsiProductTbl.ProductName_LTH,
            MsiProductTbl.DisplayVersion_LTH,
            MsiProductTbl.InstallDate_LTH,
            MsiProductTbl.InstallLocation_LTH,
            MsiProductTbl.InstallSource_LTH,
            MsiProductTbl.LocalPackage_LTH,
            MsiProductTbl.ModifyPath_LTH,
            MsiProductTbl.Publisher_LTH,
            MsiProductTbl.UninstallString_LTH
        };

        static public MsiProductInfo LookupProduct(Db db, MsiGuid guid, bool getPatches = true, bool getFeatures = true) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            // Products are stored and matched by the packed GUID form.
            sql.Where.And(MsiProductTbl.Guid_LTH, SqlWhere.Operator.EQ, guid.m_short_form);
            sql.AddFields(columns);
            DataTable results = sql.ExecuteRows();
            if (results.Rows.Count > 0) {
                // Only the first matching row is used; null is returned when nothing matches.
                MsiProductInfo product = new MsiProductInfo(results.Rows[0]);
                if (getPatches) product.patches = MsiProductPatch.LookupProductPatches(db, guid);
                if (getFeatures) product.features = MsiProductFeature.LookupProductFeatures(db, guid);
                return product;
            }

            return null;
        }

        static public MsiProductInfo LookupProduct(Db db, String name, bool getPatches = true, bool getFeatures = true) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            sql.Where.And(MsiProductTbl.ProductName_LTH, SqlWhere.Operator.EQ, name);
            sql.AddFields(columns);
            DataTable results = sql.ExecuteRows();
            if (results.Rows.Count > 0) {
                MsiProductInfo product = new MsiProductInfo(results.Rows[0]);
                // The GUID comes from the stored row because only the name was given.
                if (getPatches) product.patches = MsiProductPatch.LookupProductPatches(db, product.m_guid);
                if (getFeatures) product.features = MsiProductFeature.LookupProductFeatures(db, product.m_guid);
                return product;
            }

            return null;
        }

        /// <summary>
        /// Initiates a dynamic database query on the MsiProductTbl table.
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <returns></returns>
        static public MsiProductInfo LookupProduct(Db db, SqlWhere sqlWhere, bool getPatches = true, bool getFeatures = true) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            // The caller's where clause replaces the default one entirely.
            sql.Where = sqlWhere;
            sql.AddFields(columns);
            DataTable results = sql.ExecuteRows();
            if (results.Rows.Count > 0) {
                MsiProductInfo product = new MsiProductInfo(results.Rows[0]);
                if (getPatches) product.patches = MsiProductPatch.LookupProductPatches(db, product.m_guid);
                if (getFeatures) product.features = MsiProductFeature.LookupProductFeatures(db, product.m_guid);
                return product;
            }

            return null;
        }

        /// <summary>
        /// A convenience function that returns all product guids from the database only.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        static public List<MsiGuid> LookupAllProductGuids(Db db) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            sql.AddField(MsiProductTbl.Guid_LTH);
            DataTable results = sql.ExecuteRows();

            List<MsiGuid> guids = new List<MsiGuid>();
            foreach (DataRow row in results.Rows) {
                // Stored values are packed GUIDs; one that is not well formed makes MsiGuid throw
                // and aborts the whole list.
                guids.Add(new MsiGuid(row[0].ToString()));
            }

            return guids;
        }

        /// <summary>
        /// A convenience function that returns all products from the database only.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        static public List<MsiProductInfo> LookupAllProducts(Db db) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            sql.AddFields(columns);
            DataTable results = sql.ExecuteRows();

            List<MsiProductInfo> products = new List<MsiProductInfo>();
            foreach (DataRow row in results.Rows) {
                MsiProductInfo mpi = new MsiProductInfo(row);
                mpi.patches = MsiProductPatch.LookupProductPatches(db, mpi.m_guid);
                mpi.features = MsiProductFeature.LookupProductFeatures(db, mpi.m_guid);
                products.Add(mpi);
            }

            return products;
        }

        /// <summary>
        /// Collects the MSI products of all users from the MSI registry entries
        /// and returns how many were collected.
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        internal static int CollectAllProducts(Db db) {
            // Begin constructing results returning MsiProductInfo objects
            Framework.App.Current.ProgressSubItem.Reset(Framework.Progress.ModeType.Indefinite, "Collecting MSI Products", 100);

            // This key points to the UserData key which is where product information
            // is found. The UserData key points to various users or users groups.
            using (RegKey Regkey = RegKey.Open(@"HKLM\Software\Microsoft\Windows\CurrentVersion\Installer\UserData", SystemView.Mixed)) {
                int count = 0;
                foreach (RegKey key in Regkey.Subkeys) {
                    // A product already stored under another user is found by the lookup in
                    // CollectProduct, so the count can include it without it being inserted twice.
                    count += CollectUserProducts(db, key);
                }
                return count;
            }
        }

        /// <summary>
        /// Collects the MSI products of a particular user from the MSI registry entries
        /// and returns how many were collected.
        /// </summary>
        /// <param name="db"></param>
        /// <param name="user_key"></param>
        /// <returns></returns>
        private static int CollectUserProducts(Db db, RegKey user_key) {
            using (RegKey components_key = user_key.OpenSubkey(@"Components")) {
                using (RegKey products_key = user_key.OpenSubkey(@"Products")) {
                    // A user entry missing either Products or Components contributes nothing.
                    if ((products_key != null) && (components_key != null)) {
                        int count = 0;

                        foreach (RegKey product_key in products_key.Subkeys) {
                            if (CollectProduct(db, product_key, components_key) != null) ++count;
                        }

                        return count;
                    }
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Returns a MsiProductInfo objects for a particular user an a particular product.  This is constructed from
        /// the MSI registry entry.  If there isn't a entry for a key, that subsection is ignored.  In any case
        /// that a subsection is missing, there will also be no list entries appropriate to that subsection.
        /// </summary>
        /// <param name="product_key"></param>
        /// <param name="components_key"></param>
        /// <returns></returns>
        private static MsiProductInfo CollectProduct(Db db, RegKey product_key, RegKey components_key) {
            try {
                // Throws ArgumentException when the key name is not a packed GUID; the catch below
                // turns that into a skipped key.
                MsiGuid product_guid = new MsiGuid(product_key.Name);

                // See if we've already read it.
                MsiProductInfo product_info = LookupProduct(db, product_guid, getPatches: false, getFeatures: false);
                if (product_info != null) return product_info;

                // Now, take a gander at the interesting information.
                using (RegKey install_key = product_key.OpenSubkey(@"InstallProperties")) {
                    // Products without InstallProperties are skipped and not counted.
                    if (install_key != null) {
                        product_info = new MsiProductInfo(product_guid, install_key);
                        Framework.App.Current.ProgressSubItem.Increment(product_info.m_display_name);
                        // The product row is inserted before its patches and features, which
                        // reference its GUID.
                        product_info.Store(db);
                        product_info.CollectPatchesAndFeatures(db, product_guid, product_key, components_key);
                        return product_info;
                    }
                }
            }
            catch (System.ArgumentException) {
            }

            return null;
        }

        private void CollectPatchesAndFeatures(Db db, MsiGuid product_guid, RegKey product_key, RegKey components_key) {
            // Do the patches
            using (RegKey patches_key = product_key.OpenSubkey(@"Patches")) {
                if (patches_key != null) {
                    foreach (RegKey patch in patches_key.Subkeys) {
                        (new MsiProductPatch(product_guid, patch)).Store(db);
                    }
                }
            }

            // Do the features
            using (RegKey features_key = product_key.OpenSubkey(@"Features")) {
                if (features_key != null) {
                    // Each value under Features is one feature whose data is its component
                    // descriptor.
                    foreach (RegValue feature in features_key.Values) {
                        (new MsiProductFeature(product_guid, feature, components_key)).Store(db);
                    }
                }
            }
        }

        /// <summary>
        /// Constructs an MsiProductInfo from a DataRow
        /// </summary>
        /// <param name="row"></param>
        private MsiProductInfo(DataRow row) {
            // Indexes follow the order of the columns array.
            m_guid = new MsiGuid(row[0].ToString());
            m_display_name = row[1].ToString();
            m_display_version = row[2].ToString();
            m_install_date_string = row[3].ToString();
            m_install_location = row[4].ToString();
            m_install_source = row[5].ToString();
            m_local_package = row[6].ToString();
            m_modify_path = row[7].ToString();
            m_publisher = row[8].ToString();
            m_uninstall_string = row[9].ToString();
        }

        /// <summary>
        /// Constructs an MsiProductInfo from a product guid and an
        /// install_key that points to install record.
        /// </summary>
        /// <param name="product_guid"></param>
        /// <param name="install_key"></param>
        private MsiProductInfo(MsiGuid product_guid, RegKey install_key) {
            m_guid = product_guid;
            m_display_name = install_key.GetStringValue("DisplayName", "");
            m_display_version = install_key.GetStringValue("DisplayVersion", "");
            // Routed through the date property so an unparsable value becomes DateTime.MinValue.
            m_install_date_string = install_key.GetStringValue("InstallDate", "");
            m_install_location = install_key.GetStringValue("InstallLocation", "");
            m_install_source = install_key.GetStringValue("InstallSource", "");
            m_local_package = install_key.GetStringValue("LocalPackage", "");
            m_modify_path = install_key.GetStringValue("ModifyPath", "");
            m_publisher = install_key.GetStringValue("Publisher", "");
            m_uninstall_string = install_key.GetStringValue("UninstallString", "");
        }


        private bool Store(Db db) {
            Sql<MsiProductTbl> sql = new Sql<MsiProductTbl>(db);
            sql.AddField(MsiProductTbl.Guid_LTH, m_guid.m_short_form);
            sql.AddField(MsiProductTbl.ProductName_LTH, m_display_name);
            sql.AddField(MsiProductTbl.DisplayVersion_LTH, m_display_version);
            sql.AddField(MsiProductTbl.InstallDate_LTH, m_install_date_string);
            sql.AddField(MsiProductTbl.InstallLocation_LTH, m_install_location);
            sql.AddField(MsiProductTbl.InstallSource_LTH, m_install_source);
            sql.AddField(MsiProductTbl.LocalPackage_LTH, m_local_package);
            sql.AddField(MsiProductTbl.ModifyPath_LTH, m_modify_path);
            sql.AddField(MsiProductTbl.Publisher_LTH, m_publisher);
            sql.AddField(MsiProductTbl.UninstallString_LTH, m_uninstall_string);
            // Always returns true; failure surfaces only as an exception from Insert.
            sql.Insert();
            return true;
        }

        public MsiGuid m_guid { get; private set; }
        public string m_display_name { get; private set; }
        public string m_display_version { get; private set; }
        public string m_install_location { get; private set; }
        public string m_install_source { get; private set; }
        public string m_local_package { get; private set; }
        public string m_modify_path { get; private set; }
        public string m_publisher { get; private set; }
        public string m_uninstall_string { get; private set; }

        public DateTime m_install_date { get; private set; }
        public string m_install_date_string {
            get {
                // Re-formatted from the parsed date, so a missing or invalid value reads back as
                // 00010101.
                return m_install_date.ToString("yyyyMMdd");
            }

            private set {
                m_install_date = DateTime.MinValue;
                try {
                    // Only exactly eight digits are parsed; an impossible date such as 20231340
                    // throws and is swallowed, leaving MinValue.
                    if (System.Text.RegularExpressions.Regex.IsMatch(value, @"^[0-9]{8}$")) {
                        m_install_date = new DateTime(Int32.Parse(value.Substring(0, 4)),
                            Int32.Parse(value.Substring(4, 2)),
                            Int32.Parse(value.Substring(6)));
                    }
                } catch (Exception) {}
            }
        }

        public List<MsiProductPatch> patches { get; private set; }
        public List<MsiProductFeature> features { get; private set; }
    }

    public class MsiProductFeature {
        /// <summary>
        /// Column order must match the row indexes read by the DataRow constructor.
        /// </summary>
        static private Field[] columns = new Field[] {
            MsiFeatureTbl.ProductGuid_LTH,
            MsiFeatureTbl.FeatureName_LTH,
            MsiFeatureTbl.ParentFeatureName_LTH,
            MsiFeatureTbl.InstallStateI
        };

        static public MsiProductFeature LookupFeature(Db db, MsiGuid product_guid, string feature_name) {
            try {
                Sql<MsiFeatureTbl> sql = new Sql<MsiFeatureTbl>(db);
                sql.Where.And(MsiFeatureTbl.ProductGuid_LTH, SqlWhere.Operator.EQ, product_guid.m_short_form);
                sql.Where.And(MsiFeatureTbl.FeatureName_LTH, SqlWhere.Operator.EQ, feature_name);
                sql.AddFields(columns);
                DataTable results = sql.ExecuteRows();
                if (results.Rows.Count > 0) {
                    return new MsiProductFeature(results.Rows[0]);
                }
            } catch (DbException) {}

            return null;
        }

        /// <summary>
        /// Static look up features related to a product guid
        /// </summary>
        /// <param name="product_guid"></param>
        /// <returns></returns>
        static public List<MsiProductFeature> LookupProductFeatures(Db db, MsiGuid product_guid) {
            List<MsiProductFeature> features = new List<MsiProductFeature>();
            try {
                Sql<MsiFeatureTbl> sql = new Sql<MsiFeatureTbl>(db);
                sql.Where.And(MsiFeatureTbl.ProductGuid_LTH, SqlWhere.Operator.EQ, product_guid.m_short_form);
                sql.AddFields(columns);
                DataTable results = sql.ExecuteRows();
                foreach (DataRow row in results.Rows) {
                    features.Add(new MsiProductFeature(row));
                }
            } catch (DbException) {}

            return features;
        }

        private MsiProductFeature(DataRow row) {
            m_product_guid = new MsiGuid(row[0].ToString());
            m_feature_name = row[1].ToString();
            m_parent_feature_name = row[2].ToString();
            // The stored integer column is cast back to the enum; the text column is not read.
            m_install_state = (MsiFeatureInstallState)SdConvert.ChangeType<int>(row[3]);
        }


        internal MsiProductFeature(MsiGuid product_guid, RegValue value, RegKey components_key) {
            m_product_guid = product_guid;
            m_feature_name = value.Name;
            m_parent_feature_name = "";
            // Stays Error unless the descriptor parses.
            m_install_state = MsiFeatureInstallState.Error;

            // Determine the install state
            int component_installs_found = 0;
            List<MsiGuid> Components = ParseDarwinDescriptor(value.ToString());
            if (Components != null) {
                foreach (MsiGuid Component in Components) {
                    try {
                        // Look up the component key where it actually is installed and
                        // see if it exists.
                        using (RegKey continfo = components_key.OpenSubkey(Component.m_short_form )) {
                            if (continfo != null) {
                                ++component_installs_found;
                            }
                        }
                    } catch (System.ComponentModel.Win32Exception) { }
                }
            }

            // Null means the descriptor length was not a multiple of 20; an empty list means no
            // blocks decoded or the descriptor was empty.
            if (Components == null) {
                m_install_state = MsiFeatureInstallState.Error;
            } else if (Components.Count == 0) {
                m_install_state = MsiFeatureInstallState.Indeterminate;
            } else if (component_installs_found == 0) {
                m_install_state = MsiFeatureInstallState.NotInstalled;
            } else if (component_installs_found == Components.Count) {
                m_install_state = MsiFeatureInstallState.Installed;
            } else {
                m_install_state = MsiFeatureInstallState.PartiallyInstalled;
            }
        }

        internal bool Store(Db db) {
            Sql<MsiFeatureTbl> sql = new Sql<MsiFeatureTbl>(db);
            sql.AddField(MsiFeatureTbl.ProductGuid_LTH, m_product_guid.m_short_form);
            sql.AddField(MsiFeatureTbl.FeatureName_LTH, m_feature_name);
            sql.AddField(MsiFeatureTbl.ParentFeatureName_LTH, m_parent_feature_name);
            // Both a text label and the numeric value are stored; lookups use only the numeric
            // one.
            sql.AddField(MsiFeatureTbl.InstallState_LTHD, Language.Append(m_install_state.ToString()));
            sql.AddField(MsiFeatureTbl.InstallStateI, (int)m_install_state);
            sql.Insert();
            return true;
        }
        

        /// <summary>
        /// Characters outside the base85 alphabet are stepped over by shifting each code down once
        /// per excluded character below it, making the alphabet contiguous before subtracting 0x21.
        /// </summary>
        private uint DecodeBase85Char(Char c) {
            if (c > 0x7C) --c;
            if (c > 0x5C) --c;
            if (c > 0x3E) --c;
            if (c > 0x3C) --c;
            if (c > 0x3B) --c;
            if (c > 0x3A) --c;
            if (c > 0x2F) --c;
            if (c > 0x23) --c;
            if (c > 0x22) --c;

            // Subtract 0x21, the first value in the base85 character set (after substracting
            // the invalid characters).
            c -= (Char)0x21;
            return c;
        }

        /// <summary>
        /// Five digits form one 32-bit value, least significant first; values above the uint range
        /// wrap silently.
        /// </summary>
        private uint DecodeBase85Int(string text) {
            uint n0 = DecodeBase85Char(text[0]);
            uint n1 = DecodeBase85Char(text[1]);
            uint n2 = DecodeBase85Char(text[2]);
            uint n3 = DecodeBase85Char(text[3]);
            uint n4 = DecodeBase85Char(text[4]);
            const uint base85 = 85;
            return (
                (n0) +
                (n1 * base85) +
                (n2 * base85 * base85) +
                (n3 * base85 * base85 * base85) +
                (n4 * base85 * base85 * base85 * base85)
            );
        }

        /// <summary>
        /// Twenty characters become four 32-bit values making up the 16 bytes of the GUID.
        /// </summary>
        private string DecodeBase85(string darwin) {
            uint l = DecodeBase85Int(darwin.Substring(0, 5));
            uint w1 = DecodeBase85Int(darwin.Substring(5, 5));
            uint w2 = DecodeBase85Int(darwin.Substring(10, 5));
            uint dw = DecodeBase85Int(darwin.Substring(15, 5));

            return "{" + String.Format("{0:X8}-{1:X4}-{2:X4}-{3:X2}{4:X2}-{5:X2}{6:X2}{7:X2}{8:X2}{9:X2}{10:X2}",
                l,
                w1 & 0xFFFF,
                (w1 >> 16) & 0xFFFF,
                w2 & 0xFF,
                (w2 >> 8) & 0xFF,
                (w2 >> 16) & 0xFF,
                (w2 >> 24) & 0xFF,
                dw & 0xFF,
                (dw >> 8) & 0xFF,
                (dw >> 16) & 0xFF,
                (dw >> 24) & 0xFF) + "}";
        }

        private List<MsiGuid> ParseDarwinDescriptor(string darwin_descriptor) {
            // Text after the 0x02 separator is the parent feature name and is stripped before the
            // component blocks are decoded.
            int parent_index = darwin_descriptor.IndexOf('\x02');
            if (parent_index >= 0) {
                m_parent_feature_name = darwin_descriptor.Substring(parent_index + 1);
                darwin_descriptor = darwin_descriptor.Substring(0, parent_index);
            }

            // Each component is exactly 20 characters; any other total length is treated as
            // unparsable.
            if ((darwin_descriptor.Length % 20) != 0) {
                return null;
            }

            List<MsiGuid> Components = new List<MsiGuid>();
            for (int n = 0; n < darwin_descriptor.Length; n += 20) {
                string darwin_component_id = darwin_descriptor.Substring(n, 20);
                // A block that fails to decode is skipped, so the list can be shorter than the
                // block count and reduce the computed install state.
                try {
                    string guid_string = DecodeBase85(darwin_component_id);
                    MsiGuid component_id = new MsiGuid(guid_string);
                    Components.Add(component_id);
                } catch (System.ArgumentException) {
                } catch (System.ComponentModel.Win32Exception) {
                    // Not sure why the exception has this type
                }
            }

            return Components;
        }

        public MsiGuid m_product_guid { get; private set; }
        public string m_feature_name { get; private set; }
        public string m_parent_feature_name { get; private set; }
        public MsiFeatureInstallState m_install_state { get; private set; }
    }
}
