/*
 * Wraps a ScriptSharp instance as a flow-document block. Code, DllsNet and DllsSymHelp read and
 * write straight through to that instance. The script runs when the block's Loaded event fires, so
 * these properties must hold their values before the block is loaded.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework
{
    public class BlockScriptSharp : System.Windows.Documents.Block
    {
        ScriptSharp _ScriptSharp = new ScriptSharp();

        public string Code
        {
            get
            {
                return _ScriptSharp.Code;
            }
            set
            {
                _ScriptSharp.Code = value;
            }
        }

        public List<string> DllsNet
        {
            get
            {
                return _ScriptSharp.DllsNet;
            }
            set
            {
                _ScriptSharp.DllsNet = value;
            }
        }

        public List<string> DllsSymHelp
        {
            get
            {
                return _ScriptSharp.DllsSymHelp;
            }
            set
            {
                _ScriptSharp.DllsSymHelp = value;
            }
        }

        public BlockScriptSharp()
        {
            // The handler is never removed, so each time Loaded is raised, for example after the
            // block is put back into a tree, the script runs again.
            Loaded += new RoutedEventHandler(Script_Loaded);
        }

        void Script_Loaded(object sender, RoutedEventArgs e)
        {
            _ScriptSharp.Run();
        }
    }
}
