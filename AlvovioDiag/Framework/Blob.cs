/*
 * Stores byte arrays in the Blobs table along with their size and an encoding label, and turns
 * them back into text. The static InsertBlob and UpdateBlob overloads either take an encoding or
 * guess one with DetectEncoding. They then build a Blob and write its size, encoding name and
 * bytes in one statement. GetBlob reads a row back and parses the stored name with ParseEncoding.
 * It also sets the shared ANSI decoder from the same database, which ToString and TryToString then
 * use for ANSI blobs. Any encoding outside the four text kinds is kept as Binary.
 */
using System;
using System.Text;
using System.Data;

namespace Alvovio.Diag.Framework
{
    public class Blob
    {
        /// <summary>
        /// Utf8, None and Ansi are aliases that carry the same numbers as UTF8, Binary and ANSI.
        /// </summary>
        public enum EncodingType
        { Binary = 0, ASCII, ANSI, UTF8, Unicode, Utf8 = UTF8,
          None = Binary,
          Ansi = ANSI }
        static string tableName = "Blobs";
        static string size_field = "Size_LTH";
        static string encoding_field = "Encoding_LTH";
        static string data_field = "Data_LTH";
        /// <summary>
        /// Stays null until GetBlob first runs; until then ANSI blobs decode with the platform
        /// default encoding.
        /// </summary>
        static AnsiConversionEncoding AnsiEncoding = null;
        public byte[] data { get; private set; }
        public EncodingType Encoding { get; private set; }

        public static EncodingType ParseEncoding(string s)
        {
            // Matching is exact and case-sensitive, so any other text, such as "utf8" or null,
            // gives Binary.
            if (s == "ASCII")
                return EncodingType.ASCII;
            else if (s == "ANSI")
                return EncodingType.ANSI;
            else if (s == "UTF8")
                return EncodingType.UTF8;
            else if (s == "Unicode")
                return EncodingType.Unicode;
            else
                return EncodingType.Binary;
        }

        /// <summary>
        /// Big-endian when the data starts with its byte order mark or, without one, when more of its
        /// zero bytes stand at even positions than at odd ones, as DetectEncoding counts them.
        /// </summary>
        internal static System.Text.Encoding UnicodeFor(byte[] d)
        {
            // Example: "A\0B\0" has zeros at positions 1 and 3, giving -2 and little-endian;
            // "\0A\0B" gives +2 and big-endian.
            int evenMinusOddNuls = 0;
            for (int i = 0; i < d.Length; i++)
            {
                if (d[i] == 0)
                {
                    evenMinusOddNuls += (i & 1) == 0 ? 1 : -1;
                }
            }
            return ((d.Length > 1 && d[0] == 0xfe && d[1] == 0xff) || evenMinusOddNuls > 0) ? UTF8Encoding.BigEndianUnicode : UTF8Encoding.Unicode;
        }

        public override string ToString()
        {
            try
            {
                switch (Encoding)
                {
                    case EncodingType.ASCII:
                        return UTF8Encoding.ASCII.GetString(data);
                    case EncodingType.ANSI:
                        return (AnsiEncoding ?? UTF8Encoding.Default).GetString(data);
                    case EncodingType.Unicode:
                        return UnicodeFor(data).GetString(data);
                    case EncodingType.UTF8:
                        return UTF8Encoding.UTF8.GetString(data);
                    default:
                        // Binary data is shown as hex pairs separated by spaces: bytes 0x41 0x42
                        // become "41 42".
                        return BitConverter.ToString(data).Replace('-',' ');
                }
            }
            catch (Exception)
            {
                // A decoding failure falls back to the same hex form instead of passing the
                // exception on.
                return BitConverter.ToString(data).Replace('-',' ');
            }
        }

        /// <summary>
        /// Unlike ToString, this gives no hex form: Binary blobs and decoding failures both yield
        /// an empty string and false.
        /// </summary>
        public bool TryToString(out string s)
        {
            try
            {
                switch (Encoding)
                {
                    case EncodingType.ASCII:
                        s = UTF8Encoding.ASCII.GetString(data);
                        return true;
                    case EncodingType.ANSI:
                        s = (AnsiEncoding ?? UTF8Encoding.Default).GetString(data);
                        return true;
                    case EncodingType.Unicode:
                        s = UnicodeFor(data).GetString(data);
                        return true;
                    case EncodingType.UTF8:
                        s = UTF8Encoding.UTF8.GetString(data);
                        return true;
                }
            }
            catch
            {
            }

            s = "";
            return false;
        }

        public static long InsertBlob(CommonDb db, byte[] data)
        {
            EncodingType encoding;
            return InsertBlob(db, data, out encoding);
        }

        public static long InsertBlob(CommonDb db, byte[] data, EncodingType encoding)
        {
            Blob blob = new Blob(data, encoding);
            return blob.InsertBlob(db);
        }

