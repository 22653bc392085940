/*
 * Composes its text by passing the texts of its FInline children, in inline order, as arguments to
 * string.Format with Format; other inlines add no argument.
 */
using System.Collections.Generic;
using System.Windows.Documents;
using Alvovio.Diag.Tables;

namespace Alvovio.Diag.Framework
{
    public class TextBlockFormat : FTextBlock
    {
        #region Properties
        public string Format { get; set; }
        #endregion
        #region TextBlock Overrides
        public override string GetText(Db db)
        {
            try
            {
                var args = new List<string>();
                foreach (var inline in this.Inlines)
                {
                    if (typeof(FInline).IsAssignableFrom(inline.GetType()))
                    {
                        args.Add((inline as FInline).GetText(db));
                    }
                }
                // With Format "{0} of {1}" and children giving "3" and "5" the text is "3 of 5";
                // an index past the argument count throws, giving an empty string.
                return string.Format(Format, args.ToArray());
            }
            catch (System.Exception)
            {
            }
            return string.Empty;
        }
        #endregion
    }
}
