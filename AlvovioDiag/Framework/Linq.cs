/*
 * Builds the text of a SQL WHERE clause step by step and describes table fields and values for
 * mapping objects to rows. Every And, Or, AndNot and OrNot overload funnels into the private
 * generic Where, which puts a conjunction in front only when the clause already has text, then
 * appends the field name, the operator and the quoted value. Field and FieldPropertyAttribute give
 * "Table.Field" dotted names that serve both as WHERE operands and as select columns.
 * FieldEnumAttribute maps a field kind to a column type string, and FieldValue tags a value with
 * its ValueType and byte size before it is handed to a Sql object.
 */
using System;
using System.Data.SQLite;
using System.Text;

namespace Alvovio.Diag.Framework
{
	// Sql where object has everything needed to build the where part of the sql statement
	public class SqlWhere
	{
		private enum Condition { And, AndNot, Or, OrNot };
		/// <summary>
		/// All fragments pile up here in order; nothing in the class removes or resets one.
		/// </summary>
		private StringBuilder _Clause = new StringBuilder();
		public SqlWhere() { }
		public SqlWhere(string clauseString) { Clause = clauseString; }
		/// <summary>
		/// Most later names are aliases with the same value as an earlier member: EQ, Eq and EqualT
		/// equal Equal, IsEqualNoCase equals Like and so emits LIKE, and Gt equals GreaterThan.
		/// </summary>
		public enum Operator { Equal, NotEqual, GreaterThan, GreaterThanEqual, In, NotIn, Like, LessThan, LessThanEqual, IsNull, IsNotNull, IsNullOrEmpty, EQ = Equal, Equals = Equal, IsEqual = Equal, NotEquals = NotEqual, NotEqualTo = NotEqual, IsEqualNoCase = Like, IsNot = NotEqual, InList = In, EqualTo = Equal, Unequal = NotEqual, NEQ = NotEqual, Eq = Equal, EqualT = Equal, NotEqualT = NotEqual, Gt = GreaterThan}
		public string ClauseWithWhere {
			get {
				// Gives the empty string when no condition was added, otherwise a leading space so
				// the result can be appended directly to other statement text.
				if (_Clause.Length == 0) return string.Empty;
				return " WHERE " + _Clause.ToString(); 
			}
		}
		/// <summary>
		/// The setter appends instead of replacing, so every "Clause = x" in this class adds x to
		/// the end of the clause.
		/// </summary>
		public string Clause { get { return _Clause.ToString(); } set { _Clause.Append(value); } }

		/// <summary>
		/// Example: InString(1, 2) gives '1','2'; each item goes through SqlInst.EscapeValues and
		/// is quoted, and a null item throws on ToString.
		/// </summary>
		public static string InString(params object[] list)
		{
			StringBuilder bldr = new StringBuilder();
			foreach (object obj in list)
			{
				if (bldr.Length > 0) bldr.Append(",");
				bldr.AppendFormat("'{0}'", SqlInst.EscapeValues(obj.ToString()));
			}
			return bldr.ToString();
		}

		/// <summary>
		/// The other clause is wrapped in parentheses to keep its own ORs together, e.g. "a ='1'"
		/// plus "b ='2' OR c ='3'" gives "a ='1' AND (b ='2' OR c ='3')"; an empty clause adds
		/// nothing.
		/// </summary>
		public SqlWhere And(SqlWhere clause) {
			if (!string.IsNullOrEmpty(clause.Clause))
				AddCondition("(" + clause.Clause + ")", "AND");
			return this;
		}
		public SqlWhere And(Field fieldName, Operator equality, Field fieldValue)
		{
			return Where(Condition.And, fieldName, equality, fieldValue);
		}
		public SqlWhere And<T>(string fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.And, fieldName, equality, fieldValue);
		}

