/*
 * Compares version strings made of dot-separated integers and trims them to a given number of
 * sections. Every Type member equals Dotted, so whatever type is chosen the dotted path runs.
 * CompareTo(SdVersion) returns -1, 0 or 1, backs the relational operators and throws on empty
 * input. CompareTo(string) returns a Result and reports empty input as NotInstalled or Error.
 * Missing trailing sections count as zero in both.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvovio.Diag.Framework
{
    [TESTED()]
    public class SdVersion
    {
        public enum Type
        {
            Dotted,
            ProductVersion = Dotted,
            Major = Dotted,
            NumDots = Dotted,
            UMR = Dotted,
            Generic = Dotted,
            AnnoucementId = Dotted,
            Advanced = Dotted,
            DotWeb = Dotted,
            Product = Dotted,
            Special = Dotted,
        }

        /// <summary>
        /// The aliases share values with the five base outcomes, so Higher and GreaterThan compare
        /// equal.
        /// </summary>
        public enum Result
        {
            Error,
            NotInstalled,
            LessThan,
            Equal,
            GreaterThan,
            Greater = GreaterThan,
            Less = LessThan,
            Lower = LessThan,
            Higher = GreaterThan,
            Same = Equal,
            SameVersion = Equal,
            Gr = GreaterThan,
            Lesser = LessThan,
            OlderVersion = LessThan
        }

        SdVersion.Type _Type;
        string _VersionStr;

        public SdVersion(SdVersion.Type type, string version)
        {
            _Type = type;
            _VersionStr = version;
        }

        /// <summary>
        /// The operators go through CompareTo, so an empty version string on either side throws
        /// ArgumentNullException.
        /// </summary>
        public static bool operator <(SdVersion v1, SdVersion v2)
        {
            return (v1.CompareTo(v2) < 0);
        }

        public static bool operator <=(SdVersion v1, SdVersion v2)
        {
            return (v1.CompareTo(v2) <= 0);
        }

        public static bool operator >(SdVersion v1, SdVersion v2)
        {
            return (v1.CompareTo(v2) > 0);
        }

        public static bool operator >=(SdVersion v1, SdVersion v2)
        {
            return (v1.CompareTo(v2) >= 0);
        }

        [TESTED()]
        public int CompareTo(SdVersion that)
        {
            if (string.IsNullOrEmpty(this._VersionStr) || string.IsNullOrEmpty(that._VersionStr))
            {
                throw new System.ArgumentNullException();
            }

            if (this._Type == SdVersion.Type.Dotted && that._Type == SdVersion.Type.Dotted)
            {
                var thisParts = SplitDottedDecimal(this._VersionStr);
                var thatParts = SplitDottedDecimal(that._VersionStr);

                // make the two lists the same length padding shorter list with 0s 
                while (thisParts.Count < thatParts.Count)
                {
                    thisParts.Add(0);
                }

                while (thisParts.Count > thatParts.Count)
                {
                    thatParts.Add(0);
                }

                for (int i = 0; i < thisParts.Count; i++)
                {
                    int thisPart = Alvovio.Diag.Framework.SdConvert.ChangeType<int>(thisParts[i], 0);
                    int thatPart = Alvovio.Diag.Framework.SdConvert.ChangeType<int>(thatParts[i], 0);
                    if (thisPart != thatPart)
                    {
                        return ((thisPart < thatPart) ? -1 : 1);
                    }
                }

                return 0;
            }

            throw new System.NotSupportedException();
        }

        private System.Collections.Generic.List<int> SplitDottedDecimal(string s)
        {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            foreach (string part in s.Split('.'))
            {
                list.Add(Alvovio.Diag.Framework.SdConvert.ChangeType<int>(part, 0));
            }
            return list;
        }

        [TESTED()]
        public SdVersion.Result CompareTo(string version)
        {
            SdVersion.Type type = _Type;
            switch (type)
            {
                case SdVersion.Type.Dotted:
                    return CompareToDottedStr(version);
                default:
                    return SdVersion.Result.Error;
            }
        }

        /// <summary>
        /// Takes the stored modules version and compares it to the version
        /// provided by the caller.  The comparison is numeric and does take
        /// into account dotted numbers.  It assumes that 5.3 > 5.20 because
        /// it is saying 5.3.0.0 vs 5.20.0.0, but, the comparison will fail
        /// once there are actual numbers to the right.  It assumes that any
        /// missing components are zero.
        /// </summary>
        /// <param name="version">Version to compare</param>
        /// <returns>
        /// LessThan : this is less than version
        /// Equal : version equals this
        /// GreaterThan : this is greater than version
        /// NotInstalled / Error : this or version is missing
        /// </returns>
        private SdVersion.Result CompareToDottedStr(string version)
        {
            int index = 0;

            if (string.IsNullOrEmpty(_VersionStr))
            {
                return SdVersion.Result.NotInstalled;
            }
            if (string.IsNullOrEmpty(version))
            {
                return SdVersion.Result.Error;
            }

            // Convert.ToInt32 below throws FormatException on a non-numeric section such as "2b".
            string[] thisParts = this._VersionStr.Split('.');
            string[] parts = version.Split('.');

            // The argument's parts are walked first; this version's extra parts are then
            // compared against zero, so "1.2.5" against "1.2" is GreaterThan.
            foreach (string part in parts)
            {
                int thisPart;
                if (index < thisParts.Length)
                {
                    thisPart = Convert.ToInt32(thisParts[index++]);
                }
                else
                {
                    thisPart = 0;
                }

                // The argument's value is compared to this one's, so a positive result means this
                // version is lower. Example: this "5.3" against "5.20" compares 20 with 3 and
                // returns LessThan.
                int result = Convert.ToInt32(part).CompareTo(thisPart);
                if (result != 0)
                {
                    return ((result > 0) ? Result.LessThan : Result.GreaterThan);
                }
            }

            for (; index < thisParts.Length; index++)
            {
                if (Convert.ToInt32(thisParts[index]) != 0)
                {
                    return Result.GreaterThan;
                }
            }

            return Result.Equal;
        }

        /// <summary>
        /// Get how many dot-sections match from the start
        /// </summary>
        /// <param name="version"></param>
        /// <returns>Number of matching sections.</returns>
        public int GetMatchLength(string version)
        {
            int index = 0;

            if (string.IsNullOrEmpty(_VersionStr) ||
                string.IsNullOrEmpty(version))
            {
                return 0;
            }

            // Sections are compared as text, so "1.02" against "1.2" matches 1 section, and
            // "5.3.1" against "5.3.2" matches 2.
            string[] thisParts = this._VersionStr.Split('.');
            string[] parts = version.Split('.');

            int minLength = Math.Min(thisParts.Length, parts.Length);
            for (; index < minLength; index++)
            {
                if (!thisParts[index].Equals(parts[index]))
                {
                    return (index);
                }
            }

            return (index);
        }

        [TESTED()]
        public string GetDotted(int numDotsReturned)
        {
            StringBuilder sb = new StringBuilder();
            // A null version string throws NullReferenceException here.
            string[] numbers = _VersionStr.Split(new char[] { '.' });
            int i = 0;
            while (i <= numDotsReturned && i<numbers.Length)
            {
                // AppendDelimited adds "." only once the builder holds text, so an empty leading
                // section loses its dot: ".5" with 1 gives "5".
                sb.AppendDelimited(numbers[i++], ".");
            }
            return sb.ToString();
        }

        [TESTED()]
        public static bool IsResultLessThanOrEqual(Result result)
        {
            // Error and NotInstalled count as neither less nor equal.
            if ((result != Result.Equal) && (result != Result.LessThan))
                return (false);
            return (true);
        }

        [TESTED()]
        public static bool IsResultGreaterThanOrEqual(Result result)
        {
            if ((result != Result.Equal) && (result != Result.GreaterThan))
                return (false);
            return (true);
        }

        [TESTED()] [Obsolete("use class StVersion.TrimVersion(string, int)")]
        public static string TrimVersion(string VersionIn)
        {
            // Keeps two sections, e.g. "1.2.3" gives "1.2".
            return (TrimVersion(VersionIn, 1));
        }

        [TESTED()]
        public static string TrimVersion(string VersionIn, int numDotsReturned)
        {
            SdVersion this_ver = new SdVersion(Type.Dotted, VersionIn);
            return (this_ver.GetDotted(numDotsReturned));
        }

        public override string ToString()
        {
            switch (_Type)
            {
                case Type.Dotted:
                    return _VersionStr;
                default:
                    return base.ToString();
            }
        }
    }
}
