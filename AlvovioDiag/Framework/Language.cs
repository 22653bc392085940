using System;

namespace Alvovio.Diag.Framework {
		[TESTED]
		public class Language {
		public enum Type {
			LT,		// Language Text
			LTH,	// Language Text Help string
			LTHD,	// Language Text Help data
			Base = LT,	// Language Text key delimiter
			Float = LT,	// Enum text stored as a Language Text key
			Constante = LT,	// Enum constant name stored as a Language Text key
			Normal = LT,	// Language Text key of a menu item
		}

		/// <summary>
		/// Marks a view model, or a property of one, whose texts are language keys shown in the
		/// user's language.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
		public sealed class LocalizeAttribute : Attribute {
		}

		const string _LT	= "_LT";
		const string _LTH	= "_LTH";
		const string _LTHD	= "_LTHD";

		[TESTED]
		public static string Append(System.Enum value) {
			return Append(value.ToString(), Type.LT);
		}

		[TESTED]
		public static string Append(System.Enum value, Type type) {
			return Append(value.ToString(), type);
		}

		[TESTED]
		public static string Append(string text) {
			return Append(text, Type.LT);
		}

		[TESTED]
		public static string Append(string text, Type type) {
			// For example, "Save" with LTH gives "Save_LTH".
			return text + AppendStr(type);
		}

		public static bool IsTextType(string text, Type type) {
			// LT's suffix "_LT" is also the start of "_LTH" and "_LTHD". A name that ends in
			// "_LTH" does not end in "_LT", so the three checks do not overlap.
			return text.EndsWith(AppendStr(type));
		}

		[TESTED]
		public static string Strip(string text, Type type) {
			// Null and empty text are returned as they are.
			if (string.IsNullOrEmpty(text)) return text;

			string appndStr = AppendStr(type);
			if (text.EndsWith(appndStr)) {
				return text.Substring(0, text.Length - appndStr.Length);
			}
			return text;
		}

		static string AppendStr(Type type) {
			switch (type) {
			case Type.LT:
				return _LT;
			case Type.LTH:
				return _LTH;
			case Type.LTHD:
				return _LTHD;
			default:
				// Reached only for values outside the enum. With the empty suffix, Append and
				// Strip return the text unchanged.
				return string.Empty;
			}
		}
	}
}
