using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A flow document of the scan, found by row id or by name. Xaml is the template as written;
    /// a FlowDoc3 class builds the document from it and Update stores the result.
    /// </summary>
    public class FlowDoc : TableRow<FlowDoc, SdFlowDocTbl>
    {
        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.Name)]
        public string Name { get; set; }

        /// <summary>
        /// Product the document belongs to; "Os" for the operating system summary.
        /// </summary>
        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.ShortName)]
        public string ShortName { get; set; }

        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.Source)]
        public ObjectName Source { get; set; }

        /// <summary>
        /// Short name of the FlowDoc3 class, in namespace Alvovio.Diag.Framework, that builds the
        /// document.
        /// </summary>
        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.CreateClass)]
        public string CreateClass { get; set; }

        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.Xaml)]
        public string Xaml { get; set; }

        /// <summary>
        /// The built document as XAML; empty until it is built.
        /// </summary>
        [FieldProperty(typeof(SdFlowDocTbl), SdFlowDocTbl.Fields.FlowDoc)]
        public string FlowDocXaml { get; set; }

        /// <summary>
        /// The document to show: the built one, or the template while none is built.
        /// </summary>
        public string Doc
        {
            get { return string.IsNullOrEmpty(FlowDocXaml) ? Xaml : FlowDocXaml; }
        }

        public FlowDoc()
        {
        }

        public FlowDoc(string name, string xaml, ObjectName source)
            : this(name, xaml, source, string.Empty)
        {
        }

        public FlowDoc(string name, string xaml, ObjectName source, string shortName)
        {
            Name = name;
            Xaml = xaml;
            Source = source;
            ShortName = shortName;
        }

        /// <summary>
        /// Null when there is no such row.
        /// </summary>
        public static FlowDoc Lookup(Db db, long rowId)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdFlowDocTbl.RowId, SqlWhere.Operator.Equal, rowId);
            return Lookup(db, where, null);
        }

        /// <summary>
        /// Null when there is no such row.
        /// </summary>
        public static FlowDoc Lookup(Db db, string name)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdFlowDocTbl.Name, SqlWhere.Operator.Equal, name);
            return Lookup(db, where, null);
        }

        /// <summary>
        /// Stores the built document in this row.
        /// </summary>
        public void Update(Db db, string flowDocXaml)
        {
            FlowDocXaml = flowDocXaml;
            Sql<SdFlowDocTbl> sql = new Sql<SdFlowDocTbl>(db);
            sql.AddField(SdFlowDocTbl.FlowDoc, flowDocXaml);
            sql.Where.And(SdFlowDocTbl.RowId, SqlWhere.Operator.Equal, RowId);
            sql.Update();
        }
    }
}
