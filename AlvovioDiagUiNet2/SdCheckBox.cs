/*
 * Checkboxes whose caption is the Text of an LtString built from the given text, with a 10-pixel
 * left margin and automatic sizing. ToolCheckBox ties one box to a ToolModel and locks it checked
 * once that tool has run.
 */
using System.Windows.Forms;
using Alvovio.Diag.Framework;
using Alvovio.Diag.Framework.MovedToApp;

namespace Alvovio.Diag.Ui.Net2
{
    class SdCheckBox:CheckBox
    {
        internal LtString _LtString;
        

        internal SdCheckBox(string text)
        {
            
            _LtString = new LtString(text);
            this.Margin = new Padding(10, 0, 0, 0);
            AutoSize = true;
            this.Text = _LtString.Text;
            
        }
        

    }

    class ToolCheckBox : SdCheckBox
    {
        internal ToolModel tool;
        internal ToolCheckBox(ToolModel tool,string text)
            : base(text)
        {
            this.tool = tool;
            this.AutoSize = true;
            this.Margin = new Padding(10, 0, 0, 0);
        }
        internal void UpdateToolStatus()
        {
            // There is no else branch, so once a box is checked and disabled, later calls never
            // clear or re-enable it.
            if (tool.HasRun)
            {
                this.Checked = true;
                this.Enabled = false;
            }
        }
    }
}
