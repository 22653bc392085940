using System;

namespace Alvovio.Diag.Framework
{
    public class SdStringTokenizer
    {
        string str;
        private int pos;

        // Every instance tokenizes the string given as constructor param.
        public SdStringTokenizer(string str)
        {
            this.str = str;
        }

        // Returns the next token or null if there are no more tokens in the string.
        // Parameter - delimiter can't be null
        public string NextToken(string delimiter)
        {
            // Determine whether any more tokens are available.
            if (!HasMoreTokens)
            {
                return null;
            }
            // Find next occurence of the delimiter and determine if it is next
            int index = str.IndexOf(delimiter, pos);
            // The position moves by one char past the match, so only a one-char delimiter is fully
            // skipped.
            if (index >= pos)
            {
                // Next token is terminated with delimiter char.
                int start = pos;
                pos = index + 1;
                return str.Substring(start, pos - start - 1);
            }
            // Next token terminates at the end of the string.
            int start2 = pos;
            // Length plus one puts pos past the end, so HasMoreTokens turns false only after the
            // last token is returned.
            pos = str.Length + 1;
            return str.Substring(start2);
        }

        // These specialized functions mimic the java StringTokenizer interface to 
        // parse the remainder of the string */
        // Returns true until the end of the string is reached, immediately
        // after the last token is returned.
        public bool HasMoreTokens
        {
            get
            {
                // If we're beyond the end of the string there are no more tokens.
                return (str != null) && !(pos > str.Length);
            }
        }

        public string PeekNext(int count)
        {
            if (!HasMoreTokens)
                return ("");

            return str.Substring(pos, Math.Min(count, (str.Length - pos)));
        }

        // This returns the unparsed portion of the string
        public override string ToString()
        {
            if (!HasMoreTokens)
            {
                return null;
            }
            return str.Substring(pos);
        }

    }
}
