/*
 * Tests the HashCode type's conversion from byte arrays, its text formats and parsing, its
 * equality and its use as a hash key, all against one fixed two-byte value. Each test builds its
 * values fresh, so they share no state.
 */
using System;
using System.Collections;
using Xunit;

namespace FileHashCodeCalculator.Tests {
	public class HashCodeTests {

		/// <summary>
		/// Used both as raw bytes and through the implicit byte[] to HashCode conversion seen at
		/// the first assignment.
		/// </summary>
		private static readonly byte[] Bytes = { 0xAB, 0xCD };

		[Fact]
		public void FormatsWithSeparatorsAndBraces() {
			HashCode h = Bytes;
			Assert.Equal("AB-CD", h.ToString());
			Assert.Equal("AB-CD", h.ToString("D"));
			Assert.Equal("ABCD", h.ToString("N"));
			Assert.Equal("{AB-CD}", h.ToString("B"));
			Assert.Equal("(AB-CD)", h.ToString("P"));
			// An unknown format letter is expected to throw rather than fall back to the default
			// "D" layout.
			Assert.Throws<FormatException>(() => h.ToString("X"));
		}

		[Fact]
		public void NullAndEmptyArraysGiveTheEmptyState() {
			Assert.True(HashCode.Empty == new HashCode(new byte[0]));
			Assert.Equal(0, HashCode.Empty.Size);
			// Even though Empty compares equal to a zero-length array, its bytes are expected back
			// as null and not as an empty array.
			Assert.Null(HashCode.Empty.ToByteArray());
			Assert.Equal("HashCode.Empty", HashCode.Empty.ToString("N"));
		}

		[Fact]
		public void ParsesHexPairsAndSkipsSeparators() {
			Assert.True(HashCode.Parse("ab-cd") == Bytes);
			Assert.True(HashCode.Parse("{AB CD}").Equals(Bytes));
			// With an odd digit count, "abc" becomes 0xAB then 0x0C, so the lone last digit fills
			// a byte on its own.
			Assert.Equal(new byte[] { 0xAB, 0x0C }, HashCode.Parse("abc").ToByteArray());
		}

		[Fact]
		public void EqualsComparesTheBytes() {
			HashCode h = Bytes;
			Assert.True(h.Equals((object)new byte[] { 0xAB, 0xCD }));
			Assert.False(h.Equals(new byte[] { 0xAB, 0xCE }));
			Assert.False(h.Equals(new byte[] { 0xAB }));
			Assert.False(h.Equals((byte[])null));
			// Empty is expected to equal a null array, while the two-byte value at the line above
			// does not.
			Assert.True(HashCode.Empty.Equals((byte[])null));
			Assert.False(h.Equals((object)null));
			Assert.False(h.Equals((object)"AB-CD"));
		}

		[Fact]
		public void EqualValuesFindEachOtherAsKeys() {
			Hashtable table = new Hashtable();
			// The clones make the two keys distinct arrays, so the lookup succeeds only if
			// GetHashCode and Equals both depend on the contents.
			table[new HashCode((byte[])Bytes.Clone())] = "found";
			Assert.Equal("found", table[new HashCode((byte[])Bytes.Clone())]);
			// Only checks that hashing Empty does not throw.
			HashCode.Empty.GetHashCode();
		}
	}
}