		public SqlWhere And<T>(Field fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.And, fieldName, equality, fieldValue);
		}

		/// <summary>
		/// Equality test: And(field, value) is And(field, Operator.Equal, value).
		/// </summary>
		public SqlWhere And<T>(Field fieldName, T fieldValue)
		{
			return Where(Condition.And, fieldName, Operator.Equal, fieldValue);
		}
		
		public SqlWhere AndNot(string fieldName, Operator equality, string fieldValue)
		{
			return Where(Condition.AndNot, fieldName, equality, fieldValue);
		}

		public SqlWhere AndNot(Field fieldName, Operator equality, Field fieldValue)
		{
			return Where(Condition.AndNot, fieldName, equality, fieldValue);
		}

		public SqlWhere AndNot<T>(Field fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.AndNot, fieldName, equality, fieldValue);
		}

		/// <summary>
		/// Same as And(SqlWhere) but joins with OR.
		/// </summary>
		public SqlWhere Or(SqlWhere clause) {
			if (!clause.Clause.Equals(""))
				AddCondition("(" + clause.Clause + ")", "OR");
			return this;
		}

		public SqlWhere Or(string fieldName, Operator equality, string fieldValue)
		{
			return Where(Condition.Or, fieldName, equality, fieldValue);
		}

		public SqlWhere Or(Field fieldName, Operator equality, Field fieldValue)
		{
			return Where(Condition.Or, fieldName, equality, fieldValue);
		}

		public SqlWhere Or<T>(string fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.Or, fieldName, equality, fieldValue);
		}

		public SqlWhere Or<T>(Field fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.Or, fieldName, equality, fieldValue);
		}


		public SqlWhere OrNot(string fieldName, Operator equality, string fieldValue)
		{
			return Where(Condition.OrNot, fieldName, equality, fieldValue);
		}
		
		public SqlWhere OrNot(Field fieldName, Operator equality, Field fieldValue)
		{
			return Where(Condition.OrNot, fieldName, equality, fieldValue);
		}

		public SqlWhere OrNot<T>(string fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.OrNot, fieldName, equality, fieldValue);
		}

		public SqlWhere OrNot<T>(Field fieldName, Operator equality, T fieldValue)
		{
			return Where(Condition.OrNot, fieldName, equality, fieldValue);
		}

		private SqlWhere Where(Condition andOr, Field fieldName, Operator equality, Field fieldValue)
		{
			return Where(andOr, fieldName.DottedName, equality, fieldValue.DottedName);
		}

		private SqlWhere Where<T>(Condition andOr, Field fieldName, Operator equality, T fieldValue)
		{
			return Where(andOr, fieldName.DottedName, equality, fieldValue);
		}

		/// <summary>
		/// Trace: on an empty clause, And("Name", Equal, "x") gives "Name ='x'"; then And("Age",
		/// GreaterThan, 5) appends " AND Age &gt;'5'". There is no space after the operator.
		/// </summary>
		private SqlWhere Where<T>(Condition andOr, string fieldName, Operator equality, T fieldValue)
		{
			if (Clause.Length > 0)
				Clause = " " + ConditionToString(andOr) + " ";
			// Null or empty text: COALESCE turns NULL into '' so one test covers both; the value
			// is not used.
			if (equality == Operator.IsNullOrEmpty)
			{
				Clause = "COALESCE(" + fieldName + ", '') = ''";
				return this;
			}
			Clause = fieldName + " ";
			// For In and NotIn the value goes inside IN(...) unquoted and unescaped, so a list
			// should come from InString, e.g. "Name NOT IN('a','b')".
			if (equality == Operator.In || equality == Operator.NotIn)
			{
				if (equality == Operator.NotIn)
					Clause = "NOT ";
				// Only a value whose direct base type is SqlInst counts as a subquery and gets its
				// StatementSelect embedded; a null value throws here on GetType.
				if (fieldValue.GetType().BaseType.Equals(typeof(SqlInst)))
					Clause = "IN(" + (fieldValue as SqlInst).StatementSelect + ")";
				else
					Clause = "IN(" + fieldValue + ")";
			}
			else if (equality == Operator.IsNotNull || equality == Operator.IsNull)
				Clause = OperatorToString(equality);
			else
				Clause = OperatorToString(equality) + translate<T>(fieldValue);
			return this;
		}

		/// <summary>
		/// Puts the conjunction in only when something is already there, so the first condition
		/// stands alone.
		/// </summary>
		private void AddCondition(string condition, string conjunction) {
			if (!Clause.Equals(""))
				Clause = " " + conjunction + " " + condition;
			else 
				Clause = condition;
		}

		private string OperatorToString(Operator op)
		{
			switch (op)
			{
				case Operator.Equal: return "=";
				case Operator.GreaterThan: return ">";
				case Operator.GreaterThanEqual: return ">=";
				case Operator.LessThan: return "<";
				case Operator.LessThanEqual: return "<=";
				case Operator.Like: return "LIKE";
				case Operator.NotEqual: return "!=";
				case Operator.IsNull: return "IS NULL";
				case Operator.IsNotNull: return "IS NOT NULL";
				default: return string.Empty;
			}
		}

		private string ConditionToString(Condition condition)
		{
			switch (condition)
			{
				case Condition.And: return "AND";
				case Condition.AndNot: return "AND NOT";
				case Condition.Or: return "OR";
				case Condition.OrNot: return "OR NOT";
				default: return string.Empty;
			}
		}

		/// <summary>
		/// A bool becomes '1' or '0', so And("Active", Equal, true) gives "Active ='1'". Every
		/// other value is escaped and quoted as text, numbers included, and a null value throws on
		/// ToString.
		/// </summary>
		private string translate<T>(T value)
		{
			if (typeof(T).Equals(typeof(bool)))
			{
				bool b = (bool)Convert.ChangeType(value, typeof(bool));
				if (!b)
					return "'0'";	// false
				return "'1'";		// true
			}
			return string.Concat("'", SqlInst.EscapeValues(value.ToString()), "'");
		}
	}

	// Field property linked to database field
	// e.g. [FieldProperty(typeof(SdVarDb.SdVarTblEnum), 
	//          SdVarTblEnum.TableName, (int)SdVarTblEnum.TableName)]
	// e.g. [FieldProperty(typeof(SdVarDb.SdVarTblEnum), 
	//          SdVarTblEnum.TableName, SdVarTblEnum.TableName)]
	[AttributeUsage(AttributeTargets.Property)]
	public class FieldPropertyAttribute : Attribute
	{
		/// <summary>
		/// Joins the type's short name and the enum member's name, e.g. "SdVarTbl.Name"; TableRow
		/// matches properties to columns by this text.
		/// </summary>
		public string DottedName { get { return TableName + "." + FieldName; } }
		public string TableName { get; private set; }
		public string FieldName { get; private set; }
		public string FieldEnumName { get; private set; }
		public string Version { get; private set; }
		public bool IsSelectOnly { get; private set; }

		/// <summary>
		/// Only Type.Name is kept, so the namespace is dropped; a fieldName that is not an enum
		/// becomes null through "as Enum" and ToString then throws NullReferenceException.
		/// </summary>
		public FieldPropertyAttribute(Type tableName, Object fieldName)
		{
			IsSelectOnly = false;
			TableName = tableName.Name;
			FieldName = (fieldName as Enum).ToString();
		}
		/// <summary>
		/// A select-only property is skipped by TableRow's Write and Update but still filled by
		/// lookups.
		/// </summary>
		public FieldPropertyAttribute(Type tableName, Object fieldName, bool isSelectOnly) : this(tableName, fieldName)
		{
			IsSelectOnly = isSelectOnly;
		}
		/// <summary>
		/// FieldEnumName names a second column that receives the enum's text when TableRow writes
		/// the value.
		/// </summary>
		public FieldPropertyAttribute(Type table, Object fieldName, object fieldEnumName)
			: this(table, fieldName)
		{
			FieldEnumName = (fieldEnumName as Enum).ToString();
		}
	}

	public class Field
	{
		/// <summary>
		/// With NewName set, an alias is added, e.g. table SdVarTbl, field Name and NewName N give
		/// "SdVarTbl.Name as 'N'", and this form then appears in where text and select lists alike.
		/// </summary>
		public string DottedName { get {
				if (string.IsNullOrEmpty(NewName)) {
					return TableName + "." + FieldEnum.ToString();
				} else {
					return string.Format("{0}.{1} as '{2}'", TableName, FieldEnum.ToString(), NewName);
				}
			}
		}
		public string TableName { get; private set; }
		public Enum FieldEnum { get; private set; }
		public string NewName { get; set; }

		public Field(string tableName, Enum fieldEnum)
		{
			TableName = tableName;
			FieldEnum = fieldEnum;
		}

		/// <summary>
		/// Same as DottedName but without the table prefix.
		/// </summary>
		public override string ToString()
		{
			if (string.IsNullOrEmpty(NewName))
				return FieldEnum.ToString();
			return string.Format("{0} as '{1}'", FieldEnum.ToString(), NewName);
		}

		public const string LT_Header = "_LTH";
		public const string LT_Header_Data = "_LTHD";

		/// <summary>
		/// "_LTHD" does not end with "_LTH", so a name matches at most one of the two suffixes.
		/// </summary>
		public static bool IsEitherLT_x(string name)
		{
			if (!name.EndsWith(LT_Header) && 
				!name.EndsWith(LT_Header_Data))
				return false;
			return true;
		}
		public static bool IsLT_Header(string name)
		{
			if (!name.EndsWith(LT_Header))
				return false;
			return true;
		}
		public static bool IsLT_Header_Data(string name)
		{
			if (!name.EndsWith(LT_Header_Data))
				return false;
			return true;
		}

		/// <summary>
		/// Inserts value just before the suffix, e.g. AddBefore_LTx("Col_LTH", "X") gives
		/// "ColX_LTH". A name with neither suffix is treated as _LTHD, and LastIndexOf then gives
		/// -1, so Substring throws ArgumentOutOfRangeException.
		/// </summary>
		public static string AddBefore_LTx(string name, string value)
		{
			string lt = IsLT_Header(name) ? LT_Header : LT_Header_Data;
			int pos = name.LastIndexOf(lt);
			return name.Substring(0, pos) + value + lt;
		}
	}

	// Enum attribute to give additional attribute data about the enum item
	public class FieldEnumAttribute : Attribute
	{
		public FieldType Type { get; private set; } 
		public FieldIndex Index { get; private set; } 
		public FieldNull FieldNull { get; private set; } 
		public int Size { get; private set; }

		/// <summary>
		/// Every public constructor chains here, so Size stays 10 unless the three-argument form
		/// sets it.
		/// </summary>
		private FieldEnumAttribute() 
		{
			Size = 10; //default size
		}
		public FieldEnumAttribute(FieldType type) : this() 
		{
			Type = type;
		}
		public FieldEnumAttribute(FieldType type, FieldIndex index) : this(type)
		{
			Index = index;
		}
		public FieldEnumAttribute(FieldType type, FieldIndex index, int size) : this(type, index)
		{
			Size = size;
		}

		/// <summary>
		/// fstring uses Size, so the default is VARCHAR(10); a type missing from the switch gives
		/// an empty string.
		/// </summary>
		public string GetFieldTypeStr()
		{
			string fieldTypename = "";
			switch (Type)
			{
				case FieldType.fblob: fieldTypename = "BLOB"; break;
				case FieldType.fbool: fieldTypename = "BOOL"; break;
				case FieldType.fdatetime: fieldTypename = "DATETIME DEFAULT '1000-01-01 00:00:00'"; break;
				case FieldType.fint32: fieldTypename = "INT"; break;
				case FieldType.fint64: fieldTypename = "BIGINT"; break;
				case FieldType.fintegerPrimaryKey: fieldTypename = "INTEGER PRIMARY KEY"; break;
				case FieldType.fstring: fieldTypename = string.Format("VARCHAR({0})", Size); break;
				case FieldType.ftimestamp: fieldTypename = "TIMESTAMP"; break;
			}
			return fieldTypename;
		}
	}

	public class FieldValue
	{
		/// <summary>
		/// The parameterless form is a String-typed value whose Value is null.
		/// </summary>
		public FieldValue() : this(ValueType.String, null) { }
		[Obsolete("Slow method - try to use constructors instead")]
		public static FieldValue ValueOf(Object obj)
		{
			if (obj == null)
				return new FieldValue();
			var type = obj.GetType();
			if (type.IsEnum || typeof(Int32).Equals(type))
				return new FieldValue((Int32)obj);
			
			if (typeof(Int64).Equals(type))
				return new FieldValue((Int64)obj);
			if (typeof(Boolean).Equals(type))
				return new FieldValue((Boolean)obj);
			if (typeof(DateTime).Equals(type))
				return new FieldValue((DateTime)obj);
			if (typeof(byte[]).Equals(type))
				return new FieldValue((byte[])obj);
			if (typeof(UInt32).Equals(type))
				return new FieldValue((Int32)(UInt32)obj);
			if (typeof(UInt64).Equals(type))
				return new FieldValue((Int64)(UInt64)obj);
			return new FieldValue(obj.ToString());
		}
		public enum ValueType { Bool, DateTime, Int32, Int64, String, Blob }
		public ValueType Type { get; private set; }
		public object Value { get; private set; }
		public string ParamName { get; internal set; }
		/// <summary>
		/// 4 for Int32, 8 for Int64, the array length for a blob, and -1 for every other type and
		/// for a null blob.
		/// </summary>
		public Int32 SizeBytes { get; private set; }

		public FieldValue(bool value) : this(ValueType.Bool, value) { }
		public FieldValue(DateTime value) : this(ValueType.DateTime, value) { }
		public FieldValue(Int32 value) : this(ValueType.Int32, value, 4) { }
		public FieldValue(Int64 value) : this(ValueType.Int64, value, 8) { }
		public FieldValue(String value) : this(ValueType.String, value) { }
		public FieldValue(byte[] value) : this(ValueType.Blob, value, value==null ? -1 : value.Length) { }

		private FieldValue(ValueType type, object value, Int32 size = -1)
		{
			Type = type;
			Value = value;
			SizeBytes = size;
		}
	}
}
