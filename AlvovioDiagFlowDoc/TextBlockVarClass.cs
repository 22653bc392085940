using System;
using System.Reflection;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Class that represents a TextBlock whose text is the value of 
    /// a property of the object named by the Source property.
    /// </summary>
    public class TextBlockVarClass : FTextBlock
    {
        #region Properties
        public string PropertyName { get; set; }
        public string Source { get; set; }
        #endregion
        public override string GetText(Db db)
        {
            try
            {
                var result = SdVarClass.Lookup(db, new ObjectName(Source), App.Current.ExecutionDir);
                // Properties are looked up on the runtime type of the result, not on a declared
                // type.
                var type = result.GetType();
                var prop = type.GetProperty(PropertyName);
                return prop.GetValue(result, null).ToString();
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
    }
}