        public static long InsertBlob(CommonDb db, byte[] data, out EncodingType detected_encoding)
        {
            // Only the detecting overloads replace null with an empty array, which DetectEncoding
            // reports as ASCII.
            if (data == null) data = new byte[0];
            detected_encoding = DetectEncoding(data);
            Blob blob = new Blob(data, detected_encoding);

            return blob.InsertBlob(db);
        }

        public static bool UpdateBlob(CommonDb db, long rowId, byte[] data)
        {
            EncodingType encoding;
            return UpdateBlob(db, rowId, data, out encoding);
        }

        public static bool UpdateBlob(CommonDb db, long rowId, byte[] data, EncodingType encoding)
        {
            Blob blob = new Blob(data, encoding);
            return blob.UpdateBlob(db, rowId);
        }

        public static bool UpdateBlob(CommonDb db, long rowId, byte[] data, out EncodingType detected_encoding)
        {
            if (data == null) data = new byte[0];
            detected_encoding = DetectEncoding(data);
            Blob blob = new Blob(data, detected_encoding);

            return blob.UpdateBlob(db, rowId);
        }

        private long InsertBlob(CommonDb db)
        {
            Sql sql = new Sql(db, tableName);
            sql.AddField(size_field, new FieldValue(data.Length));
            sql.AddField(encoding_field, Encoding.ToString());
            sql.AddField(data_field, new FieldValue(data));
            // The size goes in its own column so GetBlobSize can read it without loading the
            // bytes. The result is whatever Sql.Insert returns.
            return sql.Insert(DbException.Throw.Yes);
        }

        private bool UpdateBlob(CommonDb db, long rowId)
        {
            Sql sql = new Sql(db, tableName);
            sql.AddField(size_field, new FieldValue(data.Length));
            sql.AddField(encoding_field, Encoding.ToString());
            sql.AddField(data_field, new FieldValue(data));
            // Only the row with the given rowid is changed. The method returns true whenever
            // Update returns, and it reads no result from that call.
            sql.Where.And("rowid", SqlWhere.Operator.Equal, rowId);
            sql.Update(DbException.Throw.Yes);
            return true;
        }

