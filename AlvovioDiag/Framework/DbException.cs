using System;
using System.Data.Common;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// An exception class to specifically handle Databse related exceptions
    /// </summary>
    public class DbException : System.Data.Common.DbException
    {
        /// <summary>
        /// Used to state whether throw on an exception or not
        /// </summary>
        public enum Throw
        {
            /// <summary>
            /// Don't throw an exception
            /// </summary>
            No = 0,
            /// <summary>
            /// Throw an exception
            /// </summary>
            Yes = 1,
            Always = Yes,
            Default = Yes,
            /// <summary>
            /// Same as No: an insert that repeats a unique key, like any other failure, is not
            /// raised.
            /// </summary>
            SuppressDuplicateKeyError = No,
            OnError = Yes,
            OnErrorOrNoRows = Yes,
            ExceptionAndStop = Yes,
            OneExceptionStopFurther = Yes,
            eYes = Yes,
            All = Yes,
            Exception = Yes,
            DbException = Yes
        }

        /// <summary>
        /// Derives from System.Data.Common.DbException, so a catch of the base type also takes it.
        /// Inside this namespace, the short name DbException means this class.
        /// </summary>
        public DbException()
        {
        }

        public DbException(string message)
            : base(message)
        {
        }

        public DbException(string message, Exception ex)
            : base(message, ex)
        {
        }

        public DbException(string message, int errorCode)
            : base(message, errorCode)
        {
        }
    }
}
