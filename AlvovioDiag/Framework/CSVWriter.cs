/*
 * CSVWriter:  A class to write rows of comma delimited data to either a csv text file (using 
 * a StreamWriter object) or to a CSV string (using a StringBuilder object).  The data columns
 * can be passed as a List<string>, any other List<object>.  You can also send numbers to the methods
 * since they will be appended as a string when needed.
 * Handles embedded quotes, commas and line breaks in the text.
 */

using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace Alvovio.Diag.Framework
{
	public class CSVWriter
	{
		StreamWriter destfile;
		StringBuilder deststring;
		bool written_bom;
		static char[] special_chars = {',', '\"', '\r', '\n'};

		/// <summary>Create a CSV writer with a StreamWriter as output</summary>
		public CSVWriter(StreamWriter out_stream, bool write_bom = true)
		{
			// With write_bom false the mark counts as already written, so it is never emitted.
			written_bom = !write_bom;
			if (out_stream == null) throw new ArgumentNullException("out_stream");
			destfile = out_stream;
		}

		/// <summary>Create a CSV writer with a StringBuilder as output</summary>
		public CSVWriter(StringBuilder csv_string)
		{
			if (csv_string == null) throw new ArgumentNullException("csv_string");
			deststring = csv_string;
		}

		/// <summary>Writes one row of data in CSV format.</summary>
		/// <param name="row">A collection of objects to be written.</param>
		public void WriteRow(System.Collections.ICollection row)
		{
			_WriteRow(ToCSV(row));
		}

		/// <summary>Converts a collection of objects into a CSV row.</summary>
		public static string ToCSV(System.Collections.ICollection row)
		{
			StringBuilder sb = new StringBuilder(1024);
			int n = 0;
			foreach (object item in row)
			{
				if (n++ > 0) sb.Append(',');
				sb.Append(EncodeCell(item));
			}
			return sb.ToString();
		}
		public static string ToCSV(ICollection<string> row)
		{
			StringBuilder sb = new StringBuilder(1024);
			int n = 0;
			foreach (object item in row)
			{
				if (n++ > 0) sb.Append(',');
				sb.Append(EncodeCell(item));
			}
			return sb.ToString();
		}

		/// <summary>Escape encode the item if required for CSV format.</summary>
		static string EncodeCell(object item)
		{
			if (item == null) return "";
			string text = item.ToString();
			if (text == null) return "";
			// Only cells that contain a comma, quote or line break are quoted; leading and
			// trailing spaces are written as they are.
			if (text.IndexOfAny(special_chars) < 0) return text;
			return '\"' + text.Replace("\"", "\"\"") + '\"';
		}

		void _WriteRow(string row)
		{
			if (deststring != null)
			{
				deststring.AppendLine(row);
			}
			if (destfile != null)
			{
				if (!written_bom)
				{
					// The byte order mark is written once, just before the first row.
					destfile.Write('\uFEFF');
					written_bom = true;
				}
				destfile.WriteLine(row);
			}
		}
	}
}
