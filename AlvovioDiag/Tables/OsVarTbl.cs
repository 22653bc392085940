using System;
using Alvovio.Diag.Framework;

//
//  MACHINE GENERATED CODE - DO NOT EDIT
//

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// Variables of the operating system: shell folders, environment variables and user names,
    /// each with the registry view it was read in.
    /// </summary>
    public class OsVarTbl : Table
    {
        private const String _tableName = "OsVarTbl";

        public new static String ToString()
        {
            return _tableName;
        }

        /// <summary>
        /// Kind of variable. The environment kinds are the targets of
        /// System.EnvironmentVariableTarget; a process variable is also what the system names
        /// USERDOMAIN or ProgramFiles, and a machine variable what is kept in the registry.
        /// </summary>
        public enum VarType
        {
            /// <summary>Shell folder, e.g. Desktop or CommonApplicationData.</summary>
            ShFolder = 0,
            Folder = ShFolder,
            WindowFolders = ShFolder,
            Dir = ShFolder,

            Machine,
            Dos_Machine = Machine,
            Registry = Machine,

            Process,
            Dos_Process = Process,
            Environment = Process,
            EnvVar = Process,
            Os = Process,

            User,
            Dos_User = User,

            Volatile,

            /// <summary>The user's name in one of the name formats.</summary>
            UserObjectName_LT
        }

        /// <summary>
        /// Exact compares names as they are; Like compares them with SQL LIKE, which ignores case
        /// and takes % and _ as wildcards.
        /// </summary>
        public enum MatchType
        {
            Exact,
            Like
        }

        public Fields Columns { get; private set; }
        public enum Fields
        {
            [FieldEnum(FieldType.INT, FieldIndex.MULTIPLE)]
                 TypeI = 0,
            [FieldEnum(FieldType.STR)]
                 Type_LTHD,
            [FieldEnum(FieldType.STR, FieldIndex.LOOKUP)]
                 Name_LTH,
            [FieldEnum(FieldType.STR)]
                 Value_LTH,
            [FieldEnum(FieldType.INT)]
                 ViewI
        };

        public static Field TypeI { get { return new Field(_tableName, Fields.TypeI); } }
        public static Field Type_LTHD { get { return new Field(_tableName, Fields.Type_LTHD); } }
        public static Field Name_LTH { get { return new Field(_tableName, Fields.Name_LTH); } }
        public static Field Value_LTH { get { return new Field(_tableName, Fields.Value_LTH); } }
        public static Field ViewI { get { return new Field(_tableName, Fields.ViewI); } }

        public OsVarTbl()
        {
        }

        /// <summary>
        /// Value of variable name of the type, converted to T.
        /// </summary>
        /// <exception cref="DbException">When there is no such variable.</exception>
        public static T Get<T>(Db db, VarType type, string name)
        {
            return Get<T>(db, type, name, MatchType.Exact);
        }

        public static T Get<T>(Db db, VarType type, string name, MatchType match)
        {
            return Get<T>(db, Where(type, name, match));
        }

        /// <summary>
        /// The same, for the variable read in the given registry view.
        /// </summary>
        public static T Get<T>(Db db, VarType type, string name, SystemView view)
        {
            SqlWhere where = Where(type, name, MatchType.Exact);
            where.And(ViewI, SqlWhere.Operator.Equal, (int)view);
            return Get<T>(db, where);
        }

        /// <summary>
        /// The same, giving defaultValue when there is no such variable.
        /// </summary>
        public static T Get<T>(Db db, VarType type, string name, T defaultValue)
        {
            try
            {
                return Get<T>(db, type, name);
            }
            catch (DbException)
            {
            }
            return defaultValue;
        }

        static SqlWhere Where(VarType type, string name, MatchType match)
        {
            SqlWhere where = new SqlWhere();
            where.And(TypeI, SqlWhere.Operator.Equal, (int)type);
            where.And(Name_LTH, (match == MatchType.Like) ? SqlWhere.Operator.Like : SqlWhere.Operator.Equal, name);
            return where;
        }

        static T Get<T>(Db db, SqlWhere where)
        {
            Sql<OsVarTbl> sql = new Sql<OsVarTbl>(db);
            sql.AddField(Value_LTH);
            sql.Where = where;
            System.Data.DataTable dt = sql.ExecuteRows();
            if (dt.Rows.Count == 0)
                throw new DbException("No OsVar " + where.Clause);
            return SdConvert.ChangeType<T>(dt.Rows[0][0]);
        }
    }
}
