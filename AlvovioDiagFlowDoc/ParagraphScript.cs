/*
 * Compiles the script and invokes its IScriptSharpRun entry with the paragraph as the only
 * argument. Any compile or run exception is caught and dropped.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework
{
    public class ParagraphScript : ScriptSharpEx
    {
        public void Run( System.Windows.Documents.Paragraph paragraph )
        {
            try
            {
                object[] parms = {paragraph};
                Compile().Invoke(IScriptSharpRun, parms);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
