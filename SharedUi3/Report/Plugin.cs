using System.Collections.Generic;
using System.IO;
using System.Windows.Markup;
using System.Xaml;

using Alvovio.Diag.Framework;

namespace Alvovio.Diag.Ui.Net3.Report
{
    /// <summary>
    /// A report plugin file (*.rpt): a XAML document with a C# condition and the views written
    /// to the session database when the condition returns true.
    /// <code>
    /// &lt;Plugin&gt;
    ///   &lt;Plugin.Condition&gt;&lt;PluginCondition Code="..."/&gt;&lt;/Plugin.Condition&gt;
    ///   &lt;Plugin.Views&gt;&lt;ScGridView .../&gt;&lt;/Plugin.Views&gt;
    /// &lt;/Plugin&gt;
    /// </code>
    /// </summary>
    [ContentProperty("Views")]
    public class Plugin
    {
        public Plugin()
        {
            Condition = new PluginCondition();
            Views = new List<SdvView>();
        }

        /// <summary>
        /// The script that decides whether the views apply to this session
        /// </summary>
        public PluginCondition Condition { get; set; }

        /// <summary>
        /// Views added to the session database
        /// </summary>
        public List<SdvView> Views { get; set; }

        /// <summary>
        /// Loads a plugin file
        /// </summary>
        public static Plugin Read(string file)
        {
            using (Stream stream = File.OpenRead(file))
            {
                return (Plugin)XamlServices.Load(stream);
            }
        }
    }

    /// <summary>
    /// C# code run by ScriptSharp; it must return a bool.
    /// </summary>
    public class PluginCondition
    {
        public string Code { get; set; }
    }
}
