/*
 * Represents a named script item that is registered in the script root's item dictionary. Register
 * adds the item under its Name. The overload that takes a status logs a duplicate name to the
 * command's database and returns Error instead of throwing. SetIsDcAutoErrorTrue marks both the
 * item and the root, after which Script skips formatters and each reporter's Init calls
 * AddNoDataTest on every marked item.
 */
using System;
using Alvovio.Diag;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class ScriptItem
    {
        public string Name { get; set; }

        /// <summary>
        /// AutoError defaults to ErrorNotPresent, the zero value. Aliases share values, so Fail and
        /// ErrorIfTrue, for example, compare equal, and ToString may give either name.
        /// </summary>
        public enum ErrorHandling { ErrorNotPresent, ErrorAccessing, Code,
            // Names the collectors use: a missing item, an item that cannot be read, and modes
            // that leave errors to the reporter's code.
            NotPresent = ErrorNotPresent, ErrorIfFalse = ErrorNotPresent, No = ErrorNotPresent,
            Fail = ErrorAccessing, ErrorIfTrue = ErrorAccessing,
            Silent = Code, Ignore = Code, ErrorIfError = Code }
        public ErrorHandling AutoError { get; set; }


        // DataConnect attributes
        #region Data Connect
        internal bool IsDcAutoError { get; private set; }
        public string DcErrorMesg { get; private set; }
        public string DcErrorTitle { get; private set; }

        private object Item { get; set; }

        public ScriptItem()
        {
            Item = null;
            IsDcAutoError = false;
        }

        public ScriptItem(string name) : this()
        {
            Name = name;
        }

        

        #endregion //dataconnect

        public virtual void LookupFromResources(ScriptCmd scriptCmd)
        {
        }

        public void SetIsDcAutoErrorTrue(Statement statement, string errorTitle, string errMesg = "")
        {
            IsDcAutoError = true;

            statement.GetScriptRoot().IsDcAutoError = true;

            DcErrorTitle = errorTitle;
            DcErrorMesg = errMesg;
        }

        /// <summary>
        /// An item with a null or empty Name is not registered. A repeated Name makes the
        /// dictionary throw ArgumentException, which is passed on to the caller.
        /// </summary>
        public void Register(Statement statement)
        {
            if (!string.IsNullOrEmpty(Name))
            {
                try
                {
                    statement.GetScriptRoot().GetScriptItemList().Add(Name, this);
                }
                catch (System.ArgumentException ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Returns inStatus unchanged on success, so callers can pass their current status through
        /// this call.
        /// </summary>
        public SdCmdTbl.Status Register(ScriptCmd scriptCmd, ObjectName source, SdCmdTbl.Status inStatus)
        {
            try
            {
                Register(scriptCmd);
            }
            catch
            {
                new SdCmdLog(source, SdCmdLogTbl.EntryType.Error, "Duplicate StatementItem Name: " + Name).Write(scriptCmd.Db);
                return SdCmdTbl.Status.Error;
            }

            return inStatus;
        }

        public virtual void AddNoDataTest(Reporter dataReporter) 
        {
            // put a nice message here saying there is no testResult for item
        }
    }
}
