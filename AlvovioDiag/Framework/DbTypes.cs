/*
 * Declares the shared vocabulary for database access: backend kinds, enums for a field's index,
 * nullability and column type, a factory interface through which each backend supplies ADO.NET
 * objects, connection strings and dialect-specific queries, and interfaces for row types that look
 * up missing cross-references for a directory or file id.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
    public enum DBType { Access, SQLite, SQLServer }
    public enum FieldIndex { None, Index, Primary, PrimaryIntegerKey,
        LOOKUP = Index, MULTIPLE = Index, Normal = Index,
        UNIQUE = Index, Unique = Index }    // no unique index here: VSSWritersTbl has three, LangStrTbl.Name repeats per Iso
    /// <summary>
    /// Not has the same value as None, not NotNull.
    /// </summary>
    public enum FieldNull { None, Null, NotNull, Not = None }
    /// <summary>
    /// Each alias equals one of the nine base f-members, so comparisons and switches on FieldType
    /// only ever see those nine values; ForeignKey, for example, is the value fint64.
    /// </summary>
    public enum FieldType {fblob, fbool, fdatetime, fint32, fint64, fintegerPrimaryKey, frowid, fstring, ftimestamp,
        TEXT = fstring, STR = fstring, Text = fstring, UnicodeString = fstring,
        INT = fint32, Integer = fint32, INTEGER = fint32, Int32 = fint32,
        LONG = fint64, LongLong = fint64, L_INT = fint64, ForeignKey = fint64,
        Boolean = fbool, BOOLEAN = fbool, BOOL = fbool,
        DATE = fdatetime,
        RowId = frowid, INCREMENT = frowid}

    internal interface IDbFactory {
        string ConnectionString(string DataSource, string DBName = null, string user = null, string password = null, bool read_only = false);
        DbCommand CreateCommand();
        DbConnection CreateConnection();
        DbDataAdapter CreateDataAdaptor();
        DbParameter CreateParameter();
        string GetValidTableQuery(string tablename);
        /// <summary>
        /// Reads the row id the backend assigned to the last insert made through conn.
        /// </summary>
        long GetLastInsertRowID(DbConnection conn);
    }
    #region Database Object Interfaces
    public interface IGetMissingXRef<T> where T : TableRow {
    }
    public interface IGetMissingDirXRef<T> : IGetMissingXRef<T> where T : TableRow {
        ICollection<T> LookupMissingDirXRefList(Db db);
        long DirId { get; }
    }
    public interface IGetMissingFileXRef<T> : IGetMissingXRef<T> where T : TableRow {
        ICollection<T> LookupMissingFileXRefList(Db db);
        long FileId { get; }
    }
    #endregion // Database Object Interfaces
}
