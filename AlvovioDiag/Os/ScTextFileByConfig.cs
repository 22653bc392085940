using Alvovio.Diag.Framework;
using System;
using System.Windows.Markup;


namespace Alvovio.Diag.Os
{    
    [ContentProperty("ConfigFile")]
    public class ScTextFileByConfig : ScTextFile
    {
        public string PropertyName { protected get; set; }
        public ScTextFile ConfigFile { protected get; set; }

        /// <summary>
        /// Fills %PropertyName% in File from a property in a separately collected config file, then
        /// treats the result as a literal path.
        /// </summary>
        protected override void GetPathFromConfig(FileInfoCollector collector)
        {
            //Get property value from a config file
            //ConfigFile is of ScTextFile type, having a config file I.E, configdescriptor.xml.            
            try
            {
                // A failed config collection is ignored; the lookup then uses whatever FileId the
                // config item holds.
                this.ConfigFile.Collect(collector, (Collector)this.SCmd);
            }
            catch (Exception ex)
            {
                //do nothing;
            }
           
            string propertyValue = ConfigFileInfo.LookupProperty(this.SCmd.Db, ConfigFile.FileId, PropertyName);

            // Runs on every Collect call, so a second run finds no placeholder left to replace.
            File = File.Replace("%PropertyName%", propertyValue);
            ExpandBy = Alvovio.Diag.Tables.Expand.By.Literal;
        }
    }    
}
