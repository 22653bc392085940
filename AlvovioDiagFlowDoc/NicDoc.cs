/*
 * Builds a network report into the FlowDocument that FlowDoc3 loaded from the template, reading
 * from the Db that FlowDoc3.Create sets. CreateDoc first adds an "IP Configuration" heading and a
 * table of host-wide values. It then adds, for each adapter row, a heading and a table of that
 * adapter's DNS suffix, description, physical address, status, IPv4 addresses with masks, gateway,
 * DHCP, DNS and WINS servers, and lease dates. Every table comes from SetupNicDataTable and holds
 * one label-and-value pair per NicDataRow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework
{
    public class NicDoc : FlowDoc3
    {
        public override void CreateDoc()
        {
            // Create Global Information
            WriteGlobal();

            // Get the list of Nic to dipaly
            List<Tables.Nic> nicList = GetNicList();
            // Adapters are listed in the order that LookupList returns them, and each adapter's
            // heading is added just before its table.
            foreach (Tables.Nic nic in nicList)
            {
                NicName(nic);
                NicData(nic);
            }
        }

        void WriteGlobal()
        {
            var para = NicHeader();
            para.Inlines.Add(new System.Windows.Documents.Run("IP Configuration"));
            FlowDocument.Blocks.Add(para);  // Add Network Configuration section.

            // Create Nic data.
            var table = SetupNicDataTable(); // Create global table
            // When NicGlobal.Lookup returns null, the global table is still added under its
            // heading, with no rows.
            AddNicDataRows(table);
            FlowDocument.Blocks.Add(table); // Add to the doc
        }

        System.Windows.Documents.Table SetupNicDataTable()
        {
            var table = new System.Windows.Documents.Table();

            // Two columns, one for the label and one for the value, matching the two cells that
            // NicDataRow creates.
            for (var i = 0; i < 2; i++)
                table.Columns.Add(new TableColumn());
            table.RowGroups.Add(new TableRowGroup());

            return table;
        }

        void AddNicDataRows(System.Windows.Documents.Table table)
        {
            Os.NicGlobal NicInstance = Os.NicGlobal.Lookup(Db);
            if (NicInstance != null)
            {
                table.RowGroups[0].Rows.Add(NicDataRow("Host Name", NicInstance.HostName));
                table.RowGroups[0].Rows.Add(NicDataRow("Primary Dns Suffix", NicInstance.DomainName));
                table.RowGroups[0].Rows.Add(NicDataRow("Node Type", NicInstance.NodeType));
                table.RowGroups[0].Rows.Add(NicDataRow("WINS Proxy Enabled", NicInstance.IsWinsProxyEnabledStr));
                table.RowGroups[0].Rows.Add(NicDataRow("DNS Suffix Search List", NicInstance.DomainName));
            }
        }

        System.Windows.Documents.TableRow NicDataRow(string col1, string col2)
        {
            return new System.Windows.Documents.TableRow
            {
                Cells =
                {
                    new TableCell(NicText(col1)), new TableCell(NicText(col2))
                }
            };
        }

        List<Tables.Nic> GetNicList()
        {
            SqlWhere where = new SqlWhere();

            where.And(Tables.NicTbl.Id_LTH, SqlWhere.Operator.Gt, 24);

            var nicList = Tables.Nic.LookupList(Db, where) as List<Tables.Nic>;
            return nicList;
        }

        void NicName(Tables.Nic nic)
        {
            var para = NicHeader();
            // The heading joins the type and name with a space and ends with a colon. A type "T"
            // and a name "N" give "T N:".
            para.Inlines.Add(new System.Windows.Documents.Run(nic.TypeOfNic + " " + nic.Name + ":"));
            FlowDocument.Blocks.Add(para);
        }


        void NicData(Tables.Nic nic)
        {
            var table = SetupNicDataTable();

            table.RowGroups[0].Rows.Add(NicDataRow("Connection-specific DNS Suffix", nic.DnsSuffix));
            table.RowGroups[0].Rows.Add(NicDataRow("Description", nic.Description));
            table.RowGroups[0].Rows.Add(NicDataRow("Physical Address", nic.Mac));
            table.RowGroups[0].Rows.Add(NicDataRow("Operational status", nic.Status.ToString()));

            // Rows are added in a fixed order to the same group: addresses first, then gateway,
            // DHCP, DNS and WINS servers, then leases.
            AddIP4(table, nic);
            AddNicServer(table, nic.Id, "Gateway", Tables.NicIpTbl.Type.Gateway);
            AddNicServer(table, nic.Id, "DHCP Server", Tables.NicIpTbl.Type.DhcpServer);
            AddNicServer(table, nic.Id, "DNS Server", Tables.NicIpTbl.Type.DnsServer);
            AddNicServer(table, nic.Id, "WINS Server", Tables.NicIpTbl.Type.WinsServer);
            AddLease(table, nic.Id);

            FlowDocument.Blocks.Add(table);
        }

        void AddIP4(System.Windows.Documents.Table table, Tables.Nic nic)
        {
            var sql = new Sql<Tables.NicIpTbl>(Db);
            sql.AddFields(Tables.NicIpTbl.Address_LTH, Tables.NicIpAddressTbl.IPv4Mask_LTH);
            sql.Join(SqlInst.JoinType.Inner, Tables.NicIpAddressTbl.NicIpIdFK_LTH, Tables.NicIpTbl.IdFK_LTH);
            // Only NicIp rows with type code 3 are joined to their address rows. Each match yields
            // an address and its IPv4 mask.
            sql.Where.And(Tables.NicIpTbl.TypeI, SqlWhere.Operator.Eq, 3);
            // This matches every NicIp id that starts with the adapter id. AddLease instead
            // requires a dot after the id.
            sql.Where.And(Tables.NicIpTbl.IdFK_LTH, SqlWhere.Operator.Like, nic.Id + "%");

            // A DbException from the query is dropped, so the adapter's table is added without
            // address rows. Other exceptions propagate out of CreateDoc.
            try
            {
                DataTable dataTable = sql.ExecuteRows();
                foreach(DataRow dataRow in dataTable.Rows)
                {
                    // Each address pair follows an empty spacer row, and one more spacer closes
                    // the list only when some address was found. Two addresses give seven rows:
                    // blank, IP, mask, blank, IP, mask, blank.
                    table.RowGroups[0].Rows.Add(NicDataRow("", ""));
                    table.RowGroups[0].Rows.Add(NicDataRow("IP Address", dataRow.ItemArray[0].ToString()));
                    table.RowGroups[0].Rows.Add(NicDataRow("Subnet Mask", dataRow.ItemArray[1].ToString()));
                }
                if( dataTable.Rows.Count > 0 )
                    table.RowGroups[0].Rows.Add(NicDataRow("", ""));
            }
            catch(DbException ex)
            {}
        }

        void AddNicServer(System.Windows.Documents.Table table, string nicId, string parameter, Tables.NicIpTbl.Type serverType)
        {
            var where = new SqlWhere();
            where.And(Tables.NicIpTbl.TypeI, SqlWhere.Operator.Eq, (int)serverType);
            where.And(Tables.NicIpTbl.IdFK_LTH, SqlWhere.Operator.Eq, nicId);

            // The id must match exactly here, unlike the prefix match that AddIP4 uses.
            var nicList = Tables.NicIp.LookupList(Db, where) as List<Tables.NicIp>;

            var i = 0;
            foreach( var nic in nicList )
            {
                // Only the first address carries the label, and later ones get an empty label. Two
                // DNS servers a and b give ("DNS Server", a) and ("", b). When nothing matches, no
                // row is added.
                var label = (i++ == 0) ? parameter : string.Empty;
                table.RowGroups[0].Rows.Add(NicDataRow(label, nic.Address));
            }
        }

        void AddLease(System.Windows.Documents.Table table, string nicId)
        {
            var where = new SqlWhere();
            where.And(Tables.NicIpAddressTbl.PrefixOriginI, SqlWhere.Operator.Eq, 3);
            // Address rows carry the id of their address, which is the adapter id, a dot and a
            // number.
            where.And(Tables.NicIpAddressTbl.NicIpIdFK_LTH, SqlWhere.Operator.Like, nicId + ".%");

            // This adds one "Lease Expires" row for each address with prefix origin code 3 whose
            // id is the adapter id followed by a dot.
            var nicAddrList = Tables.NicIpAddress.LookupList(Db, where);
            foreach(Tables.NicIpAddress nicAddr in nicAddrList)
            {
                table.RowGroups[0].Rows.Add(NicDataRow("Lease Expires", nicAddr.DhcpLeaseDate.ToString()));
            }
        }

        Paragraph NicHeader()
        {
            // Headings and cell text both use font size 11. Headings differ only by being bold and
            // italic.
            return new Paragraph { FontSize = 11, FontWeight = FontWeights.Bold, FontStyle = FontStyles.Italic };
        }

        System.Windows.Documents.Paragraph NicText(string text)
        {
            // Each call creates a new Paragraph, because a WPF text element can have only one
            // parent and cannot be shared between cells.
            var para = new System.Windows.Documents.Paragraph { FontSize = 11, Inlines = { new System.Windows.Documents.Run(text) } };
            return para;
        }
    }
}
