/*
 * Derives a hyphen-grouped code from a product name, an email address and a 12-digit hexadecimal
 * MAC id. Each input is mapped through the same 32-symbol table. The two strings keep up to seven
 * letters each, while the MAC value has its bits mixed and is then written out five bits per
 * symbol. The three results are interleaved one symbol at a time, and a hyphen goes after every
 * six symbols. A separate helper XORs a byte array in place with a fixed constant, so calling it
 * twice restores the data.
 */
using System;
using System.Globalization;
using System.Text;

namespace Solveto
{
    internal class Scrambler
    {
        private static readonly char[] _charmap = new[] {
            'T', 'H', 'E', '2', 'Q', 'U', 'C', 'K', '3', 'B', 'R', 'W', 'N', '4', 'F', 'X',
            '5', 'J', 'M', 'P', 'S', '6', 'V', '7', 'L', 'A', 'Z', 'Y', '8', 'D', 'G', '9'
        };
        private const int HyphenEvery = 6;

        internal static string Scramble(string prod, string mail, string macid)
        {
            // Invalid input yields null rather than an exception. This includes a MAC that does
            // not parse as hex.
            if (mail.IndexOf('@') < 0) return null;
            if (macid.Length != 12) return null;
            try {
                ulong ul = UInt64.Parse(macid, NumberStyles.HexNumber);
                return Scramble(prod, mail, ul);
            } catch {
            }
            return null;
        }

        private static string Scramble(string prod, string mail, ulong ul)
        {
            string s1 = Scramble(prod);
            string s2 = Scramble(mail);
            string s0 = Scramble(ul);
            int l0 = s0.Length;
            int l1 = s1.Length;
            int l2 = s2.Length;
            StringBuilder sb = new StringBuilder();
            // Interleaving runs to the length of the longest string. Once a shorter string is used
            // up, the others continue alone.
            for (int i = 0; i < l0 || i < l1 || i < l2; i++) {
                if (i < l0) {
                    sb.Append(s0[i]);
                }
                if (i < l1) {
                    sb.Append(s1[i]);
                }
                if (i < l2) {
                    sb.Append(s2[i]);
                }
            }
            l0 = sb.Length;
            // Each insert shifts later text by one, so i advances by seven and l0 grows with it.
            // For example, 14 symbols become XXXXXX-XXXXXX-XX, with hyphens at indexes 6 and 13,
            // and exactly 12 symbols get no trailing hyphen.
            for (int i = HyphenEvery; i < l0; ++i, l0++, i += HyphenEvery) {
                sb.Insert(i, '-');
            }
            return sb.ToString();
        }

        private static string Scramble(string s)
        {
            s = s.ToUpper();
            int l = s.Length;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < l; i++) {
                char c = s[i];
                // Only uppercase letters are mapped, so digits and punctuation are skipped. For A
                // to Z, c - 'A' gives table indexes 0 to 25.
                if (Char.IsUpper(c)) {
                    int n = c - 'A';
                    sb.Append(_charmap[n]);
                    if (sb.Length == 7) {
                        break;
                    }
                }
            }
            return sb.ToString();
        }

        private static string Scramble(ulong ul)
        {
            ul = ScrambleBits(ul);
            StringBuilder sb = new StringBuilder();
            // Emits the low bits first and stops at zero, so the length depends on the value. A
            // 48-bit MAC gives at most ten symbols, and zero gives an empty string.
            while (ul != 0) {
                int n = (int) (ul & 0x1f);
                ul >>= 5;
                sb.Append(_charmap[n]);
            }
            return sb.ToString();
        }

        private static ulong ScrambleBits(ulong ul)
        {
            ulong evens = ul & 0x5555555555555555UL;
            ulong result = 0;
            // Writes the even-position bits into result in reverse order, keeping zero gaps, then
            // XORs with the input. For example, 4 (0b100) reverses to 1, and 1 XOR 4 gives 5.
            for (ulong bits = evens; bits != 0; bits >>= 1) {
                result <<= 1;
                result |= (bits & 1);
            }
            return result ^ ul;
        }

        internal static void ReversibleScramble(Byte[] rgb)
        {
            Int32 lim = rgb.Length;
            for (Int32 i = 0; i < lim; ++i) {
                rgb[i] ^= 0xcc;
            }
            
        }
    }
}
