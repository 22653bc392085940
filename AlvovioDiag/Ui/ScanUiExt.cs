/*
 * Abstract base for a product's scan UI extension. Load creates a subclass from a dll in the app's
 * execution directory, gives it its ProductWrite and UiProductScans data, then calls CreateUi.
 * ShortName, DisplayName and Status all read through ProductWrite, so ProductWrite must be set
 * before they are used. CreateUiViewModel builds the view model type named by DebugUiExt, and each
 * view model assigned adds its Control to UiUserControlList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.Win;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Ui
{
    public abstract class ScanUiExt
    {
        private ViewModel _UiViewModel;

        public virtual string ShortName
        {
            get {
                return ProductWrite.ShortName;
            }
        }

        public virtual string DisplayName
        {
            get {
                return ProductWrite.Name;
            }
        }

        public virtual SdProdTbl.ProductStatus Status
        {
            get {
                return ProductWrite.Status;
            }     
        }

        /// <summary>
        /// UI info.
        /// </summary>
        public UiProductScans UiProductScan { get; set; }

        /// <summary>
        /// Knowledge Engine information.
        /// </summary>
        public ProductWrite ProductWrite { get; set; }

        /// <summary>
        /// Each assignment appends value.Control, so setting the model twice lists two controls. A
        /// null value is stored and then throws on value.Control.
        /// </summary>
        public ViewModel UiViewModel { 
            get {
                return _UiViewModel;
            }
            set {
                _UiViewModel = value;
                UiUserControlList.Add(value.Control);
            }
        }
       
        public List<object> UiUserControlList { get; private set; } 

        public WizPageViewModel WizPageVM { get; set; }

        public DebugUiExt DebugUiExt { get; set; }

        public ScanUiExt()
        {
            UiUserControlList = new List<Object>();
        }

        /// <summary>
        /// Create the UI and connect it to the knowledge engine.
        /// </summary>
        public abstract void CreateUi();

        public virtual bool EnableScans(Framework.Db db)
        {
            return true;
        }

        public abstract void UiSettingsSave();

        public abstract void UiSettingsRestore();

        public abstract void UiSettingsClear();

        public abstract void SetTranslation(string iso, DbLang dbLang); 

        public void CreateUiViewModel()
        {
            // Requires DebugUiExt and its UiViewModelType to be set, and the type needs a public
            // parameterless constructor. A type that is not a ViewModel becomes null here and
            // throws in the setter. UiSettingsRestore runs only after the new model is assigned.
            UiViewModel = Activator.CreateInstance(DebugUiExt.UiViewModelType) as ViewModel;
            UiSettingsRestore();
        }

        /// <summary>
        /// Any exception is swallowed and Load simply returns. Examples are a missing dll, a class
        /// name that GetType cannot find (giving a null type), or a type that is not a ScanUiExt.
        /// ProductWrite and UiProductScan are set before CreateUi runs, and Load keeps no reference
        /// to the instance.
        /// </summary>
        public static void Load(string dll, string fullClassName, ProductWrite productWrite, UiProductScans uiProductScan)
        {
            try {
                Assembly ass = Assembly.LoadFile(Path.Combine(App.Current.ExecutionDir, dll));
                var type = ass.GetType(fullClassName);
                ScanUiExt uiExt = Activator.CreateInstance(type) as ScanUiExt;
                uiExt.ProductWrite = productWrite;
                uiExt.UiProductScan = uiProductScan;
                uiExt.CreateUi();
            } 
            catch (Exception) {} 
        }
    }
}
