/*
 * Keeps records of MSI patches applied to installed products, keyed by the short forms of the
 * product and patch GUIDs in the patch table. A record is built either from a registry patch key
 * and saved with Store, or from a row returned by LookupPatch or LookupProductPatches. The install
 * date is held as a DateTime but is read and written as a yyyyMMdd string, so both paths go
 * through the same parsing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using Alvovio.Diag.Framework;
using Al = Alvovio.Diag.Framework.Language;
using Ct = Alvovio.Diag.Tables;
using Win = Alvovio.Diag.Framework.Win;

namespace Alvovio.Diag.Os
{
	public class MsiProductPatch
	{
		/// <summary>
		/// Filters on both GUIDs. Returns the record from the first matching row, or null when no
		/// row matches or the query throws a DbException.
		/// </summary>
		public static MsiProductPatch LookupPatch(Db db, MsiGuid product_guid, MsiGuid patch_guid)
		{
			try
			{
				Sql<Ct.MsiPatchTbl> sql_obj = new Sql<Ct.MsiPatchTbl>(db);
				sql_obj.Where.And<string>(Ct.MsiPatchTbl.ProductGuid_LTH, SqlWhere.Operator.Equal, product_guid.m_short_form);
				sql_obj.Where.And<string>(Ct.MsiPatchTbl.PatchGuid_LTH, SqlWhere.Operator.Equal, patch_guid.m_short_form);
				sql_obj.AddFields(columns);
				DataTable dt_found = sql_obj.ExecuteRows();
				if (dt_found.Rows.Count > 0)
				{
					return new MsiProductPatch(dt_found.Rows[0]);
				}
			}
			catch (DbException)
			{}

			return null;
		}

		/// <summary>
		/// Returns one record per row for the product. A DbException is swallowed, and the list
		/// gathered so far is returned, which is empty if the query itself fails.
		/// </summary>
		public static List<MsiProductPatch> LookupProductPatches(Db db, MsiGuid product_guid)
		{
			List<MsiProductPatch> list = new List<MsiProductPatch>();
			try
			{
				Sql<Ct.MsiPatchTbl> sql_obj = new Sql<Ct.MsiPatchTbl>(db);
				sql_obj.Where.And<string>(Ct.MsiPatchTbl.ProductGuid_LTH, SqlWhere.Operator.Equal, product_guid.m_short_form);
				sql_obj.AddFields(columns);
				DataTable dt_found = sql_obj.ExecuteRows();
				foreach (DataRow row in dt_found.Rows)
				{
					list.Add(new MsiProductPatch(row));
				}
			}
			catch (DbException)
			{}
			return list;
		}

		public MsiGuid m_product_guid { get; private set; }
		public MsiGuid m_patch_guid { get; private set; }
		public string m_display_name { get; private set; }
		public DateTime m_install_date { get; private set; }
		/// <summary>
		/// Reading always formats the DateTime, so an unparsed value reads back as "00010101". That
		/// string matches the pattern and parses back to MinValue, so the value round-trips.
		/// </summary>
		public string m_install_date_string
		{
			get
			{
				return m_install_date.ToString("yyyyMMdd");
			}
			private set
			{
				// The reset comes first, so a string that does not match or gives an out-of-range
				// day or month (for example a month of 13, which makes the DateTime constructor
				// throw) leaves MinValue.
				m_install_date = DateTime.MinValue;
				try
				{
					if (Regex.IsMatch(value, "^[0-9]{8}$"))
					{
						m_install_date = new DateTime(
							int.Parse(value.Substring(0,4)),
							int.Parse(value.Substring(4,2)),
							int.Parse(value.Substring(6)));
					}
				}
				catch (Exception) { }
			}
		}

		/// <summary>
		/// Reads columns by position, so the order of the columns array must match indexes 0 to 3.
		/// </summary>
		private MsiProductPatch(DataRow row)
		{
			m_product_guid = new MsiGuid(row[0].ToString());
			m_patch_guid = new MsiGuid(row[1].ToString());
			m_display_name = row[2].ToString();
			m_install_date_string = row[3].ToString();
		}

		internal MsiProductPatch(MsiGuid product_guid, Win.RegKey patch_key)
		{
			m_product_guid = product_guid;
			m_patch_guid = new MsiGuid(patch_key.Name);
			m_display_name = patch_key.GetStringValue("DisplayName", "");
			// The Installed value is taken as a yyyyMMdd install date. Anything else becomes
			// MinValue.
			m_install_date_string = patch_key.GetStringValue("Installed", "");
		}

		/// <summary>
		/// Always returns true. A failing Insert throws to the caller. The date is written through
		/// the string getter.
		/// </summary>
		internal bool Store(Db db)
		{
			Sql<Ct.MsiPatchTbl> sql_exe = new Sql<Ct.MsiPatchTbl>(db);
			sql_exe.AddField(Ct.MsiPatchTbl.ProductGuid_LTH, m_product_guid.m_short_form);
			sql_exe.AddField(Ct.MsiPatchTbl.PatchGuid_LTH, m_patch_guid.m_short_form);
			sql_exe.AddField(Ct.MsiPatchTbl.PatchName_LTH, m_display_name);
			sql_exe.AddField(Ct.MsiPatchTbl.Installed_LTH, m_install_date_string);
			sql_exe.Insert();
			return true;
		}

		private static Field[] columns = new Field[]
		{
			Ct.MsiPatchTbl.ProductGuid_LTH,
			Ct.MsiPatchTbl.PatchGuid_LTH,
			Ct.MsiPatchTbl.PatchName_LTH,
			Ct.MsiPatchTbl.Installed_LTH
		};
	}
}
