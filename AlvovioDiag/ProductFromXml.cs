using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag
{
    public class ProductFromXml : ParseXmlFile
    {
        // variables for runtime parsing
        private ProductWrite _Product;

        //---------------------------------------------------------
        // Parse - called by ProductWrite.InitProduct
        //---------------------------------------------------------
        public static void Parse(ProductWrite product)
        {
            foreach (string file in product.ProductFileXml)
            {
                // Each listed file is loaded from the product's ".Scripts" resources; a file that
                // yields no document is skipped silently.
                XmlDocument doc = SdResource.GetXmlDocument(product.Assembly, product.Source.NameSpace + ".Scripts", file);
                if (doc != null)
                {
                    // A fresh parser per file, so no state is carried from one file to the next.
                    ProductFromXml rf = new ProductFromXml();
                    rf.ReadFile(doc, product);
                }
            }
        }

        //---------------------------------------------------------
        // Constructor
        //---------------------------------------------------------
        public ProductFromXml() { }

        //---------------------------------------------------------
        // ReadFile - parse each top level node of the document
        //---------------------------------------------------------
        internal void ReadFile(XmlDocument doc, ProductWrite product)
        {
            _Product = product;

            // Only the root's children are dispatched here; deeper levels are reached when a
            // matching section calls ParseXmlNodes.
            for (XmlNode node = doc.DocumentElement.FirstChild; node != null; node = node.NextSibling)
                ParseXmlNode(node);
        }

        //---------------------------------------------------------
        // Product - Matches product based on short name and status
        //---------------------------------------------------------
        private void Product(XmlNode node)
        {
            // ShortName and Status are required; a missing attribute throws instead of skipping
            // the section.
            string shortName = node.Attributes.GetNamedItem("ShortName").Value;
            string status = node.Attributes.GetNamedItem("Status").Value;

            // Children are parsed only when both match, so a non-matching section hides every scan
            // inside it.
            if (shortName.Equals(_Product.ShortName) &&
                IsStatusEqual(status))
                ParseXmlNodes(node);
        }

        //---------------------------------------------------------
        // IsStatusEqual - ok if lex of any, *, or status is equal
        //---------------------------------------------------------
        private bool IsStatusEqual(string xmlNodeStatus)
        {
            // "any" and "*" match every status, case-insensitively.
            if (xmlNodeStatus.Equals("any", StringComparison.OrdinalIgnoreCase) ||
                xmlNodeStatus.Equals("*", StringComparison.OrdinalIgnoreCase))
                return (true);

            // Other values must be a name of the product's status, case included; the status
            // names that share a value (Installed, Present, Found, ...) all match it.
            SdProdTbl.ProductStatus nodeStatus;
            return Enum.TryParse(xmlNodeStatus, out nodeStatus) && nodeStatus == _Product.Status;
        }

        //---------------------------------------------------------
        // Version - Matches product based on version
        //---------------------------------------------------------
        private void Version(XmlNode node)
        {
            string version = node.Attributes.GetNamedItem("Version").Value;

            if (IsVersionEqual(version))
                ParseXmlNodes(node);
        }

        //---------------------------------------------------------
        // IsVersionEqual - Used by Version
        // Supports any version or wild card version
        //---------------------------------------------------------
        private bool IsVersionEqual(string nodeVersion)
        {
            if (!string.IsNullOrEmpty(nodeVersion) &&
                nodeVersion.Equals("any", StringComparison.OrdinalIgnoreCase) ||
                nodeVersion.Equals("*", StringComparison.OrdinalIgnoreCase))
                return (true);

            // blank or missing strings are bad
            if (string.IsNullOrEmpty(_Product.Version) ||
                string.IsNullOrEmpty(nodeVersion))
                return (false);

            bool isEqual = true;

            //--  12.3.50+
            if (nodeVersion.Contains("+"))
            {
                // "+" marks an open-ended version; for example "12.3.*+" becomes "12.3.0" before
                // comparing.
                string verXml = nodeVersion.Replace("+", "");
                verXml = verXml.Replace("*", "0");          // "clean" version of 12.3.50+

                SdVersion sdVersionFound = new SdVersion(SdVersion.Type.ProductVersion, _Product.Version);  // 11.2.2

                SdVersion.Result result = sdVersionFound.CompareTo(verXml);                                 // compare 11.2.2 sdVersionFound : 12.2.50 verXml
                // The section is rejected only when the comparison reports Less; Equal or Greater
                // still match.
                if (result == SdVersion.Result.Less)
                    isEqual = false;
            }
            else    // 12.2.* or 12.2.0
            {
                // split and empty entry when trailing dots
                string[] versions = _Product.Version.Split('.');
                // Dotted match: the node pieces are checked left to right against the product's
                // pieces.
                string[] xmlVersions = nodeVersion.Split('.');

                // test each piece of the version
                int n = 0;
                foreach (string xmlVer in xmlVersions)
                {
                    if (xmlVer.Equals("*"))
                        break;

                    if (n < versions.Length)
                    {
                        if (versions[n].Equals(xmlVer))
                        {
                            ++n;
                            continue;
                        }
                        else
                        {
                            // neither is "*" and they are not equal
                            isEqual = false;
                            break;
                        }
                    }
                    else
                    {
                        isEqual = false;
                        break;
                    }
                }
            }


            return (isEqual);
        }

        //---------------------------------------------------------
        // Scan - Parse the product node until a scan is found
        // or keep parsing
        //---------------------------------------------------------
        private void Scan(XmlNode node)
        {
            ParseXmlNodes(node);
        }

        //---------------------------------------------------------
        // ScriptFile - process a script file element
        //---------------------------------------------------------
        private void ScriptFile(XmlNode node)
        {
            // The scan's Title and Category are read from the enclosing Scan element.
            XmlNode parentNode = node.ParentNode;

            // get scan
            string title = parentNode.Attributes.GetNamedItem("Title").Value;
            // Scans are merged by Title, so files from several matching sections or files join one
            // scan; only the first occurrence sets Category.
            ProductScan scan = _Product.FindScan(title);
            if (scan == null)
            {
                scan = new ProductScan();
                scan.Title = title;
                scan.Category = SdConvert.GetEnumItem<SdProdScanTbl.CategoryType>(parentNode.Attributes.GetNamedItem("Category").Value);
                scan.Status = SdProdScanTbl.StatusType.ReadyToRun;
                _Product.ScanList.Add(scan);
            }

            // get file
            string resourceFile = node.Attributes.GetNamedItem("ResourceFile").Value;
            string resourceName = node.Attributes.GetNamedItem("ResourceName").Value;
            // A Level that is not an integer throws a FormatException.
            int level = Convert.ToInt32(node.Attributes.GetNamedItem("Level").Value);
            XmlNode n = node.Attributes.GetNamedItem("Description");
            string description = (n == null) ? "" : n.Value;
            n = node.Attributes.GetNamedItem("ProgressWeight");
            double weight = 1.0;
            // TryParse writes 0 on failure, so the default has to be restored; a missing or bad
            // ProgressWeight gives 1.0.
            if (n != null && !double.TryParse(n.Value, out weight))
                weight = 1.0;

            scan.ScriptFileList.Add(new ScriptFile(resourceFile, resourceName, level, description, weight));
        }
    }
}
