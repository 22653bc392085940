/*
 * Decodes single bytes to characters through a 256-entry table, for reading ANSI text stored by
 * the database; it only decodes, and every encoding method throws NotSupportedException. The table
 * is built once, by the first GetInstance call, from the database passed then. Later calls return
 * that same instance whatever database they pass.
 */
using System;
using System.Text;

namespace Alvovio.Diag.Framework
{
    class AnsiConversionEncoding : Encoding
    {
        private static AnsiConversionEncoding _Instance;
        private char [] map = new char[256];

        private AnsiConversionEncoding(CommonDb cdb)
        {
            for (int i = 0; i < 128; i++)
            {
                map[i] = (char)i;
            }
            Db db = cdb as Db; string s = null;
            if (db != null)
            {
                s = DbVar.Get(db, "AnsiCodePageMap", "");
            }
            // The upper half is filled from a stored string only when it has exactly 128
            // characters, one for each byte from 128 to 255. A missing string, a source that is
            // not a Db, or a string of any other length maps all of those bytes to '?'.
            if (s == null || s.Length != 128)
            {
                for (int i = 128; i < 256; i++)
                {
                    map[i] = '?';
                }
                return;
            }
            for (int i = 128; i < 256; i++)
            {
                map[i] = s[i - 128];
            }
        }

        public override int GetByteCount(char[] chars, int index, int count)
        {
            throw new NotSupportedException();
        }

        public override int GetBytes(char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex)
        {
            throw new NotSupportedException();
        }

        public override int GetMaxByteCount(int charCount)
        {
            throw new NotSupportedException(); 
        }

        public override int GetCharCount(byte[] bytes, int index, int count)
        {
            // One byte always yields one char, so this is just the clamped byte count. Example: a
            // 10-byte array with index 4 and count 10 gives 6.
            return Math.Min(bytes.Length - index, count);
        }

        public override int GetMaxCharCount(int byteCount)
        {
            return byteCount;
        }

        public override int GetChars(byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex)
        {
            // Stops at the array end even if byteCount reaches past it, and returns the number of
            // chars written.
            int stop = Math.Min(byteIndex + byteCount, bytes.Length);
            int i = charIndex; int j = byteIndex;
            while (j < stop)
            {
                chars[i] = map[bytes[j]]; j++; i++;
            }
            return stop - byteIndex;
        }

        public static AnsiConversionEncoding GetInstance(CommonDb db)
        {
            if (_Instance == null)
            {
                _Instance = new AnsiConversionEncoding(db);
            }
            return _Instance;
        }
    }
}
