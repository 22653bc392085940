using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;
using System.Windows.Documents;
using System.Xml;

namespace Alvovio.Diag.Framework
{
    /// <summary>
    /// Base for generated reports: loads a XAML template, lets a derived class fill it, and saves
    /// the result as XAML.
    /// </summary>
    public abstract class FlowDoc3
    {
        public const string OsSummary = "OsSummary";
        Tables.FlowDoc _FlowDocDb;
        public FlowDocument FlowDocument { get; private set; }
        public Db Db { get; set; }

        public abstract void CreateDoc();

        protected FlowDoc3()
        { }

        /// <summary>
        /// Derived types are created through the parameterless constructor in CreateClass; this
        /// overload only stores the row.
        /// </summary>
        public FlowDoc3(Tables.FlowDoc flowDocDb)
        {
            _FlowDocDb = flowDocDb;
        }

        /// <summary>
        /// Does the work to create the FlowDocument and all blocks. After it is created it saves
        /// it.
        /// </summary>
        /// <param name="db">@Db</param>
        /// <param name="flowDoc">@FlowDoc</param>
        public void Create(Db db, Tables.FlowDoc flowDoc)
        {
            // Db must be set before CreateDoc, because derived classes query through it.
            Db = db;
            _FlowDocDb = flowDoc;
            // Must run before CreateDoc so that FlowDocument holds the parsed template when the
            // derived class adds blocks.
            CreateFlowDoc();   // Create and setup template was read in.

            // Create the documents in the derived classes.
            CreateDoc();

            try
            {   // Save it to SDB
                // A failed save is dropped, so the row keeps its old content and the next
                // UpdateEmptyDocs picks it up again.
                _FlowDocDb.Update(Db, XamlWriter.Save(FlowDocument));
            }
            catch (Exception)
            {
            }
        }

        void CreateFlowDoc()
        {
            // Throws if the stored template is not a FlowDocument; unlike the save step, this is
            // not caught.
            XmlReader xmlreader = XmlReader.Create(new StringReader(_FlowDocDb.Xaml));
            object objectfromxamlstring = XamlReader.Load(xmlreader);
            FlowDocument = (FlowDocument)objectfromxamlstring;
        }

        /// <summary>
        /// Convert the string containing Xaml into a FlowDocument.
        /// </summary>
        /// <param name="value"></param>
        /// <returns>FlowDocument</returns>
        public static FlowDocument Convert(object value)
        {
            // Null input and any parse error both give null, so callers must check for null.
            if (value != null)
            {
                try
                {
                    // Write the value's text into the stream and rewind it so XamlReader reads
                    // from the start.
                    var stream = new MemoryStream();
                    var writer = new StreamWriter(stream);
                    writer.Write(value);
                    writer.Flush();
                    stream.Position = 0;
                    return (FlowDocument)XamlReader.Load(stream);
                }
                catch (Exception)
                {                   
                }
            }
            return null;
        }

        /// <summary>
        /// Updates the FlowDoc table (SD_DB) with FlowDocuments which are empty.
        /// </summary>
        /// <param name="db"></param>
        public static void UpdateEmptyDocs( Db db )
        {
            SqlWhere where = new SqlWhere();
            where.And(Tables.SdFlowDocTbl.FlowDoc, SqlWhere.Operator.IsNullOrEmpty, string.Empty );
            where.AndNot(Tables.SdFlowDocTbl.CreateClass, SqlWhere.Operator.IsNullOrEmpty, string.Empty);
            // Only rows whose saved document is null or empty are built, so running this twice
            // does not rebuild a finished report. A row that names no class is not built: it is
            // shown from its template (FlowDoc.Doc).
            var flowDocs = Tables.FlowDoc.LookupList(db, where) as List<Tables.FlowDoc>; 

            foreach(Tables.FlowDoc flowDoc in flowDocs )
            {
                // An unknown class name gives a null type and a failure here, which stops the rest
                // of the loop.
                var flowDoc3 = CreateClass(flowDoc.CreateClass);
                flowDoc3.Create(db, flowDoc);
            }
        }

        /// <summary>
        /// Updates the specific FlowDoc
        /// </summary>
        /// <param name="db"></param>
        /// <param name="rowId"></param>
        public static void UpdateEmptyDoc(Db db, long rowId)
        {
            var flowDoc = Tables.FlowDoc.Lookup(db, rowId);
            UpdateEmptyDoc(db, flowDoc);
        }

        public static void UpdateEmptyDoc(Db db, string name)
        {
            var flowDoc = Tables.FlowDoc.Lookup(db, name);
            UpdateEmptyDoc(db, flowDoc);
        }

        /// <summary>
        /// A missing row, found by id or by name, is skipped without error.
        /// </summary>
        static void UpdateEmptyDoc( Db db, Tables.FlowDoc flowDoc )
        {
            if (flowDoc != null)
            {
                var flowDoc3 = CreateClass(flowDoc.CreateClass);
                flowDoc3.Create(db, flowDoc);
            }
        }

        static FlowDoc3 CreateClass(string className)
        {
            // The class name is resolved only inside this namespace, so the stored value must be
            // the short type name, e.g. "NicDoc".
            var type = Type.GetType("Alvovio.Diag.Framework." + className);
            return Activator.CreateInstance(type) as FlowDoc3;
        }

        /// <summary>
        /// Creates a Summary flowDocument from the List of FlowDocuments where each doc was contained 
        /// in a double wrapped FlowDocument or FlowDocument
        /// </summary>
        /// <param name="flowDocList"></param>
        /// <returns>FlowDocument</returns>
        public static FlowDocument CreateSummary(Db db, List<Tables.FlowDoc> flowDocList)
        {
            // Starts from the embedded SummaryDoc.xaml template; returns null if it cannot be
            // read.
            FlowDocument summaryDoc = null;
            // read in template
            try
            {
                XmlReader xmlreader = XmlReader.Create(new StringReader( 
                    SdResource.GetString(System.Reflection.Assembly.GetExecutingAssembly(),
                    "Alvovio.Diag.Framework.Docs.SummaryDoc.xaml")) );
                summaryDoc = (FlowDocument)XamlReader.Load(xmlreader);
            }
            catch( Exception ex )
            {
                return null;
            }
            
            // Documents are appended in list order, and each source adds its top-level blocks.
            foreach (Tables.FlowDoc flowDoc in flowDocList)
            {
                AddToSummaryDoc(summaryDoc, flowDoc);
            }

            return summaryDoc;
        }

        /// <summary>
        /// Adds to doc an OsSummary flowDocument
        /// </summary>
        /// <param name="summaryDoc"></param>
        /// <param name="sourceDoc"></param>
        static void AddToSummaryDoc(FlowDocument summaryDoc, Tables.FlowDoc sourceDoc)
        {
            try
            {
               // get OsSummary e.g. NIC  .Section. LogicalDriveDoc
               // We want the .Blocks.
                var sourceFlowDoc = Convert(sourceDoc.Doc);
                // Blocks are copied into a list first, because moving a block removes it from the
                // source collection and would change it during the loop.
                var blocks = new List<System.Windows.Documents.Block>(sourceFlowDoc.Blocks);
                // If a source cannot be parsed, Convert gives null, the next line throws, and the
                // catch skips that document only.
                summaryDoc.Blocks.AddRange(blocks);
            }
            catch (Exception)
            {

            }
        }
    }
}
