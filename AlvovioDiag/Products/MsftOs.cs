/*
 * Registers the operating system as a plugin product with fixed identity values. When FindProduct
 * runs, it marks the product installed with a fixed version string and writes a summary flow
 * document, built from an embedded XAML resource, into Db. Setters on the identity properties
 * discard any value assigned to them, so the name, short name, type and hidden display flag stay
 * constant. Init ignores the source it receives and only calls InitProduct.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Products
{
    public class MsftOs : ProductWrite, IPlugin
    {
        /// <summary>
        /// The new modifier hides the base constants of the same name, so code reading
        /// MsftOs.ProductName gets these values and not the base class ones.
        /// </summary>
        new public const string ProductName = "MsftOs_LT";
        new public const string ProductShortName = "MsftOs";

        #region Properties
        public override string Name
        {
            get
            {
                return ProductName;
            }
            // Assignments are accepted but dropped, so the getter's constant is always what
            // callers see.
            set
            {
                return;
            }
        }

        public override string ShortName
        {
            get
            {
                return MsftOs.ProductShortName;
            }
            set
            {
                return;
            }
        }
        public override SdProdTbl.ProductType Type
        {
            get
            {
                return SdProdTbl.ProductType.OperatingSystem;
            }
            set
            {
                return;
            }
        }

        public override bool IsDisplayed
        {
            get
            {
                // False keeps this product out of displayed product lists while its reports and
                // flow document still run.
                return false;
            }
            set
            {
                return;
            }
        }

        public override List<string> ProductFileXml
        {
            get
            {
                // A fresh single-item list is built on each get, so a caller that changes it does
                // not affect later reads.
                List<string> xmlList = new List<string> { "MsftOs.xml" };
                return xmlList;
            }
        }
        #endregion

        #region IPlugin Members
        override public Assembly Assembly
        {
            get
            {
                return Assembly.GetExecutingAssembly();
            }
        }

        override public ObjectName Source
        {
            get
            {
                // Each read builds a new ObjectName from this instance, and the setter discards
                // assigned values.
                return new ObjectName(this);
            }
            set
            {
                return;
            }
        }

        public void Init(ObjectName source)
        {
            InitProduct();
        }
        #endregion

        #region ProductWrite member
        public override void FindProduct()
        {
            // produce flow doc
            SetStatus();            
            // SetStatus runs before the flow document is written, so the document is written after
            // Status and Version are set. NicDoc adds the IP configuration to the summary when
            // FlowDoc3.UpdateEmptyDocs builds it.
            new FlowDoc("OsSummary", SdResource.GetString(Assembly.GetExecutingAssembly(), "Alvovio.Diag.Products.Scripts.INFO_MsftOS.xaml"), new ObjectName(), MsftOs.ProductShortName) { CreateClass = "NicDoc" }.Write(Db);
        }
        #endregion

        private void SetStatus()
        {
            Status = SdProdTbl.ProductStatus.Installed;
            // Status and Version are fixed here rather than read from the system.
            Version = "10.1";
        }
    }
}
