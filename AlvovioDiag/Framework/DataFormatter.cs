/*
 * Abstract script command base that carries a settable ForName string.
 */
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public abstract class DataFormatter : ScriptCmd
    {
        public string ForName { get; set; }
        
        protected DataFormatter() : base()
        {
        }
    }
}
