using System.IO;
using System.Xml.Serialization;
using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Tables
{
    /// <summary>
    /// A stored view. A view with no object (e.g. ScView) keeps only its viewer and source.
    /// </summary>
    public class SdView : TableRow<SdView, SdViewTbl>
    {
        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.RowId)]
        public long RowId { get; set; }

        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.DisplayedBy)]
        public string DisplayedBy { get; set; }

        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.XmlAssembly)]
        public string XmlAssembly { get; set; }

        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.XmlClass)]
        public string XmlClass { get; set; }

        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.XmlObject)]
        public string XmlObject { get; set; }

        [FieldProperty(typeof(SdViewTbl), SdViewTbl.Fields.Source)]
        public ObjectName Source { get; set; }

        /// <summary>
        /// Writes the view, its object serialized with the XmlSerializer of its own type, and
        /// returns the new row id.
        /// </summary>
        public static long Write(Db db, string xmlAssembly, object xmlObject, string displayedBy, ObjectName source)
        {
            SdView view = new SdView();
            view.DisplayedBy = displayedBy;
            view.XmlAssembly = xmlAssembly;
            view.Source = source;
            if (xmlObject != null)
            {
                view.XmlClass = xmlObject.GetType().FullName;
                using (StringWriter writer = new StringWriter())
                {
                    new XmlSerializer(xmlObject.GetType()).Serialize(writer, xmlObject);
                    view.XmlObject = writer.ToString();
                }
            }
            return view.Write(db);
        }
    }
}
