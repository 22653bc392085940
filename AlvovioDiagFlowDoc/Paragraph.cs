/*
 * A Paragraph that passes itself to its ParagraphScript when loaded, so script code can fill it. A
 * script exception that reaches this handler is shown in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Alvovio.Diag.Framework
{
    public class Paragraph : System.Windows.Documents.Paragraph
    {
        public ParagraphScript Script { get; set; }

        public Paragraph()
        {
            // The handler stays attached, so a set Script runs on every Loaded raise.
            Loaded += new RoutedEventHandler(Paragraph_Loaded);
        }

        void Paragraph_Loaded(object sender, RoutedEventArgs e)
        {
            if (Script != null)
            {
                try
                {
                    Script.Run(this);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Script exception: " + ex.ToString());
                }
            }
        }
    }
}
