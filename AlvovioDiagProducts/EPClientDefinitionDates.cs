/*
 * Holds a list of DefinitionDate entries, which the constructor starts empty, in a DbVarClass
 * subclass whose Dll property returns EPClient.dll.
 */
using System.Collections.Generic;
using Alvovio.Diag.Tables;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Products
{
    public class EPClientDefinitionDates : DbVarClass<EPClientDefinitionDates>
    {
        protected override string Dll
        {
            get { return "EPClient.dll"; }
        }

        public List<DefinitionDate> DefinitionDatesList { get; set; }

        public EPClientDefinitionDates()
            :
            base()
        {
            DefinitionDatesList = new List<DefinitionDate>();
        }
    }
}
