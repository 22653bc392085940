/*
 * Appends value to a StringBuilder, writing delim first only when the builder already holds text.
 */
using System.Text;

namespace Alvovio.Diag.Framework
{
    public static class SdStringBuilder
    {
        public static void AppendDelimited(this StringBuilder sb, string value, string delim)
        {
            if (sb.Length > 0)
            {
                sb.Append(delim);
            }

            sb.Append(value);
        }
    }
}
