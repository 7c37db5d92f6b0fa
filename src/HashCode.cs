/*
 * Wraps a hash digest as a byte array, or as null for the empty state, and builds it from either
 * bytes or hex text. Implicit conversions let callers assign a computed byte[] digest straight to
 * a HashCode and read it back as bytes or as text. Equality compares the bytes one by one. The
 * text forms join two-digit uppercase hex bytes, with an optional separator and optional brackets.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

namespace FileHashCodeCalculator {
	public struct HashCode : IFormattable {

		private static readonly string EmptyValueString = "HashCode.Empty";
		/// <summary>
		/// The empty state holds a null array. Size returns 0 for it, and every ToString overload
		/// prints EmptyValueString.
		/// </summary>
		public static readonly HashCode Empty = new HashCode((byte[])null);

		private byte[] _value;

		/// <summary>
		/// Null and zero-length input both give the empty state. Any other array is stored as
		/// given, not copied.
		/// </summary>
		public HashCode(byte[] hashCode) {
			_value = null;
			if (hashCode == null || hashCode.Length == 0) {
				return;
			}
			_value = hashCode;
		}

		public HashCode(string hashCode) {
			_value = null;
			// Pairs hex digits from left to right and skips other characters, so "ab-cd" and
			// "abcd" both give two bytes. An odd digit count leaves a one-digit last byte: "abc"
			// gives 0xAB, 0x0C. Unlike the byte[] constructor, a string with no digits gives a
			// zero-length array, not null. The empty state's own text gives the empty state back.
			if (hashCode == EmptyValueString) {
				return;
			}
			Regex r = new Regex("[0-9a-f]{1,2}", RegexOptions.IgnoreCase);
			MatchCollection mc = r.Matches(hashCode);
			_value = new byte[mc.Count];
			for (int i = 0; i < mc.Count; i++) {
				_value[i] = byte.Parse(mc[i].Value, NumberStyles.HexNumber);
			}
		}

		public int Size {
			get {
				if (_value == null) {
					return 0;
				}
				return _value.Length;
			}
		}

		#region Cast operators (implicit)

		/// <summary>
		/// Lets a byte[] result, such as a ComputeHash digest, be assigned straight to a HashCode.
		/// </summary>
		public static implicit operator HashCode(byte[] hashCode) {
			return new HashCode(hashCode);
		}

		public static implicit operator byte[](HashCode hashCode) {
			return hashCode.ToByteArray();
		}

		public static implicit operator HashCode(string hashCode) {
			return new HashCode(hashCode);
		}

		public static implicit operator string(HashCode hashCode) {
			return hashCode.ToString();
		}

		#endregion

		/// <summary>
		/// Returns a copy, so changes to the result do not reach the stored bytes. Returns null for
		/// the empty state.
		/// </summary>
		public byte[] ToByteArray() {
			if (_value == null) {
				return null;
			}
			return (byte[])_value.Clone();
		}

		public BitArray ToBitArray() {
			if (_value == null) {
				return null;
			}
			return new BitArray(_value);
		}

		#region Equals

		/// <summary>
		/// Null matches only the empty state; otherwise the lengths and then each byte must match.
		/// A zero-length array never equals the empty state, though both print as EmptyValueString
		/// and so get the same GetHashCode.
		/// </summary>
		public bool Equals(byte[] hashCode) {
			if (hashCode == null) {
				return (_value == null);
			} 
			if (_value == null) {
				return false;
			}
			if (_value.Length != hashCode.Length) {
				return false;
			} 
			for (int i = 0; i < _value.Length; i++) {
				if (_value[i] != hashCode[i]) {
					return false;
				}
			}
			return (true);
		}

		public bool Equals(HashCode hashCode) {
			return Equals(hashCode._value);
		}

		/// <summary>
		/// Accepts a boxed HashCode or a raw byte[]. Any other type, or null, is unequal.
		/// </summary>
		public override bool Equals(object obj) {
			if (obj == null) {
				return false;
			}
			if (obj is HashCode) {
				return Equals((HashCode)obj);
			}
			if (obj is byte[]) {
				return Equals((byte[])obj);
			}
			return false;
		}

		public static bool operator ==(HashCode h1, HashCode h2) {
			return h1.Equals(h2);
		}

		public static bool operator !=(HashCode h1, HashCode h2) {
			return !h1.Equals(h2);
		}

		/// <summary>
		/// Hashes the digest's text, so equal values give equal results, the empty state included.
		/// </summary>
		public override int GetHashCode() {
			return ToString().GetHashCode();
		}

		#endregion

		/// <summary>
		/// Formats each byte as two uppercase hex digits, so 0x0C becomes "0C". Returns null for an
		/// empty or zero-length value, which is why both callers check for that first.
		/// </summary>
		private string[] GetByteStrings(IFormatProvider formatProvider) {
			if (_value == null || _value.Length == 0) {
				return null;
			}
			string[] strs = new string[_value.Length];
			for (int i = 0; i < _value.Length; i++) {
				strs[i] = _value[i].ToString("X2", formatProvider);
			}
			return strs;
		}

		#region ToString

		/// <summary>
		/// Traced for the bytes AB, 0C: format D, null or empty gives "AB-0C"; N gives "AB0C"; B
		/// gives "{AB-0C}"; P gives "(AB-0C)". Any other format throws FormatException. The doubled
		/// braces in the B pattern escape to literal braces around the joined text.
		/// </summary>
		public string ToString(string format, IFormatProvider formatProvider) {
			if (_value == null || _value.Length == 0) {
				return EmptyValueString;
			}

			string separator;
			string bracesFormat = null;

			if (format == "D" || format == null || format == string.Empty) {
				separator = "-";
			} else if (format == "N") {
				separator = string.Empty;
			} else if (format == "B") {
				separator = "-";
				bracesFormat = "{{{0}}}";
			} else if (format == "P") {
				separator = "-";
				bracesFormat = "({0})";
			} else {
				throw new FormatException();
			}

			string bytesString = string.Join(separator, GetByteStrings(formatProvider));

			if (bracesFormat == null) {
				return bytesString;
			}
			return string.Format(bracesFormat, bytesString);
		}

		/// <summary>
		/// Gives the same text as format D.
		/// </summary>
		public override string ToString() {
			if (_value == null || _value.Length == 0) {
				return EmptyValueString;
			}

			return string.Join("-", GetByteStrings(null));
		}

		public string ToString(string format) {
			return ToString(format, null);
		}

		string IFormattable.ToString(string format, IFormatProvider formatProvider) {
			return ToString(format, formatProvider);
		}

		/// <summary>
		/// Hex parsing ignores case, separators and brackets, so this reads back any ToString form,
		/// B and P included.
		/// </summary>
		public static HashCode Parse(string hashCode) {
			return new HashCode(hashCode);
		}

		#endregion
	}
}
