using System;
using System.Collections.Generic;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A global scan exception of the endpoint client. ExceptionType is the serdef.dat element,
    /// "GlobalException" + Directory, FileName or FileExtension; ExpandedValue is Value with its
    /// folder variables expanded, when it has any.
    /// </summary>
    public class EPClientException : TableRow<EPClientException, EPClientExceptionTbl>
    {
        private const string TypePrefix = "GlobalException";

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ExceptionType_LTH)]
        public string ExceptionType { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ExcludeSubdirectories_LTH)]
        public string ExcludeSubdirectories { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ExtensionList_LTH)]
        public string ExtensionList { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.FirstAction_LTH)]
        public string FirstAction { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.Name_LTH)]
        public string Name { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.Owner_LTH)]
        public string Owner { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ProtectionTechnology_LTH)]
        public string ProtectionTechnology { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ScanCategories_LTH)]
        public string ScanCategories { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.SecondAction_LTH)]
        public string SecondAction { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.Value_LTH)]
        public string Value { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.ExpandedValue_LTH)]
        public string ExpandedValue { get; set; }

        [FieldProperty(typeof(EPClientExceptionTbl), EPClientExceptionTbl.Fields.SourceI, EPClientExceptionTbl.Fields.Source_LTHD)]
        public EPClientExceptionTbl.Source Source { get; set; }

        public EPClientException()
        {
        }

        /// <summary>
        /// The path the exception covers: ExpandedValue, else Value.
        /// </summary>
        private string Path
        {
            get { return Normalize(string.IsNullOrEmpty(ExpandedValue) ? Value : ExpandedValue); }
        }

        /// <summary>
        /// Whether the exception also covers what lies below its path ("1" or "true").
        /// </summary>
        private bool IsSubdirectoriesExcluded
        {
            get
            {
                return "1".Equals(ExcludeSubdirectories) ||
                    "true".Equals(ExcludeSubdirectories, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// An exception of excType (an ExceptionType name, e.g. "Directory") for exactly path.
        /// </summary>
        public static bool IsDirectMatch(Db db, string path, string excType)
        {
            return Find(db, path, excType).Count > 0;
        }

        /// <summary>
        /// An exception of excType for path that also covers what lies below path.
        /// </summary>
        public static bool IsContainedMatch(Db db, string path, string excType)
        {
            return Find(db, path, excType).Exists(exception => exception.IsSubdirectoriesExcluded);
        }

        /// <summary>
        /// An exception of excType for path that does not cover what lies below path.
        /// </summary>
        public static bool IsContainedMisMatch(Db db, string path, string excType)
        {
            return Find(db, path, excType).Exists(exception => !exception.IsSubdirectoriesExcluded);
        }

        /// <summary>
        /// Exceptions of excType whose path is path, compared without case and trailing
        /// backslashes.
        /// </summary>
        private static List<EPClientException> Find(Db db, string path, string excType)
        {
            string wanted = Normalize(path);
            SqlWhere where = new SqlWhere();
            where.And(EPClientExceptionTbl.ExceptionType_LTH, SqlWhere.Operator.Equal, TypePrefix + excType);
            List<EPClientException> exceptions = new List<EPClientException>(LookupList(db, where));
            return exceptions.FindAll(exception =>
                wanted.Length > 0 && string.Equals(exception.Path, wanted, StringComparison.OrdinalIgnoreCase));
        }

        private static string Normalize(string path)
        {
            return (path ?? string.Empty).Trim().TrimEnd('\\');
        }
    }
}
