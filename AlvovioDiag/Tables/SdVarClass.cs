using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// An object stored as XML. Write returns the row id, which is how reports and products
    /// refer to the object; Lookup reads it back by that id or by the Source it was written
    /// under.
    /// </summary>
    public class SdVarClass : TableRow<SdVarClass, SdVarClassTbl>
    {
        [FieldProperty(typeof(SdVarClassTbl), SdVarClassTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdVarClassTbl), SdVarClassTbl.Fields.Source)]
        public ObjectName Source { get; set; }

        /// <summary>
        /// File of the assembly that defines the class, relative to the execution folder.
        /// </summary>
        [FieldProperty(typeof(SdVarClassTbl), SdVarClassTbl.Fields.Dll)]
        public string Dll { get; set; }

        [FieldProperty(typeof(SdVarClassTbl), SdVarClassTbl.Fields.ClassName)]
        public string ClassName { get; set; }

        [FieldProperty(typeof(SdVarClassTbl), SdVarClassTbl.Fields.Xml)]
        public string Xml { get; set; }

        public SdVarClass()
        {
        }

        /// <summary>
        /// Serializes obj with the XmlSerializer of its own type, so a derived object keeps its
        /// derived properties.
        /// </summary>
        public SdVarClass(string dll, object obj, ObjectName source)
        {
            Dll = dll;
            ClassName = obj.GetType().FullName;
            Source = source;
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(obj.GetType()).Serialize(writer, obj);
                Xml = writer.ToString();
            }
        }

        /// <summary>
        /// The object stored in row rowId, or null when there is no such row.
        /// </summary>
        public static object Lookup(Db db, long rowId, string executionDir)
        {
            SqlWhere where = new SqlWhere();
            where.And(SdVarClassTbl.RowId, SqlWhere.Operator.Equal, rowId);
            return Read(Lookup(db, where, null), executionDir);
        }

        public static T Lookup<T>(Db db, long rowId, string executionDir)
        {
            return (T)Lookup(db, rowId, executionDir);
        }

        /// <summary>
        /// The object last written under source, or null when none was.
        /// </summary>
        public static object Lookup(Db db, ObjectName source, string executionDir)
        {
            Sql<SdVarClassTbl> sql = new Sql<SdVarClassTbl>(db);
            sql.AddField(SdVarClassTbl.RowId);
            sql.Where.And(SdVarClassTbl.Source, SqlWhere.Operator.Equal, source.Name);
            sql.AddOrderBy(SdVarClassTbl.RowId, SqlInst.OrderBy.Desc);
            System.Data.DataTable dt = sql.ExecuteRows();
            if (dt.Rows.Count == 0)
                return null;
            return Lookup(db, Convert.ToInt64(dt.Rows[0][0]), executionDir);
        }

        public static T Lookup<T>(Db db, ObjectName source, string executionDir)
        {
            return (T)Lookup(db, source, executionDir);
        }

        static object Read(SdVarClass row, string executionDir)
        {
            if (row == null || string.IsNullOrEmpty(row.ClassName))
                return null;
            Type type = FindType(row.Dll, row.ClassName, executionDir);
            using (StringReader reader = new StringReader(row.Xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        /// <summary>
        /// A class already loaded, from this assembly or from a plugin, is used as it is; else
        /// the assembly file is loaded from the execution folder.
        /// </summary>
        static Type FindType(string dll, string className, string executionDir)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(className);
                if (type != null)
                    return type;
            }
            return Assembly.LoadFrom(Path.Combine(executionDir, dll)).GetType(className, true);
        }
    }
}
