using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Alvovio.Diag.Framework
{
    public static class SdString
    {
        /// <summary>
        /// With no delimiter the whole string is returned; with one at the start, the result is
        /// empty.
        /// </summary>
        public static string TruncateAt(this string str, char delimiter)
        {
            int index = str.IndexOf(delimiter);
            if (index >= 0)
                return str.Substring(0, index);
            return str;
        }

        public static string TruncateAt( this string str, char delimiter, int startIndex )
        {
            // The search starts at startIndex, but the result still runs from position 0.
            int index = str.IndexOf(delimiter, startIndex);
            if (index >= 0)
                return str.Substring(0, index);
            return str;
        }

        public static string BisectAt(this string str, char delimiter, out string second_part)
        {
            return BisectAtIndex(str.IndexOf(delimiter), str, out second_part);
        }

        public static string BisectAtLast(this string str, char delimiter, out string second_part)
        {
            return BisectAtIndex(str.LastIndexOf(delimiter), str, out second_part);
        }

        /// <summary>
        /// The delimiter goes in neither part. With no delimiter the second part is null, not
        /// empty.
        /// </summary>
        private static string BisectAtIndex(int index, string str, out string second_part)
        {
            if (index < 0)
            {
                second_part = null;
                return str;
            }
            second_part = str.Substring(index + 1);
            return str.Substring(0, index);
        }

        // Takes the first letter in each 'word', as defined by the 'word_delimiters' list, and capitalizes it.
        // Precondition: length of 'str' >= 1
        public static string CapitalizeWords(this string str, char[] word_delimiters)
        {
            // Create a modifiable copy of the string.
            StringBuilder new_str = new StringBuilder(str);

            // Capitalize the first letter.
            for (int cur_index = 0; cur_index >= 0 && cur_index < str.Length; ) 
            {
                // Find the beginning of the next 'word'. For now, we will assume all the 'word_delimiters' are 1 character
                int next_word_index = str.IndexOfAny(word_delimiters, cur_index);
                
                // The first letter in the 'word' needs to be capitalized unless it is itself a 'word delimiter'
                if (next_word_index != cur_index)
                    new_str[cur_index] = new_str[cur_index].ToString().ToUpperInvariant()[0];
                
                // If there is no next 'word', we are done so break out of the loop 
                if (next_word_index < 0)
                {
                    break;
                }

                // Skip the word delimiter and move on
                cur_index = next_word_index + 1;
            }
            return new_str.ToString();
        }

        public static string[] ToArray(string strCommaList)
        {
            List<string> arrList = ToList(strCommaList);
            string[] result = new string[arrList.Count];
            arrList.CopyTo(result);
            return result;
        }

        public static List<string> ToList(string strCommaList)
        {
            List<string> arrList = new List<string>();
            if (!string.IsNullOrEmpty(strCommaList))
            {
                // Items are not trimmed and empty items stay, so "a,,b" gives three items; null or
                // empty input gives an empty list.
                string[] arr = strCommaList.Split(new char[] { ',' });
                foreach (string item in arr)
                {
                    arrList.Add(item);
                }
            }
            return arrList;
        }

        public static List<StrVar> StrVarList(string str, string delim)
        {
            return StrVarList(str, delim, delim);
        }

        public class StrVar
        {
            public string Var { get; set; }
            public string VarInStr { get; set; }
            public string Value { get; set; }

            public StrVar(string strVar, string delimStart, string delimEnd)
            {
                VarInStr = strVar;
                // Strips the opening and closing delimiters, so "%xx%" becomes "xx".
                Var = strVar.Remove(0, delimStart.Length);
                Var = Var.Remove(Var.Length - delimEnd.Length);
            }
        }

        /// <summary>
        /// Return a List<string> containing the all the group names in the format of %xx%
        /// from the given string, str.  
        /// In the regex: convert "%xx%" into a "xx".  "Parentheses used to create Captured Groups"
        /// </summary>
        /// <param name="str"></param>
        /// <param name="delimStart"></param>
        /// <param name="delimEnd"></param>
        /// <returns></returns>
        public static List<StrVar> StrVarList(string str, string delimStart, string delimEnd)
        {
            List<StrVar> list = new List<StrVar>();

            int posStart = 0;
            int posEnd;
            // Matches do not overlap; the search resumes after the closing delimiter. An opening
            // with no close ends the scan.
            while ((posStart = str.IndexOf(delimStart, posStart)) != -1)
            {
                // The close is searched after the opening, so with the same delimiter on both
                // sides an opening is not read as its own close.
                posEnd = str.IndexOf(delimEnd, posStart + delimStart.Length);
                if (posEnd != -1)
                {
                    list.Add(new StrVar(str.Substring(posStart, posEnd - posStart + delimEnd.Length), delimStart, delimEnd));
                }
                else
                {
                    break;
                }
                posStart = posEnd + delimEnd.Length;
            }
            return list;
        }
    }
}
