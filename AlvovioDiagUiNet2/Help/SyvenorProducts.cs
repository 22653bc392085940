using System.Collections.Generic;

using Alvovio.Diag.Ui;

namespace Alvovio.Help
{
    /// <summary>
    /// The debug logging settings of one product, changed in memory and then committed.
    /// </summary>
    public interface IProductDebugSettings
    {
        void DisableDebug();

        void EnableDefaultDebug();

        /// <summary>
        /// Applies the settings to the product. With allowReboot a setting that needs a reboot
        /// asks for one when the tool ends.
        /// </summary>
        void Commit(bool allowReboot);
    }

    /// <summary>
    /// A product plugin as the debug command sees it.
    /// </summary>
    public interface IProductPlugin
    {
        string ShortName { get; }

        bool HasDebugLogging { get; }

        /// <summary>
        /// The product's debug settings as they are now; null when it has none.
        /// </summary>
        IProductDebugSettings CurrentDebugSettings { get; }
    }

    /// <summary>
    /// The Alvovio product plugins loaded in this run, by short name. They are the product UI
    /// extensions (ScanUiExt) the loaded products give the UI when asked (AppUi.DisplayUiExt);
    /// those with debug settings (DebugUiExt) have debug logging.
    /// </summary>
    public class SyvenorProducts
    {
        static readonly SyvenorProducts _Instance = new SyvenorProducts();

        Dictionary<string, IProductPlugin> _Plugins;

        SyvenorProducts()
        {
        }

        public static SyvenorProducts Current
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Read once the plugins are loaded; the first read asks the loaded products for their UI
        /// extensions.
        /// </summary>
        public Dictionary<string, IProductPlugin> Plugins
        {
            get
            {
                if (_Plugins == null)
                {
                    _Plugins = Collect();
                }
                return _Plugins;
            }
        }

        static Dictionary<string, IProductPlugin> Collect()
        {
            Dictionary<string, IProductPlugin> plugins = new Dictionary<string, IProductPlugin>();
            if (AppUi.Current == null)
            {
                return plugins;
            }

            AppUi.Current.OnDisplayUiExt(AppUi.DotNet.ProductsOnThread, new UiProductScans());
            foreach (ScanUiExt scanUiExt in AppUi.Current.ScanUiExtList)
            {
                ScanUiExtPlugin plugin = new ScanUiExtPlugin(scanUiExt);
                if (!string.IsNullOrEmpty(plugin.ShortName) && !plugins.ContainsKey(plugin.ShortName))
                {
                    plugins.Add(plugin.ShortName, plugin);
                }
            }
            return plugins;
        }

        /// <summary>
        /// A product UI extension as a product plugin.
        /// </summary>
        class ScanUiExtPlugin : IProductPlugin
        {
            readonly ScanUiExt _ScanUiExt;

            internal ScanUiExtPlugin(ScanUiExt scanUiExt)
            {
                _ScanUiExt = scanUiExt;
            }

            public string ShortName
            {
                get { return _ScanUiExt.ProductWrite != null ? _ScanUiExt.ShortName : null; }
            }

            public bool HasDebugLogging
            {
                get { return _ScanUiExt.DebugUiExt != null; }
            }

            public IProductDebugSettings CurrentDebugSettings
            {
                get { return HasDebugLogging ? new DebugSettings(_ScanUiExt.DebugUiExt) : null; }
            }
        }

        /// <summary>
        /// The debug state is chosen first and applied by Commit.
        /// </summary>
        class DebugSettings : IProductDebugSettings
        {
            readonly DebugUiExt _DebugUiExt;

            internal DebugSettings(DebugUiExt debugUiExt)
            {
                _DebugUiExt = debugUiExt;
            }

            public void DisableDebug()
            {
                _DebugUiExt.DebugState = SimpleDebug.StateType.Disabled;
            }

            public void EnableDefaultDebug()
            {
                _DebugUiExt.DebugState = SimpleDebug.StateType.Enabled;
            }

            public void Commit(bool allowReboot)
            {
                if (_DebugUiExt.DebugState == SimpleDebug.StateType.Disabled)
                {
                    _DebugUiExt.DisableDebug();
                    return;
                }

                _DebugUiExt.EnableDebug();
                if (allowReboot && _DebugUiExt.IsAnyDebugEnabledWithReboot)
                {
                    AppUi.Current.EnableReboot(AppUi.RebootType.DEBUG, false);
                }
            }
        }
    }
}
