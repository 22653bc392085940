namespace Alvovio.Diag.Framework {

    /// <summary>SQL Functions such as UPPER and LOWER.
    /// </summary>
    public class SqlFunction {
        /// <summary>
        /// The function name
        /// </summary>
        public enum Function {
            /// <summary>Apply function UPPER</summary>
            Upper,
            /// <summary>Apply function LOWER</summary>
            Lower
        };

        /// <summary>Converts a field and function name to a database field with function, such as Lower, Upper.</summary>
        /// <param name="fieldName">Database <see cref="Field"/>.</param>
        /// <param name="function"><see cref="Function"/> to apply.</param>
        public static string ToString(Field fieldName, SqlFunction.Function function) {
            // Builds a throwaway instance just to render the expression text.
            SqlFunction newSqlFunction = new SqlFunction(fieldName, function);
            return newSqlFunction.ToString();
        }

        /// <summary>Initializes a new instance of the <see cref="SqlFunction"/> class.</summary>
        /// <param name="fieldName">Database <see cref="Field"/>.</param>
        /// <param name="function"><see cref="Function"/> to apply.</param>
        public SqlFunction(Field fieldName, SqlFunction.Function function) {
            _FieldName = fieldName;
            _Function = function;
        }

        /// <summary>Converts this object to a string.</summary>
        /// <returns>as as string.</returns>
        public override string ToString() {
            switch (_Function) {
                case Function.Lower:
                    // The field's DottedName is inserted as is, without quoting.
                    return "LOWER(" + _FieldName.DottedName + ")";
                case Function.Upper:
                    return "UPPER(" + _FieldName.DottedName + ")";
                default:
                    // A Function value outside the enum, for example a cast integer, yields an
                    // empty string rather than an exception.
                    return string.Empty;
            }
        }

        private Field _FieldName;

        private Function _Function;
    }
}
