using System;
using System.Reflection;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Class that represents an Inline Text that will be replaced with the value of 
    /// a property of the object named by the Source property.
    /// </summary>
    public class InlineVarClass : FInline
    {
        #region Properties
        public string PropertyName { get; set; }
        public string Source { get; set; }
        #endregion
        #region Run Overrides
        public override string GetText(Db db)
        {
            try
            {
                var result = SdVarClass.Lookup(db, new ObjectName(Source), App.Current.ExecutionDir);
                var type = result.GetType();
                var prop = type.GetProperty(PropertyName);
                return prop.GetValue(result, null).ToString();
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
        #endregion
    }
}
