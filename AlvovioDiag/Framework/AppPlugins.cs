/*
 * Reads plugins.xml from the application's execution directory, groups the listed plugin files
 * into levels, and loads them level by level while reporting progress. Load parses the document's
 * top-level nodes. Plugins starts a fresh _PluginList for a level and keeps it in
 * _PluginListLevels only if Plugin added names to it. Progress goes out through NewMessage: one
 * Total first, then one Loaded per plugin and a final Loaded. Each nested Ping class sends its
 * telemetry ping as soon as it is constructed.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace Alvovio.Diag.Framework
{
    #region AppPlugins
    /// <summary>
    /// Loads the plugins listed in plugins.xml
    /// </summary>
    public class AppPlugins : ParseXmlFile
    {

        #region Delegates

        /// <summary>
        /// Callback to handle a new message
        /// </summary>
        /// <param name="type"></param>
        /// <param name="count"></param>
        public delegate void MessageEventHandler(MessageType type, int count);

        #endregion

        #region Event
        /// <summary>
        /// Event to receive plugin loading progress messages
        /// </summary>
        public event MessageEventHandler NewMessage;

        #endregion
       
        #region Constants

        public enum MessageType
        {
            Total,
            Loaded,
            /// <summary>
            /// Summary is an alias with the same value as Total, so handlers receive the two as one
            /// value.
            /// </summary>
            Summary = Total
        }

        #endregion Constants

        #region Member Variables
        App _App;
        /// <summary>
        /// This is the level currently being filled. Plugins replaces it with a new list before
        /// parsing each level node, so levels never share a list.
        /// </summary>
        private List<string> _PluginList = new List<string>();
        /// <summary>
        /// Levels are kept in document order. Each inner list holds plugin paths relative to the
        /// execution directory and is never empty.
        /// </summary>
        private List<List<string>> _PluginListLevels = new List<List<string>>();
        int _LoadCount = 0;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="app"></param>
         public AppPlugins(App app)
        {
             _App = app;
        }

        #endregion

        #region Methods

        #region Public

        /// <summary>
        /// Loads the plugins
        /// </summary>
        public void Load(bool isRunningBackground)
        {
            XmlDocument doc = new XmlDocument();
            ObjectName source = new ObjectName();

            using (Db db = App.Current.Sdb.OpenDb(source))
            {

                DbLog.Entry(db, DbLog.EntryType.Info, source, "Loading plugins");

                // Any failure reading or parsing plugins.xml is logged and stops the load; the
                // closing Info entry is written either way.
                try
                {
                    doc.Load(Path.Combine(_App.ExecutionDir, "plugins.xml"));

                    for (XmlNode node = doc.DocumentElement.FirstChild; node != null; node = node.NextSibling)
                    {
                        ParseXmlNode(node);
                    }

                    // The Total sent is the plugin count plus one because a final Loaded step
                    // follows all plugins. Example: levels of 3 and 2 plugins give Total 6, then
                    // Loaded 1 through 5 during loading, then Loaded 6.
                    int count = 0;
                    foreach (List<string> pluginList in _PluginListLevels)
                    {
                        count += pluginList.Count;
                    }
                    OnNewMessage(MessageType.Total, count + 1);
                    _LoadCount = 0;

                    // Levels load strictly in order, so every plugin in an earlier level is
                    // attempted before any in a later one.
                    foreach (List<string> pluginList in _PluginListLevels)
                    {
                        LoadPlugins(pluginList, db);
                    }

                    _LoadCount++;
                    OnNewMessage(MessageType.Loaded, _LoadCount);

                }
                catch (Exception ex)
                {
                    DbLog.Entry(db, DbLog.EntryType.Error, source, ex.ToString());
                }

                DbLog.Entry(db, DbLog.EntryType.Info, source, "Loading plugins Done");

            }

          }

        #endregion



        void Plugins(XmlNode node)
        {
            // Each level gets its own list.
            _PluginList = new List<string>();
            ParseXmlNodes(node);
            if ( _PluginList.Count > 0)
            {
                _PluginListLevels.Add(_PluginList);
            }
        }

        void Plugin(XmlNode node)
        {
            _PluginList.Add(NodeValue(node));
        }

        /// <summary>
        /// Loads each plugin of one level in list order. A failure in one plugin is logged and the
        /// next one still loads.
        /// </summary>
        void LoadPlugins(List<string> level, Db db)
        {
            ObjectName source = new ObjectName(this);

            foreach (string plugin in level)
            {
                // Progress counts the attempt before loading, so failed plugins still advance the
                // count.
                _LoadCount++;
                OnNewMessage(MessageType.Loaded, _LoadCount);

                string item = Path.Combine(_App.ExecutionDir, plugin);
                Plugin<IPlugin> p = new Plugin<IPlugin>();
                DbLog.Entry(db, DbLog.EntryType.Info, source, plugin);
                try
                {
                    p.Load(item, "Init");
                }
                catch (Exception ex)
                {
                    DbLog.Entry(db, DbLog.EntryType.Error, source, ex.ToString());
                }
            }
        }


        void OnNewMessage(MessageType messageType, int count)
        {
            if (NewMessage != null)
            {
                this.NewMessage(messageType, count);
            }
        }

        #endregion Methods
    }

    #endregion AppPlugins


    #region Pings

    class SdbzSaveError : Ping
    {
        public static void SendPing()
        {
            new SdbzSaveError();
        }
        internal SdbzSaveError()
        {
            Module = "SdbzSaveError";
            SendSilentPing();
        }
    }
    class DbOpensWhenSave : Ping
    {
        public static void SendPing(List<string> dbOpens)
        {
            new DbOpensWhenSave(dbOpens);
        }
        internal DbOpensWhenSave(List<string> dbOpens)
        {
            Module = "DbOpensWhenSave";
            // The names of the still-open databases are sent as one comma-separated parameter.
            ParameterList.Add(new Parameter("Opens", SqlInst.Delimit(dbOpens, ", ")));
            SendSilentPing();
        }
    }
    #endregion
}
