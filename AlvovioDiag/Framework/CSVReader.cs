/*
 * CSVReader:  A class to read rows of comma delimited data from either a CSV text file (using 
 * a StreamReader object) or a CSV string.  Fields are trimmed of enclosing quotation marks 
 * as in Microsoft Excel.  Embedded line breaks don't have to be encoded as they are in 
 * Excel.
 */

using System;
using System.IO;
using System.Collections.Generic;

namespace Alvovio.Diag.Framework
{
	public class CSVException : Exception
	{
		public CSVException(string message) : base(message)
		{
		}
	}

	public class CSVReader
	{
		private string sourcestring;
		private int sourcestringpos;
		private StreamReader sourcefile;
		private bool sof = true;

		public CSVReader(StreamReader in_stream)
		{
			if (in_stream == null) throw new ArgumentNullException("in_stream");
			sourcefile = in_stream;
		}

		public CSVReader(string csv_string)
		{
			if (csv_string == null) throw new ArgumentNullException("csv_string");
			// Both line-break styles are folded into '\n' so ReadLine only has to split on one
			// character.
			sourcestring = csv_string.Replace("\r\n", "\n");
			sourcestring = sourcestring.Replace("\r", "\n");
		}

		/// <summary> Read a row of CSV and return the entries in a List&lt;string&gt;.</summary>
		/// <remarks>Returns "null" when no more rows are available.</remarks>
		public List<string> ReadRow()
		{
			string l = ReadLine();
			if (l == null) return null;
			// An even quote count means every quoted field on the line is closed; an odd count
			// means a field continues onto the next line.
			bool quoted = ((CountQuotes(l) & 1) == 0);
			// A blank line is also joined to the next one, so blank lines never come back as rows
			// of their own.
			while (!quoted || l == "")
			{
				string l2 = ReadLine();
				if (l2 == null) { if (quoted) return null; throw new CSVException("Unterminated CSV row"); }
				// Carries the odd or even state across joined lines: the row is complete once the
				// total quote count becomes even.
				quoted = ((CountQuotes(l2) + (quoted ? 0 : 1) & 1) == 0);
				// The line break that ReadLine removed is put back, so it stays inside the quoted
				// field.
				if (l != "") l += "\n";
				l += l2;
			}
			return ParseRow(l);
		}

		#region ** Read a row of CSV data and return the entries in a List<string>
		public bool ReadRow(out List<string> row)
		{
			row = ReadRow();
			return row != null;
		}
		#endregion

		#region ** STATIC: Parse a row from a string **
		/// <summary>ParseRow: A static method to parse a row of CSV data from a string and return a List<string>.</summary>
		public static List<string> ParseRow(string row)
		{
			List<string> l = new List<string>();

			int s = 0;
			while (s < row.Length)
			{
				if (row[s] == '\"') //quoted field - find closing quote
				{
					int l2 = s + 1;
					while (true)
					{
						// A doubled quote is an escaped quote, so the search steps over both
						// characters and continues until it finds a quote with no second quote
						// after it.
						l2 = row.IndexOf('\"', l2);
						if (l2 < 0) throw new CSVException("Quoted field not closed");
						if (row.IndexOf('\"', l2 + 1) != l2 + 1) break; //no quote follows - closing quote found
						l2 += 2;
					}
					// Anything other than a comma after the closing quote, such as spaces, is
					// rejected.
					if (row.Length > l2 + 1 && row[l2 + 1] != ',') throw new CSVException("Quoted field is not immediately follewed by a comma");
					if (l2 > s + 1)
					{
						string cleaned = row.Substring(s + 1, l2 - s - 1);
						cleaned = cleaned.Replace("\"\"", "\"");
						l.Add(cleaned);
					}
					else l.Add("");
					int next_comma = row.IndexOf(',', l2 + 1);
					if (next_comma < 0) s = row.Length;
					else s = next_comma + 1;
				}
				else //no quotation marks - don't strip spaces
				{
					int comma = row.IndexOf(',', s);
					int q = row.IndexOf('\"', s);
					// When there is no comma, comma is -1, so this test is false and a quote in
					// the last unquoted field is accepted.
					if (q >= s && q < comma) throw new CSVException("Field containing a quote is not enclosed in quotes");
					if (comma < 0)
					{
						l.Add(row.Substring(s));
						s = row.Length;
					}
					else if (comma == s)
					{
						l.Add("");
						s++;
					}
					else
					{
						l.Add(row.Substring(s, comma - s));
						s = comma + 1;
					}
				}
			}

			if (row.Length > 0 && row[row.Length - 1] == ',') l.Add("");
			return l;
		}
#endregion

#region ** Private functions **
		/// <summary>
		/// Counts the number of quotation marks in the specified string.
		/// </summary>
		private int CountQuotes(string s)
		{
			// Starting at -1 balances the first pass of the loop, so a string with no quotes gives
			// 0.
			int c = -1;
			int p = -1;
			do
			{
				c++;
				p = s.IndexOf('\"', p + 1);
			}
			while (p >= 0);
			return c;
		}

		/// <summary>
		/// ReadLine: Returns the next line from either the CSV file or CSV string or null if there are no lines left.
		/// </summary>
		private string ReadLine()
		{
			if (sourcefile != null)
			{
				if (sourcefile.EndOfStream) return null;
				string s = sourcefile.ReadLine();
				//BOM
				if (sof && s.Length > 0 && s[0] == '\uFEFF') s = s.Substring(1);
				sof = false;
				return s;
			}
			else
			{
				if (sourcestringpos >= sourcestring.Length) return null;
				int lb = sourcestring.IndexOf('\n', sourcestringpos);
				string s = null;
				if (lb < 0)
				{
					s = sourcestring.Substring(sourcestringpos);
					lb = sourcestring.Length;
				}
				else s = sourcestring.Substring(sourcestringpos, lb - sourcestringpos);
				// Skips past the '\n'; after the last line this moves beyond Length, which ends
				// reading.
				sourcestringpos = lb + 1;
				return s;
			}
		}
#endregion

	}
}
