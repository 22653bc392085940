/*
 * Lets a compiled script set a TextBlockStatus's text and status when the block loads. GetText
 * hands the block itself to TextBlockStatusScript.Run, which swallows script errors, then passes
 * the block to ElementStatus.SetColor and returns the current Text.
 */
using Alvovio.Diag.Os;

namespace Alvovio.Diag.Framework
{
    public class TextBlockStatusScript : ScriptSharpEx
    {
        public void Run(TextBlockStatus textBlockStatus)
        {
            try
            {
                var parameters = new object[] { textBlockStatus };
                Compile().Invoke(IScriptSharpRun, parameters);
            }
            catch (System.Exception)
            {
            }
        }
    }
    public class TextBlockStatus : FTextBlock
    {
        #region Properties
        public ElementStatus ElementStatus { get; set; }
        public TextBlockStatusScript Script { get; set; }
        #endregion
        #region Constructors
        public TextBlockStatus() : base()
        {
            ElementStatus = new ElementStatus();
        }
        #endregion
        #region TextBlock Overrides
        public override string GetText(Db db)
        {
            if (Script != null)
            {
                try
                {
                    Script.Run(this);
                }
                catch (System.Exception ex)
                {
                    System.Windows.MessageBox.Show("Script exception: " + ex.ToString());
                }
            }
            ElementStatus.SetColor(this);
            // Returning Text keeps whatever the script wrote, because the base class assigns the
            // returned string back to Text.
            return Text;
        }
        #endregion
    }
}