        public static Blob GetBlob(CommonDb db, long rowId)
        {
            try
            {
                // rowId is a long, so its text holds only digits and an optional sign.
                DataTable table = Sql.ExecuteRows(db, "SELECT " + encoding_field + ", " + data_field + " FROM " + tableName + " WHERE rowid=" + rowId.ToString(), DbException.Throw.Yes);
                // Sets the decoder shared by every Blob. GetInstance builds it from the first
                // database it is given, so later databases do not change the map.
                AnsiEncoding = AnsiConversionEncoding.GetInstance(db);

                // Column 0 holds the encoding name and column 1 the bytes, in the order of the
                // SELECT. A missing row, a null data column or any other exception makes GetBlob
                // return null.
                return new Blob((byte[])table.Rows[0].ItemArray[1], ParseEncoding(table.Rows[0].ItemArray[0].ToString()));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static int GetBlobSize(CommonDb db, long rowId)
        {
            try
            {
                return Sql.ExecuteScalar<int>(db, "SELECT " + size_field + " FROM " + tableName + " WHERE rowid=" + rowId.ToString());
            }
            catch (Exception)
            {
                // -1 marks any failure; a stored size is an array length, so it is never negative.
                return -1;
            }
        }

        internal Blob(byte[] data, EncodingType encoding)
        {
            this.data = data;
            // Any value outside the four text encodings, including an out-of-range cast such as
            // (EncodingType)7, is stored as Binary.
            switch (encoding)
            {
                case EncodingType.ASCII:
                case EncodingType.ANSI:
                case EncodingType.UTF8:
                case EncodingType.Unicode:
                    this.Encoding = encoding;
                    break;
                default:
                    this.Encoding = EncodingType.Binary;
                    break;
            }
        }

        public static EncodingType DetectEncoding(byte[] data)
        {
            return DetectEncoding(data, 0, data.Length);           
        }

        public static EncodingType DetectEncoding(byte[] data, int offset, int length)
        {
            // Null data, or an offset at or past the end, counts as empty text and gives ASCII.
            if (data == null || data.Length <= offset)
            {
                return EncodingType.ASCII;
            }
            // length may reach past the array, and stop clamps the scan to the array end. The
            // parity and threshold tests below still use length itself.
            int stop = Math.Min(offset + length, data.Length);

            // A byte order mark needs two bytes. Either byte order means UTF-16, and the data is
            // classed as Unicode with no further checks.
            if (stop > offset + 1)
            {
                if (data[offset] == 0xff && data[offset+ 1] == 0xfe)
                {
                    // Little Endian byte order marker
                    return EncodingType.Unicode;
                }
                if (data[offset] == 0xfe && data[offset + 1] == 0xff)
                {
                    // Big Endian byte order marker
                    return EncodingType.Unicode;
                }
            }

            bool isValidUTF8 = true;
            bool isASCII = true;
            // The NUL-pairing counts below are kept only when the requested length is even, since
            // UTF-16 text has an even byte count.
            bool even = (length & 1) == 0;
            int evenNuls = 0;
            int oddNuls = 0;
            int badChars = 0;
            int charsBeforeNulByte = 0;
            int charsAfterNulByte = 0;

            // Counts the continuation bytes still expected for the current UTF-8 sequence; 0 means
            // no sequence is open.
            int charByteCount = 0;

            for (int i = offset; i < stop; i++)
            {
                Byte b = data[i];
                if (b == 0)
                {
                    // Parity is counted from offset, so the first byte of the range is always at
                    // an even position whatever offset is.
                    if (((i - offset) & 1) == 1)
                    {
                        oddNuls++;
                    }
                    else
                    {
                        evenNuls++;
                    }
                    if (charByteCount != 0)
                    {
                        isValidUTF8 = false;
                    }
                }
                else if (b < 32 && b != 9 && b != 10 && b != 13)
                {
                    // Control bytes other than tab, LF and CR count as bad. For even lengths, a
                    // bad byte at an odd position right after a NUL adds to charsBeforeNulByte. A
                    // bad byte at an even position right before a NUL adds to charsAfterNulByte.
                    badChars++;
                    if (even)
                    {
                        if (((i - offset) & 1) == 1)
                        {
                            if (data[i - 1] == 0)
                            {
                                charsBeforeNulByte++;
                            }
                        }
                        else if (stop > i + 1 && data[i + 1] == 0)
                        {
                            charsAfterNulByte++;
                        }
                    }
                    if (charByteCount != 0)
                    {
                        isValidUTF8 = false;
                    }
                }
                else if (b > 127)
                {
                    isASCII = false;
                    if (isValidUTF8)
                    {
                        // Bytes 0x80-0xBF continue a sequence and 0xC0-0xC1 are never valid.
                        // 0xC2-0xDF open a 2-byte sequence and 0xE0-0xEF open a 3-byte one. 0xF0
                        // and above are rejected, so data with 4-byte sequences never counts as
                        // UTF-8.
                        if (b <= 0xbf)
                        {
                            charByteCount--;
                            if (charByteCount < 0)
                            {
                                isValidUTF8 = false;
                            }
                        }
                        else if (b <= 0xc1)
                        {
                            isValidUTF8 = false;
                        }
                        else if (b <= 0xdf)
                        {
                            if (charByteCount != 0) { isValidUTF8 = false; }
                            charByteCount = 1;
                        }
                        else if (b <= 0xef)
                        {
                            if (charByteCount != 0) { isValidUTF8 = false; }
                            charByteCount = 2;
                        }
                        else {
                            isValidUTF8 = false;
                        }
                    }
                }
                else if (charByteCount != 0)
                {
                    // An ASCII byte that arrives while a sequence still needs continuation bytes
                    // breaks UTF-8.
                    isValidUTF8 = false;
                }
            }
            // NULs count as bad bytes too.
            badChars += evenNuls + oddNuls;
            // Integer division: a 250-byte range tolerates 2 bad bytes, while under 100 bytes a
            // single NUL or control byte rules out every text result here. ASCII is chosen first,
            // then valid UTF-8, else ANSI.
            if (badChars <= length / 100)
            {
                // At most 1% of characters are not 'normal'
                if (isASCII)
                {
                    return EncodingType.ASCII;
                }
                if (isValidUTF8)
                {
                    return EncodingType.UTF8;
                }
                return EncodingType.ANSI;
            }

            // Unicode needs an even length and more than 10 NULs at one parity, which must also
            // exceed a sixth of length. It also needs fewer control bytes paired with those NULs
            // than length/200. For 600 bytes that means over 100 NULs and fewer than 3 paired
            // control bytes.
            if (even)
            {
                if (evenNuls > 10 && evenNuls > length / 6)
                {
                    // Lots of nuls. Could be Unicode
                    if (charsBeforeNulByte >= length / 200)
                    {
                        // Not unicode
                    }
                    else
                    {
                        return EncodingType.Unicode;
                    }
                }
                else if (oddNuls > 10 && oddNuls > length / 6)
                {                    
                    if (charsAfterNulByte >= length / 200)
                    {
                        // Not unicode
                    }
                    else
                    {
                        return EncodingType.Unicode;
                    }
                }
            }
            // Everything else, including odd-length data with many bad bytes, is classed as
            // Binary.
            return EncodingType.Binary;
        }
    }
}
